/*
 * Plain record of one bundle's type number, main entry, name, asset names and dependency names.
 */
using TalteBex;

namespace MileTro
{
	public class AssetBundleInfo
	{
		public int abType;
		public string main;
		public string assetBundleName;
		public string[] assetsName;
		public string[] depends;
	}
}
