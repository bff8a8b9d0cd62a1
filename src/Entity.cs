/*
 * Base for records held by a Container. It passes the container's domain to DataObject, or null
 * when there is no container, and builds single-entity refresh packets keyed by the container's
 * RefreshKey.
 */
using Swift;
using Swift.Lib;

public abstract class Entity : DataObject
{
    Container container;

    public Container Container { get{ return container; } }

    /// <summary>
    /// Reads "dclass" and gives 0 when the key is absent and has no default.
    /// </summary>
    public int DClass { get { return Get<int>("dclass"); } }

    public Entity(Container container, string index, Dbase db,bool isDirty) :
        base(container == null ? null : container.Domain, index, db, isDirty)
    {
        this.container = container;
        this.index = index;
    }

    public Dbase GetRefreshDb()
    {
        var dp = new Dbase();
        dp[index] = GetReadOnlyDbase();
        return new Dbase()
        {
            { "rKey", container.RefreshKey },
            { "rInfo", dp }
        };

    }

    /// <summary>
    /// Copies the live db into a new Dbase instead of taking the snapshot, so the result is built
    /// even after the entity is marked removed.
    /// </summary>
    public Dbase GetFixedRefresDb()
    {
        var db = new Dbase();
        var innerDb = new Dbase(GetDbase());
        db[index] = innerDb;
        return new Dbase()
        {
            { "rKey", container.RefreshKey },
            { "rInfo", db }
        };
    }

    public static Dbase GetRemovedRefreshDb(string refreshKey, string index)
    {
        var db = new Dbase();
        // A null value under the index is what the null branch of Container.Refresh treats as
        // removal.
        db[index] = null;
        return new Dbase()
        {
            { "rKey", refreshKey },
            { "rInfo", db }
        };

    }

    public Dbase GetRemovedRefreshDb(string index)
    {
        return GetRemovedRefreshDb(container.RefreshKey, index);
    }
}
