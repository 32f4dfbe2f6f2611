/*
 * Produces lowercase hex MD5 digests of strings, hashed as UTF-8 bytes, or of files. Both paths
 * share one hash provider created on first use. File digests are stored in PlayerPrefs, so an
 * unchanged file is read from disk only once.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class MD5Helper
{
	public static MD5CryptoServiceProvider md5;
	
	public static string GetMD5FromString(string str)
	{
		byte[] input = Encoding.UTF8.GetBytes(str);
		
		if (md5 == null)
		{
			md5 = new MD5CryptoServiceProvider();
		}
		
		byte[] hash = md5.ComputeHash(input);
		
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < hash.Length; i++)
		{
			// "x2" writes two lowercase hex digits per byte, so the 16-byte hash becomes 32
			// characters.
			sb.Append(hash[i].ToString("x2"));
		}
		
		return sb.ToString();
	}
	
	public static string GetMD5FromFile(string fileName)
	{
		return GetMD5FromFile(fileName, true);
	}
	
	public static string GetMD5FromFile(string fileName, bool allowCache)
	{
		string baseName = fileName.Substring(fileName.LastIndexOf('/') + 1);
		FileInfo fi = new FileInfo(fileName);
		// The key uses the folder, base name, byte length and last write time, so another file or
		// new content of the same size is hashed again.
		string md5CacheKey = "MD5CACHE_" + fi.DirectoryName + "/" + baseName + "_" + fi.Length + "_" + fi.LastWriteTimeUtc.Ticks;
		
		if (allowCache && PlayerPrefs.HasKey(md5CacheKey))
		{
			return PlayerPrefs.GetString(md5CacheKey);
		}
		
		FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
		
		if (md5 == null)
		{
			md5 = new MD5CryptoServiceProvider();
		}
		
		byte[] hash = md5.ComputeHash(file);
		
		file.Close();
		
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < hash.Length; i++)
		{
			sb.Append(hash[i].ToString("x2"));
		}
		
		// The digest is saved even when allowCache is false, so a later cached call can reuse it.
		PlayerPrefs.SetString(md5CacheKey, sb.ToString());
		PlayerPrefs.Save();
		
		return sb.ToString();
	}
}
