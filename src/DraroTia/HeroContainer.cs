/*
 * Holds the hero entities of one data domain under the refresh key "heroP", builds each one
 * through Hero.CreateEntity, and finds the role hero by scanning its values.
 */
using Swift;
using Swift.Lib;

namespace DraroTia
{
    /// <summary>
    /// 英雄数据容器
    /// </summary>
    public class HeroContainer : Container
    {
        public override string RefreshKey
        {
            get { return "heroP"; }
        }

        public HeroContainer(IDataDomain domain, Dbase db = null) : base(domain, new CreatEntityCallback(Hero.CreateEntity), db)
        {
            if (null == db) db = new Dbase();

        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// 获取主角的英雄信息
        /// </summary>
        /// <returns></returns>
        public Hero GetHero()
        {
            // Returns the first hero with IsRole set in iteration order, or null when none has it.
            // GetHeroToken below does the same scan but returns an empty string instead.
            foreach (Hero hero in Values)
            {
                if (hero.IsRole)
                {
                    return hero;
                }
            }
            return null;
        }

        public string GetHeroToken()
        {
            foreach (Hero hero in Values)
            {
                if (hero.IsRole)
                {
                    return hero.Token;
                }
            }
            return string.Empty;
        }

    }
}
