/// <summary>
/// Item types (ItemInfo.type, Game.Config.ItemTypeDefine) the red points treat apart.
/// </summary>
public enum eStuffType
{
    Box = 7,          // ItemTypeDefine.NeiLi, 魔盒
    UnLockItem = 101, // ItemTypeDefine.RTool, 未知道具
}
