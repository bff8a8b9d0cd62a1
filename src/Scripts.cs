/*
 * Buff effect handlers, each taking a buff node, the buff, an integer parameter and a Dbase, and
 * each returning true. Every handler scales paras by buff.multiple. The instant ones change the
 * owning hero's hp or energy through the Battle returned by GetOwner, and they cast node.Owner to
 * BattleHeroData, which throws for any other owner. The attribute ones store a DeltaData under a
 * HeroAttribKey in buff.attribs.
 */
using Game.Config;
using DraroTia.Battle;
using Swift;
using Swift.Lib;
using System;

public class Scripts
{ 
    /// <summary>
    /// 立刻造成固定伤害
    /// </summary>
    public static object Script_1(BuffNode node, Buff buff, int paras, Dbase db)
    {
        // A negative product hurts by its magnitude, a positive one heals, and zero does nothing;
        // for example, paras -50 with multiple 2 hurts for 100.
        int delta = paras * buff.multiple;
        BattleHeroData hero = (BattleHeroData)node.Owner;
        if(delta < 0)
        {
            hero.GetOwner<Battle>().Hurt(hero, 3, 3, -delta);
        }
        else if (delta > 0)
        {
            hero.GetOwner<Battle>().Heal(hero, delta, 3);
        }

        return true;
    }

    /// <summary>
    /// 立刻造成变化生命值
    /// </summary>
    public static object Script_2(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        BattleHeroData hero = (BattleHeroData)node.Owner;
        // A ratio in ten-thousandths of current hp: paras -500, multiple 2 and hp 8000 give -1000,
        // then 8000/10000 × -1000 = -800, a hurt of 800.
        delta = (int)Math.Round(hero.hp / 10000f * delta);
        if (delta < 0)
        {
            hero.GetOwner<Battle>().Hurt(hero, 3, 3, -delta);
        }
        else if (delta > 0)
        {
            hero.GetOwner<Battle>().Heal(hero, delta, 3);
        }

        return true;
    }

    /// <summary>
    /// 立刻造成比例固定伤害
    /// </summary>
    public static object Script_3(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        BattleHeroData hero = (BattleHeroData)node.Owner;
        // Same as Script_2 but scaled by totalhp, so the amount does not shrink as hp drops.
        delta = (int)Math.Round(hero.totalhp / 10000f * delta);
        if (delta < 0)
        {
            hero.GetOwner<Battle>().Hurt(hero, 3, 3, -delta);
        }
        else if (delta > 0)
        {
            hero.GetOwner<Battle>().Heal(hero, delta, 3);
        }

        return true;
    }

    /// <summary>
    /// 外功提升
    /// </summary>
    public static object Script_11(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        // Assigns rather than adds, so running this again replaces the earlier Str entry; this is
        // the Plus form, and Script_12 writes the Ratio form.
        buff.attribs[HeroAttribKey.Str] = new DeltaData(delta, 0);

        return true;
    }

    /// <summary>
    /// 外功提升(万分比)
    /// </summary>
    public static object Script_12(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        // A ratio in ten-thousandths: paras 500 with multiple 1 adds 5% when the DeltaData is
        // applied.
        buff.attribs[HeroAttribKey.Str] = new DeltaData(0, delta);

        return true;
    }

    /// <summary>
    /// 兵器提升
    /// </summary>
    public static object Script_13(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        buff.attribs[HeroAttribKey.Agi] = new DeltaData(delta, 0);

        return true;
    }

    /// <summary>
    /// 兵器提升(万分比)
    /// </summary>
    public static object Script_14(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        buff.attribs[HeroAttribKey.Agi] = new DeltaData(0, delta);

        return true;
    }

    /// <summary>
    /// 内功提升
    /// </summary>
    public static object Script_15(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        buff.attribs[HeroAttribKey.Mag] = new DeltaData(delta, 0);

        return true;
    }

    /// <summary>
    /// 内功提升(万分比)
    /// </summary>
    public static object Script_16(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        buff.attribs[HeroAttribKey.Mag] = new DeltaData(0, delta);

        return true;
    }
    
    /// <summary>
    /// 攻击提升
    /// </summary>
    public static object Script_21(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        buff.attribs[HeroAttribKey.Attack] = new DeltaData(delta, 0);

        return true;
    }

    /// <summary>
    /// 攻击提升（万分比）
    /// </summary>
    public static object Script_22(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        buff.attribs[HeroAttribKey.Attack] = new DeltaData(0, delta);

        return true;
    }

    /// <summary>
    /// 防御提升
    /// </summary>
    public static object Script_23(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        buff.attribs[HeroAttribKey.Defence] = new DeltaData(delta, 0);

        return true;
    }

    /// <summary>
    /// 防御提升（万分比）
    /// </summary>
    public static object Script_24(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        buff.attribs[HeroAttribKey.Defence] = new DeltaData(0, delta);

        return true;
    }

    /// <summary>
    /// 格挡提升
    /// </summary>
    public static object Script_32(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        // Parry and Dodge (Script_34) have only the ratio form.
        buff.attribs[HeroAttribKey.Parry] = new DeltaData(0, delta);

        return true;
    }

    /// <summary>
    /// 闪避提升
    /// </summary>
    public static object Script_34(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        buff.attribs[HeroAttribKey.Dodge] = new DeltaData(0, delta);

        return true;
    }

    /// <summary>
    /// 立刻造成固定怒气变化
    /// </summary>
    public static object Script_101(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        BattleHeroData hero = (BattleHeroData)node.Owner;
        if (delta < 0)
        {
            // Energy changes follow the same sign rule as Script_1.
            hero.GetOwner<Battle>().LoseEnergy(hero, -delta, 1);
        }
        else if (delta > 0)
        {
            hero.GetOwner<Battle>().EarnEnergy(hero, delta, 1);
        }

        return true;
    }


    /// <summary>
    /// 立刻造成比例变化的怒气变化
    /// </summary>
    public static object Script_102(BuffNode node, Buff buff, int paras, Dbase db)
    {
        BattleHeroData hero = (BattleHeroData)node.Owner;
        // Truncates toward zero: paras 2500, multiple 1 and energy 60 give 15. With low enough
        // energy the result is 0, and nothing changes.
        int delta = (int)(paras * 1.0f / 10000f * buff.multiple * hero.energy);
        if (delta < 0)
        {
            hero.GetOwner<Battle>().LoseEnergy(hero, -delta, 1);
        }
        else if (delta > 0)
        {
            hero.GetOwner<Battle>().EarnEnergy(hero, delta, 1);
        }

        return true;
    }

    /// <summary>
    /// 根据层数伤害
    /// </summary>
    public static object Script_48(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        BattleHeroData hero = (BattleHeroData)node.Owner;
        // Unlike Script_1, there is no sign branch here; the negated product is always passed to
        // Hurt.
        hero.GetOwner<Battle>().Hurt(hero, 3, 3, -delta);

        return true;
    }

    /// <summary>
    /// 技能倍数增加
    /// </summary>
    public static object Script_71(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        // SkillAdd in Plus form; Script_72 writes the same key in Ratio form, and whichever runs
        // last for this buff holds the entry.
        buff.attribs[HeroAttribKey.SkillAdd] = new DeltaData(delta, 0);

        return true;
    }

    /// <summary>
    /// 技能倍数增加
    /// </summary>
    public static object Script_72(BuffNode node, Buff buff, int paras, Dbase db)
    {
        int delta = paras * buff.multiple;
        buff.attribs[HeroAttribKey.SkillAdd] = new DeltaData(0, delta);

        return true;
    }
}
