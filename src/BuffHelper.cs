/*
 * Buff bookkeeping: BuffMgr keeps one BuffNode per owner object, created on the first AddBuff for
 * that owner. A node owns the owner's Buff list, a per-trigger queue of buffs whose effects fire
 * on that trigger, and a summed table of attribute deltas rebuilt from every buff. Config lookups
 * turn a buff id into a BuffInfo, whose Init parses its '#'-separated effect ids and values. Each
 * effect's id is also the script number ScriptMgr runs when its trigger fires. Adding, removing
 * and per-round updates run the matching Init, Die or Update scripts and recount the attribute
 * table when buffs change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Swift.Lib;
using Game;

/// <summary>
/// Trigger codes compared with BuffEffectInfo.trigger; BuffNode.Trigger only invokes scripts for
/// these five values.
/// </summary>
public class BuffTrigger
{
    public const int Init = 1;
    public const int Update = 2;
    public const int Die = 3;

    public const int DoDmg = 4;
    public const int SkillAttack = 5;
}

/// <summary>
/// Values of BuffInfo.relation, read by BuffNode.AddBuff when a buff with the same id is already
/// present; None is also the branch taken when no such buff exists.
/// </summary>
public class BuffRelation
{
    public const int None = 0;
    public const int Replace = 1;
    public const int Multiple = 2;
    public const int Repeat = 3;
}

/// <summary>
/// One effect of a buff: its config record plus the int paired with it in effect_val, which is
/// passed to the effect's script.
/// </summary>
public class BuffEffect
{
    public readonly BuffEffectInfo info;
    public readonly int paras;

    public BuffEffect(BuffEffectInfo info, int paras)
    {
        this.info = info;
        this.paras = paras;
    }
}

public class BuffEffectInfo
{
    /// <summary>
    /// Doubles as the script number to invoke; 0 means no script runs for this effect.
    /// </summary>
    public int id { get; set; }
    public int trigger { get; set; }
    public string desc { get; set; }
}

/// <summary>
/// 临时做法，数据导表后统一
/// </summary>
public class BuffInfo
{
    public int id { get; set; }
    public int type { get; set; }       // 1，增益，2 减益
    public int nature { get; set; }     // faith, elem, metal, wood, water, fire, earth
    public string effect_id { get; set; }       // used by effectchangescript, dsc may change with effect_val
    public string effect_val { get; set; }
    public int relation { get; set; }   // 1 替代  2叠加 3多重 
    public int multiple { get; set; }   // the max multiple
    public int round { get; set; }          // -1 refer to always exist until dispelled
    public int grade { get; set; }
    public string name { get; set; }
    public string desc { get; set; }
    public string icon { get; set; }
    public int inherit { get; set; } // 1 攻击之后延续效果 2 在死亡时延续效果

    // 解析出Buff的效果数值
    public Dictionary<int, int> Effects;

    /// <summary>
    /// Splits effect_id and effect_val on '#' and pairs them by position, e.g. "101#102" with "5#8"
    /// gives {101:5, 102:8}. If either string is empty or the part counts differ, Effects stays
    /// empty. A non-numeric part makes int.Parse throw and a repeated id makes Dictionary.Add
    /// throw; otherwise it returns true.
    /// </summary>
    public bool Init()
    {
        // 使用#分割
        Effects = new Dictionary<int, int>();
        string[] ids = string.IsNullOrEmpty(effect_id) ? null : effect_id.Split('#');
        string[] vals = string.IsNullOrEmpty(effect_val) ? null : effect_val.Split('#');

        if (null != ids && null != vals && ids.Length == vals.Length)
        {
            for (int i = 0; i < ids.Length; i++)
            {
                Effects.Add(int.Parse(ids[i]), int.Parse(vals[i]));
            }
        }

        return true;
    }
}

public class BuffMgr
{
    /// <summary>
    /// One node per owner, keyed by the owner object with its own equality.
    /// </summary>
    private Dictionary<object, BuffNode> buffs = new Dictionary<object, BuffNode>();

    /// <summary>
    /// 增加Buff，当对应的Owner对象还不在列队，则会创建添加新的对象列队
    /// </summary>
    /// <param name="buffId"></param>
    /// <param name="caster"></param>
    /// <param name="owner"></param>
    public Buff AddBuff(int buffId, object caster, object owner)
    {
        // A null owner or unknown buff id returns null before any node is created, so no empty
        // node is left behind.
        if (null == owner)
            return null;

        BuffInfo buffInfo = Game.Config.ConfigMgr.Instance.GetBuffInfo(buffId);
        if (null == buffInfo)
            return null;

        BuffNode node = null;
        if (!this.buffs.TryGetValue(owner, out node))
        {
            node = new BuffNode(owner);
            this.buffs[owner] = node;
        }

        // Returns the new buff, or the existing buff with the same id after its relation rule has
        // run.
        var buff = node.AddBuff(buffInfo, caster);
        return buff;
    }

    /// <summary>
    /// 移除所有Buff
    /// </summary>
    /// <param name="owner"></param>
    public void RemoveBuff(object owner)
    {
        if (null == owner)
            return;

        BuffNode node = null;
        if (this.buffs.TryGetValue(owner, out node))
        {
            // Clear runs each buff's Die scripts through BuffNode.RemoveBuff before the node is
            // dropped.
            node.Clear();
            this.buffs.Remove(owner);
        }
    }

    public List<Buff> GetOwnerAllBuffs(object owner)
    {
        // A new list is returned, so the caller can change it without touching the node; it is
        // empty for a null or unknown owner.
        List<Buff> ret = new List<Buff>();
        if (null != owner)
        {
            BuffNode node = null;
            if (this.buffs.TryGetValue(owner, out node))
            {
                ret.AddRange(node.AllBuffs);
            }
        }

        return ret;
    }

    public Buff GetBuffById(object owner, int buffId)
    {
        Buff ret = null;
        if (null != owner)
        {
            BuffNode node = null;
            if (this.buffs.TryGetValue(owner, out node))
            {
                ret = node.GetBuffById(buffId);
            }
        }

        return ret;
    }

    public List<Buff> GetBuffByType(object owner, int type)
    {
        List<Buff> ret = new List<Buff>();
        if (null != owner)
        {
            BuffNode node = null;
            if (this.buffs.TryGetValue(owner, out node))
            {
                // A type of 0 matches every buff of the owner.
                ret = node.GetBuffByType(type);
            }
        }

        return ret;
    }

    /// <summary>
    /// 获取Buff增加的属性
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="attribKey"></param>
    /// <returns></returns>
    public DeltaData GetBuffAttribts(object owner, string attribKey)
    {
        // An unknown owner and a missing key both give DeltaData.Empty.
        BuffNode node = null;
        if (this.buffs.TryGetValue(owner, out node))
        {
            DeltaData ret = DeltaData.Empty;
            if (node.Attribs.TryGetValue(attribKey, out ret))
            {
                return ret;
            }
        }

        return DeltaData.Empty; ;
    }

    /// <summary>
    /// Trigger BufEffect
    /// return Dbase contain return value
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="triggerType"></param>
    public Dbase TriggerBuff(object owner, int triggerType, params object[] paras)
    {
        BuffNode node = null;
        if (this.buffs.TryGetValue(owner, out node))
        {
            return node.Trigger(triggerType, paras);
        }

        // No node means no queued buffs, so an empty Dbase comes back.
        return new Dbase();
    }

    /// <summary>
    /// 更新所有BUff，每次回合
    /// </summary>
    public List<Buff> UpdataAllBuff(int round)
    {
        List<Buff> ret = new List<Buff>();
        // Enumerates a snapshot of the nodes so the dictionary is not walked while node updates
        // run; the result gathers every buff that expired across all owners.
        var nodes = this.buffs.Values.ToList();
        for (int i = 0; i < nodes.Count; i++)
        {
            ret.AddRange(nodes[i].UpdateBuff(round));
        }

        return ret;
    }

    public void Inherit(object father, object son)
    {
        // Moves father's node to son: buffs without inherit 1 are removed first, then the node is
        // stored under son, replacing any node son had, and father's entry is dropped. Nothing
        // happens if father has no node.
        BuffNode node = null;
        if (this.buffs.TryGetValue(father, out node))
        {
            node.Inherit(son);
            this.buffs[son] = node;
            this.buffs.Remove(father);
        }
    }

    public void Clear()
    {
        // Drops every node without running any Die scripts, unlike RemoveBuff(owner).
        this.buffs.Clear();
    }
}

public class BuffNode
{
    private object owner;
    private List<Buff> buffs;
    /// <summary>
    /// Sum of every buff's attribs, rebuilt by RecountAll and read by BuffMgr.GetBuffAttribts.
    /// </summary>
    private Dictionary<string, DeltaData> attribs;
    // triggerType : buff id queue
    private Dictionary<int, LinkedList<Buff>> triggers;

    public BuffNode(object owner)
    {
        this.owner = owner;
        this.buffs = new List<Buff>();
        this.attribs = new Dictionary<string, DeltaData>();
        this.triggers = new Dictionary<int, LinkedList<Buff>>();
    }

    public object Owner { get { return this.owner; } }
    public List<Buff> AllBuffs { get { return this.buffs; } }

    /// <summary>
    /// 获取所有附加的属性值
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, DeltaData> Attribs { get { return this.attribs; } }

    /// <summary>
    /// Returns the first buff with this config id, or null; AddBuff relies on this to find the buff
    /// to stack.
    /// </summary>
    public Buff GetBuffById(int id)
    {
        Buff ret = null;
        for (int i = 0; i < this.buffs.Count; i++)
        {
            if (this.buffs[i].info.id == id)
            {
                ret = this.buffs[i];
                break;
            }
        }

        return ret;
    }

    public List<Buff> GetBuffByType(int type)
    {
        List<Buff> ret = new List<Buff>();
        for (int i = 0; i < this.buffs.Count; i++)
        {
            var buff = this.buffs[i];
            // A type of 0 acts as a wildcard and returns all buffs.
            if (buff.info.type == type || type == 0)
            {
                ret.Add(buff);
            }
        }

        return ret;
    }

    public Buff AddBuff(BuffInfo info, object caster)
    {
        Buff buff = GetBuffById(info.id);
        // An absent buff always takes the None branch and is created; a present one follows its
        // relation. A relation of 0 on a present buff also lands in None and adds a second
        // instance with the same id.
        switch (null == buff ? BuffRelation.None : info.relation)
        {
            case BuffRelation.None:
                buff = new Buff(info, caster, this.owner);
                this.buffs.Add(buff);
                AddTrigger(buff);
                break;
            case BuffRelation.Replace:
                // Replace only resets the countdown to the configured rounds; the stack count is
                // unchanged.
                buff.round = buff.info.round;
                break;
            case BuffRelation.Multiple:
                // Multiple resets rounds and adds one stack, capped at info.multiple by
                // ModifyMultiple.
                buff.round = buff.info.round;
                buff.ModifyMultiple(1);
                break;
            case BuffRelation.Repeat:
                // Repeat cycles the stack count without touching rounds: with a cap of 3 it goes
                // 1, 2, 3, then back to 1.
                if (buff.multiple == buff.info.multiple)
                {
                    buff.multiple = 1;
                }
                else
                {
                    buff.ModifyMultiple(1);
                }
                break;
        }

        // Init fires for every buff queued on the Init trigger, not only the one just added, and
        // its returned Dbase is not used.
        this.Trigger(BuffTrigger.Init);

        // recount attribs
        this.RecountAll();

        return buff;
    }

    public void RemoveBuff(Buff buff)
    {
        // A buff not in this node is ignored, so a buff listed twice in a removal list is removed
        // once.
        if (!this.buffs.Contains(buff))
        {
            return;
        }

        // Die scripts run while the buff is still listed and queued, so its own Die effects see
        // it. Only this buff's Die effects run.
        Dbase dieRet = new Dbase();
        // dieRet gathers the scripts' output and is not passed back to the caller.
        List<BuffEffect> dieEffs = buff.GetEffects(BuffTrigger.Die);
        for (int e = 0; e < dieEffs.Count; e++)
        {
            if (dieEffs[e].info.id != 0)
            {
                ScriptMgr.Instance.InvokeScript(dieEffs[e].info.id, this, buff, dieEffs[e].paras, dieRet);
            }
        }

        // Dequeued from its trigger lists before leaving buffs, so later Trigger walks no longer
        // reach it.
        RemoveTrigger(buff);

        this.buffs.Remove(buff);

        // recount attribs
        this.RecountAll();
    }

    public void RemoveBuff(List<Buff> buffs)
    {
        // Walks backwards so that when the list is this.buffs itself, as from Clear, each removal
        // shrinks the list behind the index.
        for (int i = buffs.Count - 1; i >= 0; i--)
        {
            RemoveBuff(buffs[i]);
        }
    }

    /// <summary>
    /// 重新计算每一个Buff的属性加值，在有Buff变化时执行
    /// </summary>
    private void RecountAll()
    {
        // Rebuilt from scratch: each key starts at DeltaData.Empty and adds every buff's delta
        // with DeltaData's + operator, so two buffs giving the same key end with the sum of both.
        this.attribs.Clear();
        for (int i = 0; i < this.buffs.Count; i++)
        {
            foreach (var attrib in this.buffs[i].attribs)
            {
                DeltaData delta;
                if (!this.attribs.TryGetValue(attrib.Key, out delta))
                {
                    this.attribs[attrib.Key] = DeltaData.Empty;
                }

                this.attribs[attrib.Key] += attrib.Value;
            }
        }
    }

    public List<Buff> UpdateBuff(int round)
    {
        // Update scripts run before any countdown, so a buff in its last round still gets its
        // Update effect.
        this.Trigger(BuffTrigger.Update);

        List<Buff> toRemove = new List<Buff>();
        for (int i = 0; i < this.buffs.Count; i++)
        {
            var buff = this.buffs[i];
            // Only buffs whose config round is not -1 count down, and the short-circuit leaves a
            // permanent buff's round untouched. A buff with round 2 becomes 1 on the first update
            // and is removed on the second.
            if (buff.info.round != -1 && --buff.round <= 0)
            {
                toRemove.Add(buff);
            }
        }

        // remove timeout buffs, and update compute
        if (toRemove.Count > 0)
        {
            // RemoveBuff runs each expired buff's Die scripts and recounts the attribute table.
            RemoveBuff(toRemove);
            this.RecountAll();
        }

        // Returned so BuffMgr.UpdataAllBuff can report every expired buff.
        return toRemove;
    }

    public void Inherit(object son)
    {
        // owner is switched before the removals, so Die scripts of dropped buffs run on a node
        // whose Owner is already son.
        this.owner = son;
        // if buff can not be inherited then remove
        for (int i = this.buffs.Count - 1; i >= 0; i--)
        {
            var buff = this.buffs[i];
            // Only inherit 1 keeps a buff; any other value, including 2, removes it. Kept buffs
            // take son as their owner.
            if (buff.info.inherit == 1)
            {
                buff.owner = son;
            }
            else
            {
                RemoveBuff(buff);
            }
        }

        // recompute
        this.RecountAll();
    }

    public void Clear()
    {
        // Removes each buff with its Die scripts, then clears the attribute table.
        this.RemoveBuff(this.buffs);
        this.attribs.Clear();
    }


    // ------------------- about script part ----------------------------

    private void AddTrigger(Buff buff)
    {
        // A buff is queued once per trigger. With two effects on one trigger it appears once, and
        // that visit runs both effects.
        var effects = buff.effects;
        for (int i = 0; i < effects.Count; i++)
        {
            LinkedList<Buff> queue = null;
            int trigger = effects[i].info.trigger;
            if (!this.triggers.TryGetValue(trigger, out queue))
            {
                queue = new LinkedList<Buff>();
                this.triggers.Add(trigger, queue);
            }

            if (!queue.Contains(buff))
            {
                queue.AddLast(buff);
            }
        }
    }

    private void RemoveTrigger(Buff buff)
    {
        var effects = buff.effects;
        for (int i = 0; i < effects.Count; i++)
        {
            LinkedList<Buff> queue = null;
            int trigger = effects[i].info.trigger;
            if (this.triggers.TryGetValue(trigger, out queue))
            {
                // LinkedList.Remove drops only the first occurrence. A second removal for the
                // same trigger finds nothing and does nothing.
                queue.Remove(buff);
            }
        }
    }

    public Dbase Trigger(int type, params object[] paras)
    {
        // One Dbase is shared by every script run in this walk and returned; a missing or empty
        // queue returns it empty.
        Dbase ret = new Dbase();
        List<Buff> toRemove = new List<Buff>();
        LinkedList<Buff> buffQueue = null;
        if (!this.triggers.TryGetValue(type, out buffQueue))
        {
            return ret;
        }

        if (buffQueue.Count == 0)
        {
            return ret;
        }

        // Execute scripts
        LinkedListNode<Buff> node = buffQueue.First;
        LinkedListNode<Buff> nextNode;
        while (null != node)
        {
            // Next is read before the scripts run, so the walk can go on even if the current node
            // is unlinked during them.
            nextNode = node.Next;
            Buff buff = node.Value;
            // A buff with two effects on this trigger runs both here, in the order of its effects
            // list.
            List<BuffEffect> effs = buff.GetEffects(type);
            for (int e = 0; e < effs.Count; e++)
            {
                BuffEffect eff = effs[e];
                var effectScript = effs[e].info.id;
                // Effect id 0 means no script and also skips the removal check below.
                if (effectScript != 0)
                {
                    // Every listed trigger makes the same call; an unlisted type runs nothing but
                    // still reaches the removal check.
                    switch (type)
                    {
                        case BuffTrigger.Init:
                            ScriptMgr.Instance.InvokeScript(effectScript, this, buff, eff.paras, ret);
                            break;
                        case BuffTrigger.Update:
                            ScriptMgr.Instance.InvokeScript(effectScript, this, buff, eff.paras, ret);
                            break;
                        case BuffTrigger.Die:
                            ScriptMgr.Instance.InvokeScript(effectScript, this, buff, eff.paras, ret);
                            break;
                        case BuffTrigger.DoDmg:
                            ScriptMgr.Instance.InvokeScript(effectScript, this, buff, eff.paras, ret);
                            break;
                        case BuffTrigger.SkillAttack:
                            ScriptMgr.Instance.InvokeScript(effectScript, this, buff, eff.paras, ret);
                            break;
                        default:
                            break;
                    }

                    // 需要移除？
                    if (buff.multiple <= 0)
                    {
                        // A buff whose stack count has dropped to 0 is marked; with two such
                        // effects it is marked twice, which RemoveBuff tolerates.
                        toRemove.Add(buff);
                    }
                }
            }

            node = nextNode;
        }

        // Removal is deferred until after the walk. It runs the removed buffs' own Die scripts.
        this.RemoveBuff(toRemove);

        return ret;
    }
}
