/*
 * Saves and loads ISerializable objects as .dat files under Application.persistentDataPath,
 * keeping one backup copy. Save writes to a _tmp file, then moves the current file to _old and the
 * temp file into its place. Load reads the current file and falls back to _old when the current
 * one is missing or fails to deserialize. Delete and FileExists check both the current and _old
 * names.
 */
using UnityEngine;
using System;
using System.IO;

public static class Storage
{
//Binary File Saving/Opening functions
	
	private enum Prefix
	{
		None = 0,
		Old  = 1,
		Temp = 2
	}

	//Saving file
	public static void Save(ISerializable instance, string name)
	{
		//we coppy data to temp file at first, and after that we rename files,
		//because it faster the save for large file

		string tempName = GetFileName(name, Prefix.Temp);
		var fileTemp = File.Create(tempName);
		if (fileTemp == null) return;

		string fileName = GetFileName(name, Prefix.None);
		string oldName = GetFileName(name, Prefix.Old);

		// If Serialize throws, the moves below never run, so the current and _old files stay as
		// they were.
		using (var writer = new BinaryWriter(fileTemp))
		{
			instance.Serialize(writer);
		}

		if (File.Exists(fileName))
		{
			// File.Move throws when the target exists, so the previous backup is deleted first.
			if (File.Exists(oldName)) 
				File.Delete(oldName);

			File.Move(fileName, oldName);
		}

		File.Move(tempName, fileName);
	}

	//Loading file, falling back to the old copy
	public static bool Load(ISerializable instance, string name)
	{
		string cur = GetFileName(name, Prefix.None);
		string old = GetFileName(name, Prefix.Old);

		// The || short-circuits, so the _old copy is read only when the current file cannot be
		// loaded.
		return (TryLoad(instance, cur) || TryLoad(instance, old));	
	}

	private static bool TryLoad(ISerializable instance, string name)
	{
		if (!File.Exists(name)) return false;

		try
		{
			
			var file = File.OpenRead(name);
			if (file == null) return false;

			using (var reader = new BinaryReader(file))
			{
				instance.Deserialize(reader);
			}
			return true;
		}
		catch (Exception)
		{
			// Any open or read error is logged and reported as false, so Load can try the backup.
			Debug.LogErrorFormat("failed to load from file {0}. skipped!", name);
			return false;
		}
	}

	//Delete file
	public static void Delete(string name)
	{
		string cur = GetFileName(name, Prefix.None);
		string old = GetFileName(name, Prefix.Old);

		if (File.Exists(cur)) File.Delete(cur);
		if (File.Exists(old)) File.Delete(old);
	}

	public static bool FileExists(string name)
	{
		string cur = GetFileName(name, Prefix.None);
		string old = GetFileName(name, Prefix.Old);

		return File.Exists(cur) || File.Exists(old);
	}

	//Getting file name from the path and file name.
	private static string GetFileName(string name, Prefix prefix)
	{
		string suffix = string.Empty;

		if (prefix == Prefix.Old)
			suffix = "_old";
		else if (prefix == Prefix.Temp)
			suffix = "_tmp";

		// For example, name "save" with Prefix.Old gives <persistentDataPath>/save_old.dat.
		return string.Format("{0}/{1}{2}.dat", Application.persistentDataPath, name, suffix);
	}
}
