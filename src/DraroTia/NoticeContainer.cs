/*
 * Holds notice entities built by NoticeData.CreateEntity under the refresh key "notice", and looks
 * them up by their id.
 */
using Swift;
using Swift.Lib;
using Game.Config;

namespace DraroTia
{
    public class NoticeContainer : Container
    {
        public override string RefreshKey
        {
            get { return "notice"; }
        }

        public NoticeContainer(IDataDomain domain, Dbase db = null) : base(domain, new CreatEntityCallback(NoticeData.CreateEntity), db)
        {
            if (null == db) db = new Dbase();
        }

        public NoticeData GetNotice_nid(int nid)
        {
            // Linear scan: the first notice whose id equals nid wins, and null is returned if none
            // matches.
            foreach (NoticeData notice in Values)
            {
                if (notice.id == nid)
                {
                    return notice;
                }
            }
            return null;
        }
    }
}
