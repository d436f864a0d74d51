/*
 * Static helpers that find platform, enemy and skin assets and load them. Paths starting with
 * "Assets/" are file-system paths read with DirectoryInfo to list folders and prefab files. The
 * other paths are relative to a Resources folder and go to Resources.Load or LoadAll.
 * LaunchLoadPlatformRuleType uses reflection to find every TypeRulePlatformObject on an object,
 * loads the prefabs in that object's Type/Platform/{type}/{element}/{skin}/ folder, and keeps,
 * after calling Init on it, the PlatformSkin of each prefab that has one.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;

public class LoadData
{
	/// <summary>
	/// The "Assets/..." constants are file-system paths relative to the process's working
	/// directory; the shorter ones are Resources-relative.
	/// </summary>
	public const string TYPE_RESSOURCES_PATH = "/Resources/Type";
	public const string TYPE_ASSETS_RESSOURCES_PATH = "Assets/Resources/Type";
	public const string ASSETS_RESSOURCES_PATH = "Assets/Resources/";
	public const string LEVEL_RESSOURCES_PATH = "Level/";
	public const string LEVEL_ASSETS_RESSOURCES_PATH = "Assets/Resources/Level/";

	public const string TYPE_ENEMY_RESSOURCES_PATH = "/Resources/Type/Enemy";
	public const string TYPE_ENEMY_ASSETS_RESSOURCES_PATH = "Assets/Resources/Type/Enemy/";
	public const string TYPE_PLATFORM_ASSETS_RESSOURCES_PATH = "Assets/Resources/Type/Platform/";

	public const string ONLY_TYPE_RESSOURCES_PATH = "Type/";

	public const string SPECIFIC_RESSOURCES_PATH = "Specific/";
	public const string PLANT_RESSOURCES_PATH = "Plant/";
	public const string PLATFORM_EFFECT_RESSOURCES_PATH = "PlatformEffect/";
	public const string PLATFORM_TRAP_RESSOURCES_PATH = "Trap/";
	public const string GLOBALOBJECT__RESSOURCES_PATH = "Global/";

	public const string TYPE_PATH = "Type/";
	public const string TYPE_PLATFORM_PATH = "Platform/";

	static List<string> directionNames;
	/// <summary>
	/// Built once and cached. Each Direction enum name is lowercased, so Top becomes "top". Every
	/// caller gets the same list instance.
	/// </summary>
	public static List<string> GetListDirectionsNames()
	{
		if (directionNames == null)
		{
			directionNames = new List<string>();
			string[] directions = Enum.GetNames(typeof(Direction));
			foreach (var direction in directions)
			{
				// directionsnames are folderNames
				directionNames.Add(direction.ToLower());
			}
		}


		return directionNames;
	}

	/// <summary>
	/// Lists the base names of .prefab files in the enemy type folder. Replace removes every
	/// occurrence of ".prefab" in the name, not just the extension.
	/// </summary>
	public static List<string> GetListTypeEnemy()
	{
		List<string> listEnemies = new List<string>();
		var di = new DirectoryInfo(TYPE_ENEMY_ASSETS_RESSOURCES_PATH);
        var files = di.GetFiles("*.*");
		foreach (var file in files)
		{
			if (file.Name.EndsWith(".prefab"))
			{
                listEnemies.Add(file.Name.Replace(".prefab", string.Empty));
			}
		}

		return listEnemies;
	}

	/// <summary>
	/// Resolves two folder levels by substring match: the first platform-type folder whose name
	/// appears in nameProperty, then the first element folder inside it whose name also appears
	/// there. The skin names are the subfolders of that element folder. When several folders match,
	/// the directory listing order decides which is used. If either level fails to match, the list
	/// is empty.
	/// </summary>
	public static IEnumerable<string> GetListSkinPlatform(string nameProperty)
	{
		List<string> output = new List<string>();

		var di = new DirectoryInfo(TYPE_PLATFORM_ASSETS_RESSOURCES_PATH);
		// check platform type
		var directories = di.GetDirectories();
		if (directories != null)
		{
			var plfType = directories.ToList().Find(d => nameProperty.Contains(d.Name));
			if (plfType != null)
			{
                directories = plfType.GetDirectories();
				// check platform element
				if (directories != null)
				{
					plfType = directories.ToList().Find(d => nameProperty.Contains(d.Name));
					if (plfType != null)
					{
                        // get all skins
                        directories = plfType.GetDirectories();
						foreach (var dir in directories)
						{
                            output.Add(dir.Name);
						}
					}
				}
			}
		}

		return output;
	}

	/// <summary>
	/// Returns the names of the immediate subfolders of Assets/Resources/{nameFolder}/.
	/// </summary>
	public static List<string> GetListSkin(string nameFolder)
	{
		List<string> output = new List<string>();
		var di = new DirectoryInfo(ASSETS_RESSOURCES_PATH + nameFolder + "/");
		var directories = di.GetDirectories();
		if (directories != null)
		{
			foreach (var dir in directories)
			{
				output.Add(dir.Name);
			}
		}
		return output;
	}

	/// <summary>
	/// Uses the same two-level substring match as GetListSkinPlatform. It returns the platform-type
	/// folder name when isPlatformType is true, otherwise the element folder name, and string.Empty
	/// when nothing matches.
	/// </summary>
	public static string GetPlatformData(string nameProperty, bool isPlatformType)
	{
		var di = new DirectoryInfo(TYPE_PLATFORM_ASSETS_RESSOURCES_PATH);
		// check platform type
		var directories = di.GetDirectories();
		if (directories != null)
		{
			var plfType = directories.ToList().Find(d => nameProperty.Contains(d.Name));
			if (plfType != null)
			{
				if (isPlatformType)
					return plfType.Name;
				directories = plfType.GetDirectories();
				// check platform element
				if (directories != null)
				{
					plfType = directories.ToList().Find(d => nameProperty.Contains(d.Name));
					if (plfType != null)
						return plfType.Name;
				}
			}
		}
		return string.Empty;
	}

	public string GetElementPlatform(string nameProperty)
	{

		return string.Empty;
	}



	/// <summary>
	/// Builds Type/Platform/{type}/{element}/{skin}/ and keeps only the GameObjects among
	/// everything LoadAll returns there.
	/// </summary>
	public static List<GameObject> LoadResourcesPlatformeType(TypeRulePlatformObject rulePlatform)
	{
		var path = TYPE_PATH + TYPE_PLATFORM_PATH;
		path = path + rulePlatform.type + "/";
		path = path + rulePlatform.element + "/";
		path = path + rulePlatform.skin + "/";

		UnityEngine.Object[] resources = Resources.LoadAll(path);
		List<GameObject> resourcesWithoutMeta = new List<GameObject>();
		foreach (var item in resources)
		{
			if (item is GameObject)
			{
				resourcesWithoutMeta.Add(item as GameObject);
			}
		}
		return resourcesWithoutMeta;
	}

	/// <summary>
	/// First tries pathName as a single GameObject asset. If there is none, it treats pathName as a
	/// folder and returns every GameObject inside it. The result can be empty, so callers that
	/// index [0] need an asset to exist.
	/// </summary>
	public static List<GameObject> LoadResources(string pathName)
	{
		List<GameObject> listGo = new List<GameObject>();
		GameObject goRefNoMeta = Resources.Load<GameObject>(pathName);
		if (goRefNoMeta != null)
		{
			listGo.Add(goRefNoMeta);
		}
		else
		{
			UnityEngine.Object[] resources = Resources.LoadAll(pathName + "/");
			List<GameObject> resourcesWithoutMeta = new List<GameObject>();
			foreach (var item in resources)
			{
				if (item is GameObject)
				{
					resourcesWithoutMeta.Add(item as GameObject);
				}
			}
			listGo = resourcesWithoutMeta;
		}
		return listGo;
	}

	/// <summary>
	/// Walks all public fields of objectRef. A field whose type name contains
	/// "System.Collections.Generic.List" is iterated, and a field typed exactly
	/// TypeRulePlatformObject is loaded directly. The result maps each such object to the skins
	/// found for it.
	/// </summary>
	public static Dictionary<TypeRulePlatformObject, List<PlatformSkin>> LaunchLoadPlatformRuleType(object objectRef)
	{
		Dictionary<TypeRulePlatformObject, List<PlatformSkin>> dicoPrefab = new Dictionary<TypeRulePlatformObject, List<PlatformSkin>>();
		FieldInfo[] fields = objectRef.GetType().GetFields();
		foreach (FieldInfo field in fields)
		{

			var refField = field.GetValue(objectRef);
			if (field.FieldType.ToString().Contains("System.Collections.Generic.List"))
			{
				var refArray = (System.Collections.IEnumerable)refField;
				foreach (var obj in refArray)
				{
					// Exact type check: the first list element that is not exactly
					// TypeRulePlatformObject ends the scan of that list, so lists of other types
					// are skipped after one element.
					if (obj.GetType() == typeof(TypeRulePlatformObject))
					{
						// if there is a valid TypeRulePlatformObject look for prefab in the folder
						LoadPlatformType((TypeRulePlatformObject)obj, ref dicoPrefab);
					}
					else
					{
						// stop loop foreach
						break;
					}
				}
			}
			else if (field.FieldType == typeof(TypeRulePlatformObject))
			{
				LoadPlatformType((TypeRulePlatformObject)refField, ref dicoPrefab);
			}
		}

		return dicoPrefab;
	}

	/// <summary>
	/// A key is created only when at least one prefab in the folder carries a PlatformSkin, so
	/// objects whose folders hold no skins never appear in the dictionary.
	/// </summary>
	public static void LoadPlatformType(TypeRulePlatformObject trPlatform, ref Dictionary<TypeRulePlatformObject, List<PlatformSkin>> dicoPrefab)
	{
		var listGO = LoadResourcesPlatformeType(trPlatform);

		foreach (var go in listGO)
		{
			PlatformSkin io = LoadAndInitPlatformData(go);
			if (io != null)
			{
				if (!dicoPrefab.ContainsKey(trPlatform))
					dicoPrefab.Add(trPlatform, new List<PlatformSkin>());
				dicoPrefab[trPlatform].Add(io);
			}
		}
	}

	/// <summary>
	/// The given path is taken relative to Type/Platform/. Null is returned when no GameObject
	/// exists there or when it has no PlatformSkin.
	/// </summary>
	public static PlatformSkin LoadTypeRuleFromPath(string path)
	{
		path = LoadData.TYPE_PATH + LoadData.TYPE_PLATFORM_PATH + path;
		GameObject goRefNoMeta = Resources.Load<GameObject>(path);
		if (goRefNoMeta != null)
		{
			return LoadAndInitPlatformData(goRefNoMeta);
		}

		return null;
	}

	/// <summary>
	/// GetComponent reads the component on the loaded prefab asset, so Init runs on the prefab's
	/// own PlatformSkin, once per load.
	/// </summary>
	static PlatformSkin LoadAndInitPlatformData(GameObject prefab)
	{
		PlatformSkin go = prefab.GetComponent<PlatformSkin>();
		if (go != null)
		{
			go.Init();
		}

		return go;
	}
}
