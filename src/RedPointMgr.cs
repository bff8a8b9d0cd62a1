/*
 * Manages red-dot indicators on UI dialogs. Init builds one checker per configured red-point id,
 * using a class named RedPointChecker plus the id when reflection finds one. It also subscribes to
 * player profile fields and to data sync, so that changes re-run the matching checks. Dialogs
 * register their root Transform by prefab name. Perform runs a checker, and SetComp finds the
 * configured child under the registered dialog to show or hide the dot. Init needs the player and
 * the config loaded, and results for unregistered dialogs are dropped without error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RedPointMgr : IRedPointMgr
{
    public static RedPointMgr Instance = new RedPointMgr();

    /// <summary>
    /// Keyed by red-point config id and filled only by Init. Before Init, Perform(int) catches the
    /// resulting exception and returns false.
    /// </summary>
    private Dictionary<int, RedPointChecker> dicCheckList;
    /// <summary>
    /// Maps a prefab name to its dialog root Transform. The last registration for a name wins.
    /// </summary>
    private Dictionary<string, Transform> dicDialogs;

    public void Init()
    {
        // 初始化
        dicDialogs = new Dictionary<string, Transform>();
        dicCheckList = new Dictionary<int, RedPointChecker>();

        Dictionary<int, Game.Config.RedPointInfo> dicRedPoints = Game.Config.ConfigMgr.Instance.GetRedPointInfos();

        Type type;
        RedPointChecker checker;
        foreach (int idx in dicRedPoints.Keys)
        {
            //反射获取Check类型
            type = Type.GetType(string.Format("RedPointChecker{0}", idx));
            // Type.GetType with a bare name searches only the calling assembly and mscorlib. For
            // example, id 3 looks up RedPointChecker3, and if that class is absent the base
            // checker is used.
            if (type == null)
            {
                checker = new RedPointChecker(idx);
            }
            else
            {
                // The subclass needs a public constructor that takes a single int. Without one,
                // Invoke is called on null and Init aborts. If the type is not a RedPointChecker,
                // the as-cast yields null and the next line throws.
                checker = type.GetConstructor(new Type[] { typeof(int) }).Invoke(new object[] { idx }) as RedPointChecker;
            }
            // The back-reference is set after construction, so a checker cannot use mgr inside its
            // constructor.
            checker.mgr = this;
            dicCheckList.Add(idx, checker);
        }

        //玩家状态监听注册
        PlayerMgr.Instance.Player.Profile.AddListener("neili", OnChanged_Practice);
        PlayerMgr.Instance.Player.Profile.AddListener("nlexp", OnChanged_Practice);
        PlayerMgr.Instance.Player.Profile.AddListener("fytimes", OnChanged_Practice);
        PlayerMgr.Instance.Player.Profile.AddListener("txtimes", OnChanged_Practice);
        PlayerMgr.Instance.Player.GrowProfile.AddListener("gf", OnChanged_Practice);
        PlayerMgr.Instance.Player.GrowProfile.AddListener("gfp", OnChanged_Practice);  
        PlayerMgr.Instance.Player.Profile.AddListener("sign", OnChanged_Practice);
        PlayerMgr.Instance.Player.Profile.AddListener("task", OnChanged_Practice);
        PlayerMgr.Instance.Player.GrowProfile.AddListener("eplist", OnChanged_Practice);
        PlayerMgr.Instance.Player.Profile.AddListener("fglmta", OnChanged_Practice);
        PlayerMgr.Instance.Player.Profile.AddListener("fatigue", OnChanged_Practice);
        PlayerMgr.Instance.Player.Profile.AddListener("course", OnChanged_Practice);
        PlayerMgr.Instance.Player.Profile.AddListener("money", OnChanged_Practice);
        PlayerMgr.Instance.Player.GrowProfile.AddListener("skf", OnChanged_Practice);

        // These fields go to narrower handlers that re-run only the checks named in each handler.
        PlayerMgr.Instance.Player.Profile.AddListener("lmrt", OnChanged_Bishi);
        PlayerMgr.Instance.Player.Profile.AddListener("afklgt", OnChanged_Tent);
        PlayerMgr.Instance.Player.Profile.AddListener("age", OnAgeChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("cls", OnChanged_Shop);
        PlayerMgr.Instance.Player.GrowProfile.AddListener("bml", OnChanged_Tent);
        PlayerMgr.Instance.Player.GrowProfile.AddListener("bgl", OnChanged_Tent);
        PlayerMgr.Instance.Player.GrowProfile.AddListener("bdl", OnChanged_Tent);
        PlayerMgr.Instance.Player.GrowProfile.AddListener("bgfl", OnChanged_Tent);
        PlayerMgr.Instance.Player.StatisticProfile.AddListener("33", OnChanged_Shop);
        PlayerMgr.Instance.Player.StatisticProfile.AddListener("44", OnChanged_Shop);

        // Registered under a fresh GUID string. OnSyncPlayerData then gets each synced object
        // together with its changed fields.
        IDirtyObject.RegisterSyncRoutine(0, Guid.NewGuid().ToString(), OnSyncPlayerData);
    }

    public void Register(string prefabName, Transform ts)
    {
        // Registering the same prefab again replaces the stored Transform instead of throwing on a
        // duplicate key.
        if (dicDialogs.ContainsKey(prefabName))
        {
            dicDialogs[prefabName] = ts;
            return;
        }
        dicDialogs.Add(prefabName, ts);
    }

    public void UnRegister(string prefabName)
    {
        if (dicDialogs.ContainsKey(prefabName))
        {
            dicDialogs.Remove(prefabName);
        }
    }

    /// <summary>
    /// Runs the checker for the id, pushes the result to the dot and returns it. An unknown id
    /// returns false and leaves the UI alone. Any exception is logged and reported as false.
    /// </summary>
    public bool Perform(int id, Swift.Lib.Dbase db = null)
    {
        try
        {
            RedPointChecker checker = GetChecker(id);
            if (checker != null)
            {
                // The handlers in this class pass null here.
                bool ret = checker.DoCheck(db);
                //显示红点
                SetComp(checker.info, ret);
                return ret;
            }
            return false;
        }
        catch (Exception e)
        {
            LogHelper.LogError(e.Message);
            return false;
        }
    }

    public bool Perform(string prefabName, Swift.Lib.Dbase db = null)
    {
        bool ret = false;
        // Runs every checker whose config prefabs value equals the name, without stopping at the
        // first true. For example, two ShopDlg rows returning true and false both update their
        // dots, and the method returns true.
        foreach (var item in dicCheckList)
        {
            // A config row with a null prefabs value does not match. Perform(int) catches its own
            // exceptions, but this loop is outside that try.
            if (string.Equals(item.Value.info.prefabs, prefabName))
            {
                if (Perform(item.Key, db))
                    ret = true;
            }
        }
        return ret;
    }

    public void HideRedPoint(int id)
    {

    }

    public void SetComp(Game.Config.RedPointInfo info, bool active)
    {
        // Does nothing unless the prefab's dialog is registered. Find treats position as a child
        // path under the dialog root, and dev_x and dev_y are passed along as a Vector2.
        if (!string.IsNullOrEmpty(info.prefabs) && dicDialogs.ContainsKey(info.prefabs))
        {
            Transform ts = dicDialogs[info.prefabs].Find(info.position);
            if (ts != null)
            {
                RedPointHelper.Instance.SetRedPointActive(ts, active, new Vector2(info.dev_x, info.dev_y));
            }
        }
    }

    /// <summary>
    /// Uses the same lookup as SetComp and also passes the arrow's rotation. SystemUnlockMgr calls
    /// this to show or hide unlock arrows.
    /// </summary>
    public void SetArrow(Game.Config.ArrowInfo info, bool active)
    {
        if (!string.IsNullOrEmpty(info.prefabs) && dicDialogs.ContainsKey(info.prefabs))
        {
            Transform ts = dicDialogs[info.prefabs].Find(info.position);
            if (ts != null)
            {
                RedPointHelper.Instance.SetArrowActive(ts, active, new Vector2(info.dev_x, info.dev_y), info.rotation);
            }
        }
    }

    public RedPointChecker GetChecker(int id)
    {
        if (dicCheckList.ContainsKey(id))
        {
            return dicCheckList[id];
        }
        return null;
    }

    /// <summary>
    /// Any of the many practice-related fields re-runs the whole DlgPractice group plus ids 3, 4
    /// and 6.
    /// </summary>
    private void OnChanged_Practice(object oldval, object newval)
    {
        //练习
        Perform("DlgPractice", null);
        //修炼
        Perform(3, null);
        //比试
        Perform(4, null);
        //游历
        Perform(6, null);
    }
    private void OnChanged_Bishi(object oldval, object newval)
    {
        //比试
        Perform(4, null);
    }
    private void OnChanged_Shop(object oldval, object newval)
    {
        //商铺
        Perform("ShopDlg", null);
        //杂物
        Perform(2, null);
        //比试
        Perform(4, null);
    }
    /// <summary>
    /// The cast requires a boxed int and sits outside Perform's try, so any other type throws back
    /// to the listener caller. Checks run only while the new age is 18 or less: 17 to 18 runs them,
    /// 18 to 19 does not.
    /// </summary>
    private void OnAgeChanged(object oldval, object newval)
    {
        //功能解锁
        if ((int)newval <= 18)
        {
            Perform("MainDlg", null);
            Perform(3, null);
        }
    }
    private void OnChanged_Tent(object oldval, object newval)
    {
        //游历地
        Perform(6, null);
    }
    private void OnSyncPlayerData(IDirtyObject d, Swift.Lib.Dbase db, Swift.Lib.Dbase dirtyFields)
    {
        if (d == null)
            return;

        try
        {
            if (d is DraroTia.Hero)
            {
                Perform(1, null);//状态更新
            }
            else if (d is DraroTia.Skill)
            {
                // Skill changes matter only when the token field is among the changed fields.
                if (dirtyFields.ContainsKey("token"))
                {
                    Perform(1, null);
                    Perform(302, null);//武学指点突破
                }
            }
            else if (d is DraroTia.Stuff)
            {
                // Fetches the live item by index from the player's stuff manager. If it is no
                // longer there, no check runs.
                DraroTia.Stuff curStuff = (DraroTia.Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(((DataObject)d).Index);
                if (curStuff == null)
                    return;

                // Usable items other than the two excluded ids run check 5. Any other item still
                // runs it if it is a Box, so a usable box runs check 5 once.
                if (curStuff.id != (int)eStuffID.七日乐 &&
                    curStuff.id != (int)eStuffID.月卡 &&
                    curStuff.CanUse())
                {
                    Perform(5, null);
                }
                else
                {
                    if (curStuff.stInfo.type == (int)eStuffType.Box)
                    {
                        Perform(5, null);
                    }
                }

                // Checked separately from the branch above, so a usable box whose token changed
                // runs both check 5 and check 1.
                if (dirtyFields.ContainsKey("token"))
                {
                    if (curStuff.stInfo.type == (int)eStuffType.Box)
                    {
                        Perform(1, null);
                    }
                    else if (curStuff.stInfo.type == (int)eStuffType.UnLockItem)//秘籍解锁
                    {
                        Perform(301, null);
                    }
                }
            }


        }
        catch (Exception e)
        {
            // Only the message is logged, so the stack trace is lost.
            LogHelper.LogError(e.Message);
        }
    }

}
