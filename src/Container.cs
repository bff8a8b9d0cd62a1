/*
 * Holds a keyed set of Entity objects for one IDataDomain and forwards Init and Dispose to each of
 * them. Entities are built through the creator callback, or through the overridable
 * DefaultCreateChildEntity when there is no callback or it returns null. Refresh applies an
 * incoming Dbase: a non-null value updates or creates the entity under its key, and a null value
 * disposes and removes it. Remove and Clear mark entities removed, which makes them dirty;
 * RemoveWithoutDirty drops them silently. Refresh packets hold "rKey" and "rInfo" entries and read
 * RefreshKey, which subclasses must override.
 */
using System;
using System.Collections.Generic;
using Swift;
using Swift.Lib;
using System.Linq;

/// <summary>
/// Gets the owning container, the index, that entity's Dbase and the dirty flag; returning null
/// makes CreateChildEntity fall back to DefaultCreateChildEntity.
/// </summary>
public delegate Entity CreatEntityCallback(Container contanier,string idx, Dbase db, bool isDirty);

public class Container
{
    public delegate bool CheckEntity(Entity entity);

    private IDataDomain domain;
    /// <summary>
    /// Maps each index to the Entity stored by CreateChildEntity; readers cast the values back to
    /// Entity.
    /// </summary>
    protected Dbase entities;

    protected CreatEntityCallback creator;

    public IDataDomain Domain { get { return domain; } }

    public bool IsInit { get; private set; }

    public Container(IDataDomain domain, CreatEntityCallback creator, Dbase db = null)
    {
        // Domain and creator must be assigned before the import below, because CreateChildEntity
        // calls the creator.
        this.domain = domain;
        this.creator = creator;
        if (db != null)
        {
            entities = new Dbase(db.Count);
            ImportDbase(db, true);
        }
        else
        {
            entities = new Dbase();
        }
    }

    public virtual void Init()
    {
        foreach (Entity i in entities.Values)
        {
            i.Init();
        }
        // Set only after every child has initialized, so an exception from a child leaves it
        // false.
        IsInit = true;
    }

    public virtual void Dispose()
    {
        foreach (Entity i in entities.Values)
        {
            i.Dispose();
        }
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
    {
        return entities.GetEnumerator();
    }

    public virtual ICollection<string> Keys
    {
        get
        {
            return entities.Keys;
        }
    }

    public virtual ICollection<object> Values
    {
        get
        {
            return entities.Values;
        }
    }

    public virtual int Count
    {
        get{ return entities.Count; }
    }

    public void Remove(string index)
    {
        var obj = entities.Query(index) as Entity;
        if (null == obj)
            return;
        // The entity leaves the map first and is then marked removed, which registers it with the
        // domain as dirty.
        entities.Remove(index);
        obj.MarkSelfRemoved();
    }

    public void RemoveWithoutDirty(string index)
    {
        var obj = entities.Query(index) as Entity;
        if (null == obj)
        {
            LogManager.Instance.Warning("Not found entity {0} in container of owner {1}.", index, this.domain.DomainKey);
            return;
        }
        entities.Remove(index);
    }

    public void Clear()
    {
        // If an entity was already marked removed, MarkSelfRemoved throws partway through the loop
        // and the map is not cleared.
        foreach(Entity i in entities.Values)
        {
            i.MarkSelfRemoved();
        }
        entities.Clear();
    }

    public void ImportDbase(Dbase db, bool isDirty = true)
    {
        foreach (var item in db)
        {
            // A value that is not a Dbase reaches the creator as a null entityDB.
            var entityDB = item.Value as Dbase;
            CreateChildEntity(item.Key, isDirty, entityDB);
        }
    }

    /// <summary>
    /// For {"a": dbA, "b": null}, "a" is merged and made dirty, or created through New, and then
    /// Init runs on it even if it was already initialized; "b" is disposed and then removed.
    /// </summary>
    public virtual void Refresh(Dbase db)
    {
        foreach (var item in db)
        {
            if (item.Value != null)
            {
                var entity = this.Query(item.Key);
                if (entity != null)
                {
                    entity.ImportDbase(item.Value as Dbase);
                    entity.SetToDirty();
                }
                else
                {
                    entity = this.New(item.Key, item.Value as Dbase);
                }
                entity.Init();
            }
            else
            {
                var entity = this.Query(item.Key);
                if (entity != null)
                {
                    entity.Dispose();
                }
                // Called even when no entity was found, in which case Remove returns at its null
                // check.
                this.Remove(item.Key);
            }
        }
    }

    public Entity New(string index,Dbase entityDB)
    {
        // SetToDirty after creation puts the entity in the domain's dirty set whatever the creator
        // did with isDirty.
        var entity = CreateChildEntity(index, true, entityDB);
        entity.SetToDirty();
        return entity;
    }
    public Entity NewEmptyEntity(string index)
    {
        var entity = CreateChildEntity(index, true, null);
        entity.SetToDirty();
        return entity;
    }

    public Dbase GetReadOnlyDbase()
    {
        // Keys come from each entity's Index rather than its map key, and a removed entity
        // contributes null.
        Dbase db = new Dbase(entities.Count);
        foreach(Entity e in entities.Values)
        {
            db.Add(e.Index, e.GetReadOnlyDbase());
        }
        return db;
    }

    /// <summary>
    /// The base returns null, and CreateChildEntity stores that null under the index.
    /// </summary>
    protected virtual Entity DefaultCreateChildEntity(string index, bool isDirty, Dbase entityDB) { return null; }

    Entity CreateChildEntity(string index, bool isDirty = true, Dbase entityDB = null)
    {
        Entity entity = null;
        if(creator != null)
            entity = creator(this, index,entityDB, isDirty);
        if (entity == null)
            entity = DefaultCreateChildEntity(index, isDirty,entityDB);
        entities.Set(index, entity);
        return entity;
    }

    public bool Contains(string index)
    {
        return entities.ContainsKey(index);
    }

    public Entity Query(string index)
    {
        return entities.Query(index) as Entity;
    }

    public Entity QueryOrNew(string index)
    {
        var entity = Query(index);
        // A missing index gets a new empty entity, which is already marked dirty.
        if (null == entity)
        {
            entity = NewEmptyEntity(index);
        }
        return entity;
    }

    public T GetOwner<T>()
    {
        if (domain is T)
            return (T)domain;
        return default(T);
    }

    /// <summary>
    /// Read by both GetRefreshDb overloads and by Entity's refresh helpers, so every one of them
    /// throws until this is overridden.
    /// </summary>
    public virtual string RefreshKey
    {
        get
        {
            throw new Exception("this method must implement");
        }
    }

    public Dbase GetRefreshDb()
    {
        // The full snapshot goes under "rInfo" and "rC" is set to 1; the filtered overload omits
        // "rC".
        return new Dbase()
        {
            { "rKey", RefreshKey },
            { "rInfo", GetReadOnlyDbase() },
            { "rC", 1 }
        };
    }

    /// <summary>
    /// Only entities for which checkCallback returns true go into "rInfo", and the callback must
    /// not be null.
    /// </summary>
    public Dbase GetRefreshDb(CheckEntity checkCallback)
    {
        Dbase db = new Dbase();

        foreach (Entity e in entities.Values)
        {
            if (checkCallback(e))
            {
                db.Add(e.Index, e.GetReadOnlyDbase());
            }
        }

        return new Dbase()
        {
            { "rKey", RefreshKey },
            { "rInfo", db }
        };
    }

}
