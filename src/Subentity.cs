/*
 * Dbase whose Set, SetNum, SetString and SetInt overrides pass each change up to Owner as a dirty
 * mark.
 */
using System;
using UnityEngine;
using Swift.Lib;//需要使用命名空间

//SubEntity用于记录在一些差量更新时频繁变化的内容，使用者可视情况直接继承SubEntity并提供自己的类接口。
//SubEntity发生变化（set）时，自动通知其owner标记为脏，由ownner负责更新路由树。

public abstract class SubEntity : Dbase
{
    public string Index { get; protected set; }
    public DataObject Owner { get; set; }

    public T GetOwner<T>()
    {
        if (Owner is T)
        {
            return (T)(object)Owner;
        }
        return default(T);
    }

    public SubEntity(string index = null, DataObject entity = null)
    {
        Index = index;
        Owner = entity;
    }

    public override void Set(string key, object value)
    {
        base.Set(key, value);
        SetToDirty();
    }
    public override void SetNum(string key, Float value)
    {
        base.SetNum(key, value);
        SetToDirty();
    }
    public override void SetString(string key, String value)
    {
        base.SetString(key, value);
        SetToDirty();
    }
    public override void SetInt(string key, Int32 value)
    {
        base.SetInt(key, value);
        SetToDirty();
    }

    /// <summary>
    /// An Entity owner is marked dirty directly. Any other owner has its value under Index read and
    /// written back through Set, which records Index in dirtyFields and notifies listeners, so
    /// Index must name the key holding this SubEntity.
    /// </summary>
    void SetToDirty()
    {
        if (Owner == null)
            return;
        if (Owner is Entity)
        {
            Owner.SetToDirty();
        }
        else
        {
            var value = (Owner as DataObject).Get<object>(Index);
            (Owner as DataObject).Set(Index, value);
        }
    }

}
