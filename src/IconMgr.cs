/*
 * Holds the sprite atlases used for icons and offers static lookups by sprite name. Awake stores
 * the component in a static field and resolves each atlas by name from the sibling UICtrlPair.
 * Because of this, the static getters only work after this component has awoken, and they throw a
 * NullReferenceException before that. Each getter passes the key to one atlas's GetSprite;
 * GetProbability first maps a number to one of four sprite names.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconMgr : MonoBehaviour
{

    /// <summary>
    /// The IconMgr that ran Awake most recently; every static getter reads through it.
    /// </summary>
    static IconMgr ins;

    /// <summary>
    /// Atlases resolved once in Awake, each read only by its matching getter.
    /// </summary>
    SpriteAtlas buffs;
    SpriteAtlas skills;
    SpriteAtlas items;
    SpriteAtlas bonus;
    SpriteAtlas heroNums;
    SpriteAtlas heroframes;
    SpriteAtlas comframes;
    SpriteAtlas camps;
    SpriteAtlas rankbgs;
    SpriteAtlas rankicons;
    SpriteAtlas probability;
    SpriteAtlas heros;
    SpriteAtlas npcs;
    SpriteAtlas trials;
    SpriteAtlas skilltags;
    SpriteAtlas drawings;
    SpriteAtlas buildings;

    void Awake()
    {
        ins = this;

        // A UICtrlPair must sit on the same GameObject with controls named as below; GetComponent
        // returns null otherwise and the first lookup fails.
        UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
        buffs = ctrlPair.GetCtrlComponent<SpriteAtlas>("Buff");
        skills = ctrlPair.GetCtrlComponent<SpriteAtlas>("Skill");
        items = ctrlPair.GetCtrlComponent<SpriteAtlas>("Item");
        bonus = ctrlPair.GetCtrlComponent<SpriteAtlas>("Bonus");
        heroNums = ctrlPair.GetCtrlComponent<SpriteAtlas>("HeroNum");
        heroframes = ctrlPair.GetCtrlComponent<SpriteAtlas>("HeroFrame");
        comframes = ctrlPair.GetCtrlComponent<SpriteAtlas>("ComFrame");
        camps = ctrlPair.GetCtrlComponent<SpriteAtlas>("Camp");
        rankbgs = ctrlPair.GetCtrlComponent<SpriteAtlas>("Rankbg");
        rankicons = ctrlPair.GetCtrlComponent<SpriteAtlas>("RankIcon");
        probability = ctrlPair.GetCtrlComponent<SpriteAtlas>("Probability");
        heros = ctrlPair.GetCtrlComponent<SpriteAtlas>("Hero");
        npcs = ctrlPair.GetCtrlComponent<SpriteAtlas>("Npc");
        trials = ctrlPair.GetCtrlComponent<SpriteAtlas>("Trial");
        skilltags = ctrlPair.GetCtrlComponent<SpriteAtlas>("SkillTag");
        drawings = ctrlPair.GetCtrlComponent<SpriteAtlas>("Drawing");
        buildings = ctrlPair.GetCtrlComponent<SpriteAtlas>("Building");
    }

    public static Sprite GetTrial(string key)
    {
        return ins.trials.GetSprite(key);
    }

    public static Sprite GetBuff(string key)
    {
        return ins.buffs.GetSprite(key);
    }

    public static Sprite GetSkill(string key)
    {
        return ins.skills.GetSprite(key);
    }

    public static Sprite GetItem(string key)
    {
        return ins.items.GetSprite(key);
    }

    /// <summary>
    /// Equipment icons come from the item atlas, so equipment and item keys share one set of sprite
    /// names.
    /// </summary>
    public static Sprite GetEquip(string key)
    {
        return ins.items.GetSprite(key);
    }

    public static Sprite GetBonus(string key)
    {
        return ins.bonus.GetSprite(key);
    }

    public static Sprite GetHeroNum(string key)
    {
        return ins.heroNums.GetSprite(key);
    }

    public static Sprite GetNpc(string key)
    {
        return ins.npcs.GetSprite(key);
    }

    public static Sprite GetHeroFrame(string key)
    {
        return ins.heroframes.GetSprite(key);
    }

    public static Sprite GetComFrame(string key)
    {
        return ins.comframes.GetSprite(key);
    }

    public static Sprite GetCamp(string key)
    {
        return ins.camps.GetSprite(key);
    }

    public static Sprite GetRankbg(string key)
    {
        return ins.rankbgs.GetSprite(key);
    }

    public static Sprite GetRankIcon(string key)
    {
        return ins.rankicons.GetSprite(key);
    }

    /// <summary>
    /// Maps a value to a band sprite name: [0, 3300) gives "1", [3300, 6600) gives "2", [6600,
    /// 10000) gives "3", and 10000 or more gives "4". For example, 5000 gives "2".
    /// </summary>
    public static Sprite GetProbability(float val)
    {
        int index = -1;
        if (val >= 0 && val < 3300)
        {
            index = 1;
        }
        else if (val >= 3300 && val < 6600)
        {
            index = 2;
        }
        else if (val >= 6600 && val < 10000)
        {
            index = 3;
        }
        else if (val >= 10000)
        {
            index = 4;
        }

        // Negative values and NaN fail every range test and leave index at -1, so the method
        // returns null without touching the atlas.
        if (index >= 0)
            return ins.probability.GetSprite(index.ToString());

        return null;
    }

    public static Sprite GetHero(string key)
    {
        return ins.heros.GetSprite(key);
    }

    public static Sprite GetSkillTag(string key)
    {
        return ins.skilltags.GetSprite(key);
    }

    public static Sprite GetDrawing(string key)
    {
        return ins.drawings.GetSprite(key);
    }

    public static Sprite GetBuilding(string key)
    {
        return ins.buildings.GetSprite(key);
    }
}
