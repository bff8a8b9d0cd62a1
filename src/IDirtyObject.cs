/*
 * Base for dirty-tracked objects, with a static registry of sync routines shared by all
 * subclasses. The registry has MAX_SYNC_LENGTH slots, each a dictionary from id to routine. Each
 * slot's dictionary is created on first registration. Every static method rejects slots outside 0
 * to 2.
 */
using System;
using System.Collections.Generic;
using Swift;
using Swift.Lib;

public abstract class IDirtyObject
{

    public delegate void SyncRoutine(IDirtyObject d, Dbase db, Dbase dirtyFields);

    public const int MAX_SYNC_LENGTH = 3;
    protected static Dictionary<string, IDirtyObject.SyncRoutine>[] syncRoutineDicArr = new Dictionary<string, IDirtyObject.SyncRoutine>[MAX_SYNC_LENGTH];
    protected Dbase dirtyFields;

    public abstract void SetToDirty();
    public abstract void Sync(int syncIndex);


    public static void RegisterSyncRoutine(int syncIndex, string id, SyncRoutine syncRoutine)
    {
        if (syncIndex < 0 || syncIndex >= MAX_SYNC_LENGTH)
            throw new Exception(string.Format("not support more syncType {0}", syncIndex));
        
        if (syncRoutineDicArr[syncIndex] == null)
            syncRoutineDicArr[syncIndex] = new Dictionary<string, IDirtyObject.SyncRoutine>();
        if (syncRoutineDicArr[syncIndex].ContainsKey(id))
            LogManager.Instance.Info("Duplicated {0} registerSyncRoutine", id);
        // A duplicate id is logged and then replaces the earlier routine.
        syncRoutineDicArr[syncIndex][id] = syncRoutine;
    }

    public static void UnregisterSyncRoutine(int syncIndex, string id)
    {
        if (syncIndex < 0 || syncIndex >= MAX_SYNC_LENGTH)
            throw new Exception(string.Format("not support more syncType {0}", syncIndex));
        if (syncRoutineDicArr[syncIndex] != null)
            syncRoutineDicArr[syncIndex].Remove(id);
    }

    public static void ClearSynRoutine(int syncIndex)
    {
        if (syncIndex < 0 || syncIndex >= MAX_SYNC_LENGTH)
            throw new Exception(string.Format("not support more syncType {0}", syncIndex));
        if (syncRoutineDicArr[syncIndex] != null)
            syncRoutineDicArr[syncIndex].Clear();
    }
}
