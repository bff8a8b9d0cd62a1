/*
 * Decides whether each red-dot indicator should show. Each checker is built from a red-point id,
 * loads that id's config row in its constructor, and is reached through mgr, which maps ids to
 * checkers and records results via SetComp. The base DoCheck reads the row's sub_id as a list of
 * child ids and is true when any child is. Subclasses replace or extend it with one feature's
 * test. Most first require FuncActivateMgr.CheckFuncActive on a feature id, then read the current
 * player's equipment, skills, shops or Neili progress.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DraroTia;
using DraroTia.Business;
using Dbase = Swift.Lib.Dbase;
using Swift;

public class RedPointChecker
{
    public int id;
    public Game.Config.RedPointInfo info;
    /// <summary>
    /// Not set anywhere in this class; it must be assigned before DoCheck runs.
    /// </summary>
    public IRedPointMgr mgr;

    /// <summary>
    /// Reads PlayerMgr.Instance.Player on every access, so a checker follows player rebuilds
    /// without being recreated.
    /// </summary>
    public PlayerData player
    {
        get { return PlayerMgr.Instance.Player; }
    }

    public RedPointChecker(int rpid)
    {
        id = rpid;
        info = Game.Config.ConfigMgr.Instance.GetRedPointInfo(id);
    }

    public virtual bool DoCheck(Swift.Lib.Dbase db)
    {
        // Splits sub_id on '&', so "101&102" gives children 101 and 102; ids without a checker are
        // skipped.
        List<int> subIds = Game.Config.ConfigHelper.SplitToIntList(info.sub_id, '&');
        RedPointChecker c;
        bool needShow = false;
        bool tmpCheckRst = false;
        // There is no early exit. Every child runs and has its state recorded through SetComp, so
        // all child dots stay current even after one is found true.
        for (int i = 0; i < subIds.Count; i++)
        {
            c = mgr.GetChecker(subIds[i]);
            if (c == null)
                continue;

            tmpCheckRst = c.DoCheck(db);
            mgr.SetComp(c.info, tmpCheckRst);

            if (tmpCheckRst)
                needShow = true;
        }

        return needShow;
    }

}

/// <summary>
/// Dot for equipment slot 1, shown only when feature 1003 is unlocked.
/// </summary>
public class RedPointChecker101 : RedPointChecker
{
    public RedPointChecker101(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(1003))
            return false;

        bool show = false;
        // With the slot empty, the dot shows if any free item fits it. Otherwise it shows only if
        // some item beats the equipped one's ForceScoreCalc_Equip score.
        Hero hero = player.HeroMgr.GetHero();
        if (!hero.HasEquip(1))
            show = bnCommonHelper.HasFreeEquipForHero(PlayerMgr.Instance.Player, 1);
        else
        {
            Stuff stf = (Stuff)player.StuffMgr.Query(hero.GetEquip(1));

            // An equipped id that StuffMgr cannot resolve leaves the dot off.
            if (stf == null)
                return show;

            int score = bnCommonHelper.ForceScoreCalc_Equip(stf.id);
            show = bnCommonHelper.HasBetterEquipForHero(PlayerMgr.Instance.Player, 1, score);
        }
        return show;
    }
}

/// <summary>
/// Same equipment test as RedPointChecker101, for slot 2 and gated on feature 1004.
/// </summary>
public class RedPointChecker102 : RedPointChecker
{
    public RedPointChecker102(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(1004))
            return false;

        bool show = false;
        Hero hero = player.HeroMgr.GetHero();
        if (!hero.HasEquip(2))
            show = bnCommonHelper.HasFreeEquipForHero(PlayerMgr.Instance.Player, 2);
        else
        {
            Stuff stf = (Stuff)player.StuffMgr.Query(hero.GetEquip(2));

            if (stf == null)
                return show;

            int score = bnCommonHelper.ForceScoreCalc_Equip(stf.id);
            show = bnCommonHelper.HasBetterEquipForHero(PlayerMgr.Instance.Player, 2, score);
        }
        return show;
    }
}

/// <summary>
/// Same equipment test as RedPointChecker101, for slot 3 and gated on feature 1009.
/// </summary>
public class RedPointChecker103 : RedPointChecker
{
    public RedPointChecker103(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(1009))
            return false;

        bool show = false;
        Hero hero = player.HeroMgr.GetHero();
        if (!hero.HasEquip(3))
            show = bnCommonHelper.HasFreeEquipForHero(PlayerMgr.Instance.Player, 3);
        else
        {
            Stuff stf = (Stuff)player.StuffMgr.Query(hero.GetEquip(3));

            if (stf == null)
                return show;

            int score = bnCommonHelper.ForceScoreCalc_Equip(stf.id);
            show = bnCommonHelper.HasBetterEquipForHero(PlayerMgr.Instance.Player, 3, score);
        }
        return show;
    }
}

/// <summary>
/// Same equipment test as RedPointChecker101, for slot 4 and gated on feature 1005.
/// </summary>
public class RedPointChecker104 : RedPointChecker
{
    public RedPointChecker104(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(1005))
            return false;

        bool show = false;
        Hero hero = player.HeroMgr.GetHero();
        if (!hero.HasEquip(4))
            show = bnCommonHelper.HasFreeEquipForHero(PlayerMgr.Instance.Player, 4);
        else
        {
            Stuff stf = (Stuff)player.StuffMgr.Query(hero.GetEquip(4));

            if (stf == null)
                return show;

            int score = bnCommonHelper.ForceScoreCalc_Equip(stf.id);
            show = bnCommonHelper.HasBetterEquipForHero(PlayerMgr.Instance.Player, 4, score);
        }
        return show;
    }
}

/// <summary>
/// Dot for skill slot 1, gated on feature 1011. An empty slot shows the dot if a free skill exists;
/// otherwise the equipped skill is compared with others.
/// </summary>
public class RedPointChecker105 : RedPointChecker
{
    public RedPointChecker105(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(1011))
            return false;

        bool show = false;
        Hero hero = player.HeroMgr.GetHero();
        if (!hero.HasSkill(1))
            show = bnCommonHelper.HasFreeSkillForHero(PlayerMgr.Instance.Player, hero);
        else
        {
            string skillId = hero.GetSkill(1);
            Skill skill = (Skill)player.SkillMgr.Query(skillId);

            if (skill == null)
                return show;

            // Skills whose first info rank is above 5 never raise the dot; rank 6 gives false
            // whatever else the player owns.
            if (skill.GetInfo(0).rank > 5)
                show = false;
            else
                show = bnCommonHelper.HasBetterSkill(player, hero, skill.GetInfo(0).id);
        }
        return show;
    }
}

/// <summary>
/// Has no feature gate and compares against the skill id passed in db under "sid", so callers must
/// supply that key.
/// </summary>
public class RedPointChecker10501 : RedPointChecker
{
    public RedPointChecker10501(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        int skillid = db.QueryInt("sid");
        Hero hero = player.HeroMgr.GetHero();

        return bnCommonHelper.HasBetterSkill(player, hero, skillid);
    }
}

/// <summary>
/// Dot for skill slot 2, gated on feature 1012. Slot 2 is considered only once slot 1 is filled, so
/// with slot 1 empty the result is false.
/// </summary>
public class RedPointChecker106 : RedPointChecker
{
    public RedPointChecker106(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(1012))
            return false;

        bool show = false;
        Hero hero = player.HeroMgr.GetHero();
        if ((hero.HasSkill(1) && !hero.HasSkill(2)))
            show = bnCommonHelper.HasFreeSkillForHero(PlayerMgr.Instance.Player, hero);
        else if (hero.HasSkill(1))
        {
            string skillId = hero.GetSkill(2);
            Skill skill = (Skill)player.SkillMgr.Query(skillId);

            if (skill == null)
                return show;

            if (skill.GetInfo(0).rank > 5)
                show = false;
            else
                show = bnCommonHelper.HasBetterSkill(player, hero, skill.GetInfo(0).id);
        }
        return show;
    }
}

/// <summary>
/// Dot for skill slot 3, gated on feature 1013. It is considered only when slots 1 and 2 are both
/// filled and otherwise returns false.
/// </summary>
public class RedPointChecker107 : RedPointChecker
{
    public RedPointChecker107(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(1013))
            return false;

        bool show = false;
        Hero hero = player.HeroMgr.GetHero();
        if ((hero.HasSkill(1) && hero.HasSkill(2) && !hero.HasSkill(3)))
            show = bnCommonHelper.HasFreeSkillForHero(PlayerMgr.Instance.Player, hero);
        else if (hero.HasSkill(1) && hero.HasSkill(2))
        {
            string skillId = hero.GetSkill(3);
            Skill skill = (Skill)player.SkillMgr.Query(skillId);

            if (skill == null)
                return show;

            if (skill.GetInfo(0).rank > 5)
                show = false;
            else
                show = bnCommonHelper.HasBetterSkill(player, hero, skill.GetInfo(0).id);
        }
        return show;
    }
}

/// <summary>
/// Same equipment test as RedPointChecker101, for slot 5 and gated on feature 1010.
/// </summary>
public class RedPointChecker108 : RedPointChecker
{
    public RedPointChecker108(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(1010))
            return false;

        bool show = false;
        Hero hero = player.HeroMgr.GetHero();
        int equipType = 5;
        if (!hero.HasEquip(equipType))
            show = bnCommonHelper.HasFreeEquipForHero(PlayerMgr.Instance.Player, equipType);
        else
        {
            Stuff stf = (Stuff)player.StuffMgr.Query(hero.GetEquip(equipType));

            if (stf == null)
                return show;

            int score = bnCommonHelper.ForceScoreCalc_Equip(stf.id);
            show = bnCommonHelper.HasBetterEquipForHero(PlayerMgr.Instance.Player, equipType, score);
        }
        return show;
    }
}

/// <summary>
/// Same equipment test as RedPointChecker101, for slot 6 and gated on feature 1006.
/// </summary>
public class RedPointChecker109 : RedPointChecker
{
    public RedPointChecker109(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(1006))
            return false;

        bool show = false;
        Hero hero = player.HeroMgr.GetHero();
        int equipType = 6;
        if (!hero.HasEquip(equipType))
            show = bnCommonHelper.HasFreeEquipForHero(PlayerMgr.Instance.Player, equipType);
        else
        {
            Stuff stf = (Stuff)player.StuffMgr.Query(hero.GetEquip(equipType));

            if (stf == null)
                return show;

            int score = bnCommonHelper.ForceScoreCalc_Equip(stf.id);
            show = bnCommonHelper.HasBetterEquipForHero(PlayerMgr.Instance.Player, equipType, score);
        }
        return show;
    }
}

/// <summary>
/// Same equipment test as RedPointChecker101, for slot 7 and gated on feature 1007.
/// </summary>
public class RedPointChecker110 : RedPointChecker
{
    public RedPointChecker110(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(1007))
            return false;

        bool show = false;
        Hero hero = player.HeroMgr.GetHero();
        int equipType = 7;
        if (!hero.HasEquip(equipType))
            show = bnCommonHelper.HasFreeEquipForHero(PlayerMgr.Instance.Player, equipType);
        else
        {
            Stuff stf = (Stuff)player.StuffMgr.Query(hero.GetEquip(equipType));

            if (stf == null)
                return show;

            int score = bnCommonHelper.ForceScoreCalc_Equip(stf.id);
            show = bnCommonHelper.HasBetterEquipForHero(PlayerMgr.Instance.Player, equipType, score);
        }
        return show;
    }
}


/// <summary>
/// Same equipment test as RedPointChecker101, for slot 8 and gated on feature 1008.
/// </summary>
public class RedPointChecker111 : RedPointChecker
{
    public RedPointChecker111(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(1008))
            return false;

        bool show = false;
        Hero hero = player.HeroMgr.GetHero();
        int equipType = 8;
        if (!hero.HasEquip(equipType))
            show = bnCommonHelper.HasFreeEquipForHero(PlayerMgr.Instance.Player, equipType);
        else
        {
            Stuff stf = (Stuff)player.StuffMgr.Query(hero.GetEquip(equipType));

            if (stf == null)
                return show;

            int score = bnCommonHelper.ForceScoreCalc_Equip(stf.id);
            show = bnCommonHelper.HasBetterEquipForHero(PlayerMgr.Instance.Player, equipType, score);
        }
        return show;
    }
}

/// <summary>
/// Market dot, gated on feature 2, combining child dots, a saved refresh time and the paid refresh
/// count.
/// </summary>
public class RedPointChecker2 : RedPointChecker
{
    public RedPointChecker2(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(2))
            return false;

        // Any child dot that is true settles it; the remaining tests run only when all children
        // are false.
        bool result = base.DoCheck(db);
        if (result)
            return true;

        // Until the disposable hint is known, the result comes from the same feature check as the
        // gate above, which has just passed.
        if (!RedPointHelper.Instance.CheckKnown(info.disposable))
            result = FuncActivateMgr.Instance.CheckFuncActive(2);
        else
        {
            // Once the hint is known, the dot shows if the saved "marketdaily" time is at or
            // before the last morning refresh. With no saved key the result stays false, and a
            // non-numeric value makes long.Parse throw.
            if (PlayerPrefs.HasKey("marketdaily"))
                result = long.Parse(PlayerPrefs.GetString("marketdaily")) <= player.Profile.LastMorningRefreshTime;

            // Otherwise checker 201 decides, which is true while MoneyShopRefreshTimes is above
            // zero.
            if (!result)
            {
                RedPointChecker checker = mgr.GetChecker(201);
                if (checker != null)
                    result = checker.DoCheck(db);
            }
        }

        return result;
    }
}

public class RedPointChecker201 : RedPointChecker
{
    public RedPointChecker201(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        return player.Profile.MoneyShopRefreshTimes > 0;
    }
}

/// <summary>
/// Gated on feature 2 and true only if no entry of shop 1 is sold out. The first sold-out entry
/// ends the scan, and an empty shop returns true.
/// </summary>
public class RedPointChecker202 : RedPointChecker
{
    public RedPointChecker202(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(2))
            return false;

        var shop = PlayerMgr.Instance.Player.GetShop(1);
        foreach (Entity e in shop.Values)
        {
            ShopData sData = (ShopData)e;
            if (sData.SellOut)
                return false;
        }

        return true;
    }
}

/// <summary>
/// Same test as RedPointChecker202, applied to shop 0.
/// </summary>
public class RedPointChecker203 : RedPointChecker
{
    public RedPointChecker203(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(2))
            return false;

        var shop = PlayerMgr.Instance.Player.GetShop(0);
        foreach (Entity e in shop.Values)
        {
            ShopData sData = (ShopData)e;
            if (sData.SellOut)
                return false;
        }

        return true;
    }
}

public class RedPointChecker3 : RedPointChecker
{
    public RedPointChecker3(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        bool result = base.DoCheck(db);

        // A child must report a dot and the player must be at least 8; at age 7 the dot stays off
        // even if a child is true.
        if (result)
            result = player.Profile.Age >= 8;

        return result;
    }
}


/// <summary>
/// Neili upgrade dot, gated on feature 301, comparing the current Neili level with the next one in
/// config.
/// </summary>
public class RedPointChecker3011 : RedPointChecker
{
    public RedPointChecker3011(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(301))
            return false;

        bool result = false;
        int current = player.Profile.NeiliID;
        int next = current + 1;

        Game.Config.NeiliInfo curInfo = Game.Config.ConfigMgr.Instance.GetNeiliInfo(current);
        Game.Config.NeiliInfo nextInfo = Game.Config.ConfigMgr.Instance.GetNeiliInfo(next);

        // A missing row for either level, such as when there is no next level, means no dot.
        if (curInfo == null || nextInfo == null)
            return false;

        // True when current exp reaches the current level's requirement and the next level either
        // needs no item (id or count 0 or less) or the player holds enough. For example, item_num
        // 3 with 5 held passes, and with 2 held it fails.
        if (player.Profile.NeiliExp >= curInfo.exp && (nextInfo.item_id <= 0 || nextInfo.item_num <= 0 || bnCommonHelper.GetStuffCount(player, nextInfo.item_id) >= nextInfo.item_num))
            result = true;

        return result;
    }
}

/// <summary>
/// Same test as RedPointChecker3011 under a different red-point id.
/// </summary>
public class RedPointChecker3012 : RedPointChecker
{
    public RedPointChecker3012(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(301))
            return false;

        bool result = false;
        int current = player.Profile.NeiliID;
        int next = current + 1;

        Game.Config.NeiliInfo curInfo = Game.Config.ConfigMgr.Instance.GetNeiliInfo(current);
        Game.Config.NeiliInfo nextInfo = Game.Config.ConfigMgr.Instance.GetNeiliInfo(next);

        if (curInfo == null || nextInfo == null)
            return false;

        if (player.Profile.NeiliExp >= curInfo.exp && (nextInfo.item_id <= 0 || nextInfo.item_num <= 0 || bnCommonHelper.GetStuffCount(player, nextInfo.item_id) >= nextInfo.item_num))
            result = true;

        return result;
    }
}

/// <summary>
/// Drug dot, gated on features 301 and 30102.
/// </summary>
public class RedPointChecker3013 : RedPointChecker
{
    public RedPointChecker3013(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(301))
            return false;

        if (!FuncActivateMgr.Instance.CheckFuncActive(30102))
            return false;

        // Needs remaining drug uses and at least one owned Drug item whose level_id does not
        // exceed the current Neili level's level_id; it returns on the first such item.
        if (player.Profile.DrugTimes > 0)
        {
            Game.Config.NeiliInfo curInfo = Game.Config.ConfigMgr.Instance.GetNeiliInfo(PlayerMgr.Instance.Player.Profile.NeiliID);
            foreach(Stuff s in player.StuffMgr.Values)
            {
                if (s.stInfo.type == Game.Config.ItemTypeDefine.Drug && s.stInfo.level_id <= curInfo.level_id)
                    return true;
            }
        }

        return false;
    }
}


/// <summary>
/// Gated on features 301 and 30101; the dot shows while TiaoxiTimes is above zero.
/// </summary>
public class RedPointChecker3014 : RedPointChecker
{
    public RedPointChecker3014(int rpid) : base(rpid) { }

    public override bool DoCheck(Swift.Lib.Dbase db)
    {
        if (!FuncActivateMgr.Instance.CheckFuncActive(301))
            return false;

        if (!FuncActivateMgr.Instance.CheckFuncActive(30101))
            return false;

        if (player.Profile.TiaoxiTimes > 0)
            return true;

        return false;
    }
}
