using UnityEngine;

/// <summary>
/// One bundle's name and hash.
/// </summary>
public class ABMetaNode
{
	public string name;			//资源名
	public string hash;			//hash值
	/// <summary>
	/// -1 is untouched; DiffCaching sets 0 unchanged, 1 changed hash, 2 not cached.
	/// </summary>
	public int tempTag = -1;		//用于对比资源使用，确定是否删除
}
