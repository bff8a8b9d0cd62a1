/*
 * Defines a shop entry whose numeric id comes from its container index, plus three containers for
 * such entries that differ only in their RefreshKey. Each container hands ShopData.CreateEntity to
 * the Container base as the factory for building its entries.
 */
using Game.Config;
using Swift;
using Swift.Lib;

namespace DraroTia
{
    public class ShopData : Entity
    {
        int id;
        public ShopData(Container container, string index, Dbase db, bool isDirty)
            : base(container, index, db, isDirty)
        {
            // The index must be an integer string; otherwise int.Parse throws a FormatException
            // and construction fails.
            id = int.Parse(index);
        }

        public ShopInfo Info
        {
            // Looked up from ConfigMgr on every access rather than cached.
            get { return ConfigMgr.Instance.GetShopInfo(id); }
        }

        public Dbase Item
        {
            get { return Get<Dbase>("item"); }
            set { Set("item", value); }
        }

        public bool SellOut
        {
            get { return Get<bool>("so"); }
            set { Set("so", value); }
        }

        /// <summary>
        /// Factory whose signature matches what each shop container passes to the Container base.
        /// </summary>
        public static Entity CreateEntity(Container container, string index, Dbase db, bool isDirty)
        {
            return new ShopData(container, index, db, isDirty);
        }
    }

    public class ShopContainer0 : Container
    {
        public override string RefreshKey { get { return "shop0"; } }
        public ShopContainer0(IDataDomain domain, Dbase db = null)
            : base(domain, ShopData.CreateEntity, db)
        {
            if (db == null)
                db = new Dbase();
        }
    }

    public class ShopContainer1 : Container
    {
        public override string RefreshKey { get { return "shop1"; } }
        public ShopContainer1(IDataDomain domain, Dbase db = null)
            : base(domain, ShopData.CreateEntity, db)
        {
            if (db == null)
                db = new Dbase();
        }
    }

    public class ShopContainer2 : Container
    {
        public override string RefreshKey { get { return "shop2"; } }
        public ShopContainer2(IDataDomain domain, Dbase db = null)
            : base(domain, ShopData.CreateEntity, db)
        {
            if (db == null)
                db = new Dbase();
        }
    }
}
