/*
 * Builds, in Init, a table from direction bitmasks to sprites and prefabs, then hands out random
 * picks from it by direction. Each loose object in skinObject gets its mask from its name: the
 * name is split on underscores, and each token found in the direction-name list sets the bit at
 * that token's index. Each SkinElement instead lists its allowed direction sets directly and
 * shares its sprites and prefabs across all of them. The getters rebuild the same mask from
 * Direction values, so Init must run before any lookup, because dicoObject stays null until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
	
[Serializable]
public class CanGenDecoVar {
}

/// <summary>
/// Sprites and prefabs that are all added under every mask in skinNameAllow; an element with both
/// lists empty is logged and skipped.
/// </summary>
[Serializable]
public class SkinElement {
	public List<Sprite> skinSpriteElements;
	public List<GameObject> skinPrefabElements;
	/// <summary>
	/// Each entry is one combination of directions and becomes one mask; a combination repeated
	/// within the same element is logged as a duplicate and skipped.
	/// </summary>
	public List<SkinElementDirection> skinNameAllow;
}

[Serializable]
public class SkinElementDirection {
	public List<Direction> directions;
}

public class PlatformSkin : MonoBehaviour {

	[Range (0, 100)]
	public float difficulty = 1;

	public string path = string.Empty;

	public List<UnityEngine.Object> skinObject = new List<UnityEngine.Object> ();

	public List<SkinElement> skinElements = new List<SkinElement> ();
	/// <summary>
	/// Keyed by direction bitmask; each list holds distinct non-null objects and is filled only by
	/// Init.
	/// </summary>
	private Dictionary<int, List<UnityEngine.Object>> dicoObject;

	/// <summary>
	/// Directions whose index in the direction-name list is above 8, collected from object names
	/// during Init and queried by ContainSpecificDirection(s).
	/// </summary>
	private List<Direction> specificSkinsObjects = new List<Direction> ();

	public void Init() {
		dicoObject = new Dictionary<int, List<Object>> ();
		foreach (UnityEngine.Object objectToSet in skinObject) {
			string nameObject = string.Empty;
			bool canAddToDico = true;
			// test si c'est un sprite ou un gameobject
			if(objectToSet is GameObject) {
				nameObject = ((GameObject)objectToSet).name;
			} else if (objectToSet is Sprite) {
				nameObject = ((Sprite)objectToSet).name;
			} else {
				canAddToDico = false;
				if (objectToSet != null) {
					Debug.LogError ("[Platform] Type Non Géré : " + objectToSet.GetType ().Name);
				} else {
					Debug.LogError ("[Platform] Object empty in : " + path);
				}
			}

			// An object whose name has no known direction token is still stored, under mask 0.
			if (canAddToDico && !string.IsNullOrEmpty(nameObject)) {
				int mask = RetrieveMaskDirectionFromName (nameObject);
				if (!dicoObject.ContainsKey(mask)) {
					dicoObject.Add (mask, new List<UnityEngine.Object> ());
				}
				AddObject (mask, objectToSet);
			} 
		}

		// Cleared for each element, so duplicates are caught only within one element; the same
		// mask used by different elements merges their objects into one list.
		List<int> intDirTest = new List<int> (); // Permet de détecter les élements doublons dans le skin element

		foreach (SkinElement skinElement in skinElements) {
			if (skinElement.skinSpriteElements.Count > 0 || skinElement.skinPrefabElements.Count > 0) {
				intDirTest.Clear ();
				foreach (SkinElementDirection skinDir in skinElement.skinNameAllow) {
					int mask = RetrieveMaskDirectionFromDirections (skinDir.directions);
					if (!intDirTest.Contains (mask)) {
						intDirTest.Add (mask);
						if (!dicoObject.ContainsKey (mask)) {
							dicoObject.Add (mask, new List<UnityEngine.Object> ());
						}

						foreach (Sprite sprt in skinElement.skinSpriteElements) {
							AddObject (mask, sprt);
						}
						foreach(GameObject prefab in skinElement.skinPrefabElements) {
							AddObject (mask, prefab);
						}
					} else {
						ErrorLogPlatform ("[Skin Element] ERROR SKIN, doublon : ", mask, skinDir.directions.ToArray());
					}
				}
			} else {
				Debug.LogError ("[Skin Element] Object empty in : " + path);
			}
		}
	}

	private void AddObject(int mask, UnityEngine.Object objectToAdd) {
		if (objectToAdd != null) {
			// Keeps each list free of repeats, so an object listed twice is not picked more often.
			if (!dicoObject [mask].Contains (objectToAdd)) {
				dicoObject [mask].Add (objectToAdd);
			}
		} else {
			Debug.LogError ("[AddObject] Object empty in : " + path);
		}
	}

	public bool ContainSpecificDirection(Direction specificDirection) {
		return specificSkinsObjects.Contains (specificDirection);
	}
	public bool ContainSpecificDirections(params Direction[] directions) {
		foreach (Direction specificDirection in directions) {
			if (specificSkinsObjects.Contains (specificDirection)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Masks built here match the Direction-based masks only when a token's index in the name list
	/// equals that Direction's numeric value.
	/// </summary>
	private int RetrieveMaskDirectionFromName(string nameObjet){
		int mask = 0;
		if (!string.IsNullOrEmpty (nameObjet)) {
			List<string> listDirectionsName = LoadData.GetListDirectionsNames ();
			string[] toSplit = nameObjet.Split ("_".ToCharArray ());
			foreach (string keyToFind in toSplit) {
				if (listDirectionsName.Contains (keyToFind)) {
					int indexDirString = listDirectionsName.IndexOf (keyToFind);
					// For example, tokens at indices 1 and 3 give 2 + 8 = 10; the & 31 keeps the
					// shift within an int.
					mask += 1 << (indexDirString & 31);
					TestIfIsSpecificDir (indexDirString);
				}
			}
		}
		return mask;
	}

	private int RetrieveMaskDirectionFromDirections(List<Direction> listDirection) {
		int mask = 0;
		foreach(Direction dir in listDirection) {
			mask += 1 << (((int)dir) & 31);
		}
		return mask;
	}

	private void TestIfIsSpecificDir(int indexDirString) {
		if (indexDirString > 8 && !specificSkinsObjects.Contains ((Direction)indexDirString)) {
			specificSkinsObjects.Add ((Direction)indexDirString);
		}
	}

	public Object GetObjectFromDirection(Direction dir) {
		Object obj = null;
		int mask = 0;
		// A direction whose value is 0 or below gives mask 0, the key used for names with no
		// direction token, instead of setting bit 0.
		if((int)dir > 0) {
			mask += 1 << (((int)dir) & 31);
		}
		if (dicoObject.ContainsKey (mask)) {
			// The int overload of Random.Range excludes its maximum, so any index of the list can
			// be returned.
			obj = dicoObject [mask][UnityEngine.Random.Range (0, dicoObject [mask].Count)];
		} else {
			string errorMessage = "[Platform] Get ERROR : " + mask + " name : ";
			errorMessage += dir.ToString() + "_";
			errorMessage += " path : " + path;
			Debug.LogError (errorMessage);
		}
		return obj;
	}

	/// <summary>
	/// Unlike the single-direction overload, this one sets a bit even for value 0, so passing only
	/// that direction looks up mask 1.
	/// </summary>
	public Object GetObjectFromDirection(params Direction[] listDirection) {
		int mask = 0;
		foreach(Direction dir in listDirection) {
			mask += 1 << (((int)dir) & 31);
		}
		Object obj = GetObjectFromDirectionMask (mask);
		if (obj == null) {
			ErrorLogPlatform (mask, listDirection);
		}
		return obj;
	}

	/// <summary>
	/// Test if match direction
	/// </summary>
	/// <returns><c>true</c>, if object from direction exist was ised, <c>false</c> otherwise.</returns>
	/// <param name="listDirection">List direction.</param>
	public bool IsObjectFromDirectionExist(params Direction[] listDirection) {
		int mask = 0;
		foreach (Direction dir in listDirection) {
			mask += 1 << (((int)dir) & 31);
		}
		if (dicoObject.ContainsKey (mask)) {
			return true;
		}
		return false;
	}

	public Object GetObjectFromDirection(List<Direction> listDirection) {
		int mask = 0;
		foreach(Direction dir in listDirection) {
			mask += 1 << (((int)dir) & 31);
		}
		Object obj = GetObjectFromDirectionMask (mask);
		if (obj == null) {
			ErrorLogPlatform (mask, listDirection.ToArray());
		}
		return obj;
	}

	/// <summary>
	/// Test if match direction
	/// </summary>
	/// <returns><c>true</c>, if object from direction exist was ised, <c>false</c> otherwise.</returns>
	/// <param name="listDirection">List direction.</param>
	public bool IsObjectFromDirectionExist(List<Direction> listDirection) {
		int mask = 0;
		foreach (Direction dir in listDirection) {
			mask += 1 << (((int)dir) & 31);
		}
		if (dicoObject.ContainsKey (mask)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Uses the default "Get ERROR" prefix.
	/// </summary>
	private void ErrorLogPlatform(int mask = 0, params Direction[] listDirection) {
		ErrorLogPlatform("[Platform] Get ERROR : ", mask, listDirection);
	}

	private void ErrorLogPlatform(string startMessage, int mask = 0, params Direction[] listDirection) {
		string errorMessage = startMessage + mask + " name : ";
		foreach (Direction dir in listDirection) {
			errorMessage += dir.ToString() + "_";
		}
		errorMessage += " path : " + path;
		Debug.LogError (errorMessage);
	}

	public Object GetObjectFromDirectionMask(int mask = 0) {
		if (dicoObject.ContainsKey (mask)) {
			List<UnityEngine.Object> lst = dicoObject [mask];
			// A single-object list is returned directly, with no random draw.
			if (lst.Count == 1) {
				return lst [0];
			} else {
				return dicoObject [mask] [RandomToolUtil.GenBetweenTwoValueIntExclude(0, lst.Count)];
			}
		}
		return null;
	}

    /// <summary>
    /// Static, so callers without an instance can build the same key that
    /// GetObjectFromDirectionMask expects.
    /// </summary>
    public static int GetMaskIntFromDirections(params Direction[] listDirection) {
        int mask = 0;
        foreach (Direction dir in listDirection) {
            mask += 1 << (((int)dir) & 31);
        }
        return mask;
    }

}
