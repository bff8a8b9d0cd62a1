using System.Collections.Generic;
using Swift.Lib;
using DraroTia.Service;

/// <summary>
/// Base of a whole record (PlayerData): keeps the objects changed since the last flush, and
/// FlushDirtyObject hands each to the sync routines of the player index.
/// </summary>
public abstract class DataDomain : IDataDomain
{
    private string domainKey;
    private List<DataObject> dirtyObjects = new List<DataObject>();

    public string DomainKey { get { return domainKey; } }

    public DataDomain(string domainKey, Dbase db, MsgType msgType)
    {
        this.domainKey = domainKey;
    }

    public virtual void Init()
    {
    }

    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Applies one update {rKey, rInfo} to the part it names.
    /// </summary>
    public abstract void Refresh(Dbase db);

    public abstract Dbase ExportToDbase();

    public void Refresh(Dbase[] dbs)
    {
        foreach (Dbase db in dbs)
        {
            Refresh(db);
        }
    }

    public void AddDirtyObject(DataObject obj)
    {
        dirtyObjects.Add(obj);
    }

    /// <summary>
    /// Objects dirtied by a routine during the flush wait for the next one.
    /// </summary>
    public void FlushDirtyObject()
    {
        List<DataObject> objs = dirtyObjects;
        dirtyObjects = new List<DataObject>();
        foreach (DataObject obj in objs)
        {
            obj.Sync(SyncConst.PLAYER);
        }
    }
}
