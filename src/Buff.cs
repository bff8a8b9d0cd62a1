/*
 * Holds one live buff on an owner: the config record it came from, the effects resolved from that
 * record's effect ids, remaining rounds, stack count and per-buff attribute deltas. BuffNode
 * creates, stacks and removes these, and reads their effects by trigger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Swift.Lib;

public class Buff
{
    private string token;       // to determine this is the same buff object

    public BuffInfo info;
    public object owner;       // this buff belongs to who owned(char)
    public object caster;      // the caster(char)
    public List<BuffEffect> effects;
    public int round;           // how many round left
    public int multiple;        // current multiple
    public Dbase paras;         // dynamic paras
    public Dictionary<string, DeltaData> attribs;   // char attribute changed

    public Buff(BuffInfo info, object caster, object owner)
    {
        // A fresh Guid string per instance, so two buffs built from the same BuffInfo still get
        // different tokens.
        token = Guid.NewGuid().ToString();
        this.info = info;
        this.owner = owner;
        this.caster = caster;
        this.effects = new List<BuffEffect>();
        // Effect ids with no config entry are skipped, so effects can hold fewer entries than
        // info.Effects.
        foreach(var effect in info.Effects)
        {
            var effectInfo = Game.Config.ConfigMgr.Instance.GetBuffEffectInfo(effect.Key);
            if (null != effectInfo)
            {
                var eff = new BuffEffect(effectInfo, effect.Value);
                this.effects.Add(eff);
            }
        }

        this.round = info.round;
        this.multiple = 1;
        this.paras = new Dbase();
        this.attribs = new Dictionary<string, DeltaData>();
    }

    public List<BuffEffect> GetEffects(int trigger)
    {
        List<BuffEffect> ret = new List<BuffEffect>();
        for (int i = 0; i < this.effects.Count; i++)
        {
            if (this.effects[i].info.trigger == trigger)
            {
                ret.Add(this.effects[i]);
            }
        }

        return ret;
    }

    public void ModifyMultiple(int val)
    {
        this.multiple += val;
        this.multiple = Math.Max(this.multiple, 0);
        this.multiple = Math.Min(this.multiple, this.info.multiple);
    }
}
