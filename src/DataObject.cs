/*
 * Keeps a key-value record in a Dbase, along with a temporary store, default values, per-key
 * change listeners and dirty tracking. Set, Remove, SetArray, SetList and MarkSelfRemoved call
 * SetToDirty. On the first call after a sync it creates dirtyFields and registers the object with
 * its domain, and the written keys are then recorded there, with null for deleted keys. Sync
 * passes the whole db and dirtyFields to every routine registered for the chosen slot and then
 * clears dirtyFields, so the next write registers the object again. Reads fall back to
 * GetDefaultDb when a key is absent from db.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Swift;
using Swift.Lib;

public class DataObject : IDirtyObject
{
    private Dbase db;
    /// <summary>
    /// Holds values that reach neither snapshots nor sync; only GetTemp and SetTemp use it.
    /// </summary>
    private Dbase dbTemp;
    protected IDataDomain domain;
    protected string index;
    /// <summary>
    /// Set once by MarkSelfRemoved; after that GetReadOnlyDbase returns null.
    /// </summary>
    private bool removed;

    public const string NoIndex = null;

    public IDataDomain Domain { get { return domain; } }

    public string Index { get { return index; } }

    public bool Removed
    {
        get { return removed; }
    }

    public bool IsInit { get; private set; }

    public DataObject(IDataDomain domain, string index = NoIndex, Dbase db = null, bool isMarkAsDirty = true)
    {
        this.domain = domain;
        this.index = index;
        // Null means clean; non-null means the object has been handed to its domain as dirty since
        // the last Sync.
        this.dirtyFields = null;
        this.dbTemp = new Dbase();
        this.isMarkAsDirty = isMarkAsDirty;

        this.DicListener = new Dictionary<string, List<Action<object, object>>>();

        if (db != null)
        {
            // The caller's Dbase object itself is kept, so later writes through this object change
            // it too.
            this.db = db;
        }
        else
        {
            this.db = new Dbase();
        }
    }

    public virtual void Init()
    {
        IsInit = true;
    }

    public virtual Dbase GetDefaultDb()
    {
        return null;
    }

    public virtual void Dispose()
    {

    }

    public void ImportDbase(Dbase db)
    {
        this.db.ImportDbase(db);
    }

    public void CopyDbase(Dbase db)
    {
        this.db.CopyDbase(db);
    }

    /// <summary>
    /// For {"hp": 10, "buff": null}, hp goes through Set and buff through Remove, and Init runs
    /// after all keys are applied.
    /// </summary>
    public void Refresh(Dbase db)
    {
        foreach (var dp in db)
        {
            if (null == dp.Value)
            {
                Remove(dp.Key);
            }
            else
            {
                Set(dp.Key, dp.Value);
            }
        }
        Init();
    }

    protected virtual bool TryGetDefaultValue(string key, out object value)
    {
        // GetDefaultDb is called on every lookup; the base returns null, so by default no key has
        // a default.
        var db = GetDefaultDb();
        if (null != db && db.TryGetValue(key,out value))
        {
            return true;
        }
        value = null;
        return false;
    }

    public virtual T Get<T>(string attribName)
    {
        if(!db.ContainsKey(attribName))
        {
            object value;
            if (TryGetDefaultValue(attribName, out value))
            {
                // The casts unbox, so a value type must be stored as exactly T, or an
                // InvalidCastException is thrown.
                return (T)value;
            }
            // A key with no stored value and no default yields default(T), for example 0 for
            // Get<int>.
            return default(T);
        }
        return (T)db.Query(attribName);
    }

    public T[] GetArray<T>(string key)
    {
        var value = Get<object>(key);
        if (null == value)
        {
            return default(T[]);
        }
        if (value is T[])
        {
            // The stored array instance itself is returned, so writing into it changes the data
            // without marking anything dirty.
            return (T[])value;
        }
        var array = (IList)value;
        T[] t = new T[array.Count];
        int index = 0;
        // A stored List<int>{1, 2} read with T = int becomes a new int[]{1, 2}, with each element
        // cast to T.
        foreach (T i in (IList)value)
        {
            t[index++] = i;
        }
        return t;
    }

    public List<T> QueryList<T>(string key)
    {
        // Unlike GetArray, this reads db only and ignores default values.
        var value = db.Query(key);
        if (null == value)
        {
            return null;
        }
        if (value is List<T>)
        {
            return (List<T>)value;
        }
        var array = (IList)value;
        List<T> t = new List<T>(array.Count);
        foreach (T i in (IList)value)
        {
            t.Add(i);
        }
        return t;
    }

    public virtual void Set<T> (string name, T v)
    {
        // The old value is captured before the write so that listeners get both values.
        var oldValue = db.ContainsKey(name) ? db[name] : null;
        if (isMarkAsDirty)
        {
            SetToDirty();
            // Keeps only the newest value for each key since the last Sync.
            dirtyFields[name] = v;
            db.Set(name, v);
        }
        else
        {
            SetWithoutDirty<T>(name, v);
        }

        // Listeners run after every Set in either branch, even when the value is unchanged.
        Dispatch(name, oldValue, v);

    }

    public void SetArray<T>(string key, int index, T value)
    {
        var obj = Get<object>(key);
        if (null == obj)
        {
            return;
        }
        if (obj is T[])
        {
            var array = (T[])obj;
            // Out-of-range indexes are ignored without marking dirty. An array held in db is
            // changed in place; one from the default store is copied into db first.
            if (index >= 0 && index < array.Length)
            {
                if (!db.ContainsKey(key))
                {
                    array = (T[])array.Clone();
                    db.Set(key, array);
                }
                array[index] = value;
                SetToDirty();
                dirtyFields[key] = array;
            }
            return;
        }
    }

    /// <summary>
    /// Changes in place whatever list Get returns, whether it comes from db or from the default
    /// store, and writes nothing to db. Out-of-range indexes, missing keys and non-list values are
    /// ignored, and listeners are not notified.
    /// </summary>
    public void SetList<T>(string key, int index, T value)
    {
        var obj = Get<object>(key);
        if (null == obj)
        {
            return;
        }
        if (obj is IList)
        {
            var array = (IList)obj;
            if (index >= 0 && index < array.Count)
            {
                array[index] = value;
                SetToDirty();
                dirtyFields[key] = array;
            }
            return;
        }
    }

    protected void SetWithoutDirty<T>(string attribName, T v)
    {
        db.Set(attribName, v);
    }
    public T GetTemp<T>(string name)
    {
        // For a primitive T, a missing key gives default(T) instead of a cast.
        if (!dbTemp.ContainsKey(name) && typeof(T).IsPrimitive)
        {
            return default(T);
        }
        return (T)dbTemp.Query(name);
    }

    public void SetTemp<T>(string name, T v)
    {
        dbTemp.Set(name, v);
    }

    public virtual ReadOnlyDbase GetReadOnlyDbase()
    {
        if (removed)
            return null;
        return new ReadOnlyDbase(db);
    }

    /// <summary>
    /// The key is recorded as null in dirtyFields, and no listener is notified.
    /// </summary>
    public virtual void Remove(string attribName)
    {
        SetToDirty();
        dirtyFields[attribName] = null;
        db.Remove(attribName);
    }

    public void RemoveWithoutDirty(string attribName)
    {
        db.Remove(attribName);
    }

    public void MarkSelfRemoved()
    {
        // A second call throws instead of marking the object again.
        if (removed)
            throw new Exception(string.Format("Entity {0} of player {1} was removed.", Index, domain.DomainKey));
        this.removed = true;
        SetToDirty();
    }

    public override void SetToDirty()
    {
        // After the first call, later calls do nothing until Sync resets dirtyFields. With a null
        // Domain the object is tracked but never registered.
        if (dirtyFields == null)
        {
            dirtyFields = new Dbase();
            if (Domain != null)
                Domain.AddDirtyObject(this);
        }
    }

    protected Dbase GetDbase()
    {
        return db;
    }

    public T GetOwner<T>()
    {
        if (domain is T)
            return (T)domain;
        return default(T);
    }
    public override void Sync(int syncIndex)
    {
        // Only slots 0 to MAX_SYNC_LENGTH - 1, that is 0 to 2, are accepted.
        if (syncIndex < 0 || syncIndex >= MAX_SYNC_LENGTH)
            throw new Exception(string.Format("not support more syncType {0}", syncIndex));
        if (syncRoutineDicArr[syncIndex] != null)
        {
            foreach (var syncRoutine in syncRoutineDicArr[syncIndex].Values)
            {
                // Routines get the live db and dirtyFields objects; if one throws, dirtyFields is
                // not cleared.
                syncRoutine(this, this.db, this.dirtyFields);
            }
        }

        // Cleared even when no routine is registered for the slot.
        dirtyFields = null;
    }

    public override string ToString()
    {
        if(null != dirtyFields)
        {
            // A leading "*" marks an object with writes not yet synced.
            return string.Format("*{0}", db.ToString());
        }
        return db.ToString();
    }

    Dictionary<string, List<Action<object, object>>> DicListener;

    /// <summary>
    /// Fixed at construction; when false, Set writes without recording the key.
    /// </summary>
    protected readonly bool isMarkAsDirty;

    public virtual void AddListener(string attribName, Action<object, object> action)
    {
        if (!DicListener.ContainsKey(attribName))
        {
            DicListener.Add(attribName, new List<Action<object, object>>());
        }
        // The same delegate is added at most once per attribute.
        if (!DicListener[attribName].Contains(action))
        {
            DicListener[attribName].Add(action);
        }
    }

    public virtual void RemoveListener(string attribName, Action<object, object> action)
    {
        if (DicListener.ContainsKey(attribName) && DicListener[attribName].Contains(action))
        {
            DicListener[attribName].Remove(action);
        }
    }

    protected virtual void Dispatch(string attribName, object oldval, object newval)
    {
        // An exception from any listener is logged, and the listeners after it for that attribute
        // do not run.
        try
        {
            if (DicListener.ContainsKey(attribName))
            {
                foreach (Action<object, object> action in DicListener[attribName])
                {
                    if (action != null) action(oldval, newval);
                }
            }
        }
        catch (Exception ex)
        {
            LogHelper.LogError(string.Empty, "DataObject Dispatch Exception:[info]{0}[attribName]{1}[oldval]{2}[newval]{3}", ex.Message, attribName, oldval, newval);
        }
    }
}
