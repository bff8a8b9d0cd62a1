/// <summary>
/// Owner of a set of data objects, keyed by DomainKey (the player guid); the objects report their
/// first change after each sync through AddDirtyObject.
/// </summary>
public interface IDataDomain
{
    string DomainKey { get; }

    void AddDirtyObject(DataObject obj);
}
