/*
 * Base class for player profile sections stored in a DataObject store. GetRefreshDb packs the
 * subclass's RefreshKey under "rKey" and puts under "rInfo" either the whole read-only data, when
 * no keys are given, or only the named keys. Clear empties the stored data.
 */
using Swift.Lib;
using Swift;
using ProjectS.Game;

namespace DraroTia
{
    public abstract class IProfile : DataObject
    {
        public abstract string RefreshKey { get; }

        public IProfile(IDataDomain domain, Dbase db = null)
            : base(domain, null, db, true)
        {
        }

		public virtual Dbase GetRefreshDb(params string[] profileKeys)
		{
			Dbase refreshDb = new Dbase();
			refreshDb["rKey"] = RefreshKey;
			if (profileKeys.Length == 0)
			{
				refreshDb["rInfo"] = GetReadOnlyDbase();
			}
			else
			{
				Dbase info = new Dbase();
				for (int i = 0; i < profileKeys.Length; i++)
				{
					info[profileKeys[i]] = Get<object>(profileKeys[i]);
				}
				refreshDb["rInfo"] = info;
			}
			return refreshDb;
		}

		public void Clear()
		{
			GetDbase().Clear();
		}
    }
}
