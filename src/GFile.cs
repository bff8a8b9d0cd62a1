/*
 * Reads game files from two layers: the local patch folder first, then the shipped package.
 * Outside Android the package is the streaming assets folder on disk. On an Android device it is
 * the APK, read through a ZipFile opened once in the static constructor, with entries under
 * assets/.
 */
using System;
using System.IO;
using System.Text;
using Swift.Lib;
using UnityEngine;

public class GFile
{
    private static ZipFile apk;

    private static bool IsAndroid()
    {
        return Application.platform == RuntimePlatform.Android && !Application.isEditor;
    }

	static GFile()
	{
	    if (IsAndroid())
	        apk = new ZipFile(Application.dataPath, false);
	}

	public static byte[] ReadBytes(string path)
	{
	    // A patched copy always shadows the packaged one.
	    if (ExistInLocalPatch(path))
	        return ReadBytesFromLocalPatch(path);

	    return ReadBytesFromPackage(path);
	}

	public static string ReadString(string path)
	{
		return ReadString(path, Encoding.UTF8);
	}

	public static string ReadString(string path, Encoding encoding)
	{
		byte[] bytes = ReadBytes(path);
		return encoding.GetString(bytes);
	}

	public static bool Exist(string path)
	{
	    return ExistInLocalPatch(path) || ExistInPackage(path);
	}

	static string GetAssetPath(string path)
	{
		if (IsAndroid())
			return "assets/" + path;
		else
			return ClientUtil.StreamingAssetsPath + "/" + path;
	}

	public static byte[] ReadBytesFromLocalPatch(string path)
	{
		string fullPath = ClientUtil.LocalPatchPath + "/" + path;
		// The bytes pass through TalteBex.BytesUtil.EscapeBom along with the path, here and for
		// package reads alike.
		return TalteBex.BytesUtil.EscapeBom(path, File.ReadAllBytes(fullPath));
	}

    public static string GetFilePathInLocalPatch(string path)
    {
        return ClientUtil.LocalPatchPath + "/" + path;
    }

    public static bool ExistInLocalPatch(string path)
	{
		string fullPath = ClientUtil.LocalPatchPath + "/" + path;
		return File.Exists(fullPath);
	}

	public static byte[] ReadBytesFromPackage(string path)
	{
		if (IsAndroid())
            return TalteBex.BytesUtil.EscapeBom(path, apk.ReadFile(GetAssetPath(path)));
		else
            return TalteBex.BytesUtil.EscapeBom(path, File.ReadAllBytes(GetAssetPath(path)));
	}

    public static string GetFilePathInPackage(string path) {
        // There is no plain file path inside the APK, so Android throws.
        if (IsAndroid())
            throw new NotSupportedException();
        return GetAssetPath(path);
    }

    public static bool ExistInPackage(string path)
	{
		if (IsAndroid())
			return apk.ExistFile(GetAssetPath(path));
		else
			return File.Exists(GetAssetPath(path));

	}

	/// <summary>
	/// Unlike Exist, only the patch folder is checked; the package path is returned even when the
	/// file is absent.
	/// </summary>
	public static string GetFullPath(string path)
	{
		string localPatchFullPath = ClientUtil.LocalPatchPath + "/" + path;
		if (File.Exists(localPatchFullPath))
			return localPatchFullPath;
		else
		{
			if (IsAndroid())
				return ClientUtil.DataPath + "!assets/" + path;
			else
				return ClientUtil.StreamingAssetsPath + "/" + path;
		}
	}

}
