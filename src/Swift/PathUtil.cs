/*
 * Checks relative file and directory names split on '/' or '\\', logging and returning null when
 * any segment is empty, "." or "..".
 */
namespace Swift
{
	internal class PathUtil
	{	
		public static string CheckAndNormalizeFileName(string name)
		{
			// Null or empty names are returned as given; accepted names come back unchanged, with
			// surrounding whitespace kept. A leading, trailing or doubled separator makes an empty
			// segment, so "/a" and "a//b" are rejected.
			if(string.IsNullOrEmpty(name))
			{
				return 	name;
			}
			
			/// check '..'
			string[] dirnames = name.Trim().Split(new char[]{'/','\\'});
			for(int i=0;i<dirnames.Length;++i)
			{
				string dirname = dirnames[i].Trim();
				if(dirname == "." || dirname == "..")
				{
					LogManager.Instance.Info("Filename {0} is not legal,(can't include Relative path characters)", name);
					return null;
				}
				if(string.IsNullOrEmpty(dirname))
				{
					LogManager.Instance.Info("Filename {0} is not legal", name);
					return null;
				}
			}
			return name;
		}
		
		public static string CheckAndNormalizePathName(string name)
		{
			if(name == null)
			{
				return null;
			}
			
			// Trailing spaces and separators are removed before the check and exactly one "/" is
			// appended: " a/b\\ " gives "a/b/", while "" or "/" trim to an empty segment and
			// return null.
			name = name.TrimStart();
			name = name.TrimEnd(' ','/','\\');
			
			/// check '..'
			string[] dirnames = name.Split(new char[]{'/','\\'});
			for (int i = 0; i < dirnames.Length; ++i)
			{
				string dirname = dirnames[i].Trim();
				if(dirname == "." || dirname == "..")
				{
					LogManager.Instance.Error("DirName {0} is not legal,(can't include Relative path characters)", name);
					return null;
				}
				if(string.IsNullOrEmpty(dirname))
				{
					LogManager.Instance.Error("DirName {0} is not legal", name);
					return null;
				}
			}
			return name + "/";
		}
	}
}
