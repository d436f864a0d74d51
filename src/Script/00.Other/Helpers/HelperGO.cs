/*
 * Static helpers for finding, creating and configuring scene GameObjects. Lookups go either
 * scene-wide through GameObject.Find or down a parent's hierarchy, inactive objects included. A
 * failed lookup is reported by the GOIsNull/TFIsNull checks, which log an error and return a flag
 * instead of throwing. Several methods put found objects into caller-owned dictionaries keyed by
 * name. The rest cover layers, facing by scale sign, component searches, animator triggers, enum
 * parsing and a 2D direction vector.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class HelperGO {
    /// <summary>
    /// Placeholder name used in the error text of the GOIsNull overload that takes no name.
    /// </summary>
    public const String NO_NAME_GO = "NoNameGO";

    #region Object
    public static void DestroyAllChild(GameObject containerGO) {
        // Destroy is deferred to the end of the frame, so childCount does not shrink during this
        // loop and each index stays valid.
        for(int i = 0; i < containerGO.transform.childCount; i++) {
            UnityEngine.Object.Destroy(containerGO.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// GameObject.Find searches the whole scene for an active object named nameGO, not only under
    /// parent, and a new empty object is made only when none is found. The component is fetched
    /// before it is added, so repeat calls return the same component. When parent is given, a found
    /// object is moved under it too.
    /// </summary>
    public static T CreateGoChildWithComponent<T>(out GameObject containerGO, string nameGO, GameObject parent = null) where T : Component {
        containerGO = GameObject.Find(nameGO);
        if(containerGO == null) {
            containerGO = new GameObject(nameGO);
        }

        T component = containerGO.GetComponent<T>();
        if(component == null) {
            component = containerGO.AddComponent<T>();
        }

        if(parent != null) {
            containerGO.transform.parent = parent.transform;
        }
        return component; 
    }

    public static bool GOIsNull(GameObject gO) {
        bool isNull = gO == null;
        if(isNull) {
            Debug.LogError("GameObject " + NO_NAME_GO + " Not Founded");
        }
        return isNull;
    }

    public static bool GOIsNull(GameObject gO, string nameGO) {
        bool isNull = gO == null;
        if(isNull) {
            Debug.LogError("GameObject " + nameGO + " Not Founded");
        }
        return isNull;

    } 
    
    public static bool TFIsNull(Transform tF, string nameTF, bool isRequired) {
        bool isNull = tF == null;
        // Logs only when isRequired is true; the null result is returned either way so the caller
        // decides.
        if(isRequired && isNull)
        {
            Debug.LogError("Transform " + nameTF + " Not Founded");
        }
        return isNull;

    }

    public static GameObject GetGOByName(String nameGO) {
        GameObject gO = GameObject.Find(nameGO);
        GOIsNull(gO, nameGO);
        return gO;
    }

    /// <summary>
    /// Searches parentGO itself and all its descendants, inactive ones included, by exact name. The
    /// loop does not stop at a match, so when several objects share nameChild the last one in
    /// GetComponentsInChildren order wins. A null parent is logged under the label Parent GO and
    /// gives null.
    /// </summary>
    public static GameObject GetGOByNameRecursivlyFromParent(string nameChild, GameObject parentGO, bool isRequired = false) {
        Transform childTF = null;
        if(!GOIsNull(parentGO, "Parent GO")) {
            foreach(Transform child in parentGO.GetComponentsInChildren<Transform>(true)) {
                if(child.name == nameChild) {
                    childTF = child;
                }
            }
            if(!TFIsNull(childTF, nameChild, isRequired)) {
                return childTF.gameObject;
            }
        }
        return null;
    }

    public static void SetFacingGo(GameObject go, bool isFacingRight) {
        Vector3 theScale = go.transform.localScale;
        // Keeps the size of scale.x and sets only its sign: an x of -2 becomes 2 when facing right
        // and -2 when facing left; y and z are untouched.
        theScale.x = Math.Abs(go.transform.localScale.x) * (isFacingRight ? 1 : -1);
        go.transform.localScale = theScale;
    }

    public static void AddChildToDictionnaryGOHierachy(GameObject childGO, Dictionary<string, GameObject> gOHierarchy) {
        GOIsNull(childGO);
        // Keyed by the object's name; Dictionary.Add throws if that name is already a key.
        gOHierarchy.Add(childGO.name, childGO);
    }

    public static GameObject AddToDictionnaryGOHierachy(string nameChild, Dictionary<string, GameObject> gOHierarchy) {
        // Scene-wide lookup; the object is added under nameChild only when found and is returned
        // either way, possibly null.
        GameObject child = GetGOByName(nameChild);
        if(!GOIsNull(child, nameChild)) {
            gOHierarchy.Add(nameChild, child);
        }
        return child;
    }

    public static GameObject AddToDictionnaryGOHierachyFromParent(string nameChild, Dictionary<string, GameObject> gOHierarchy, GameObject parentGO) {
        // isRequired is false so the search stays silent; the GOIsNull check below logs the
        // missing name instead.
        GameObject child = GetGOByNameRecursivlyFromParent(nameChild, parentGO, false);
        if(!GOIsNull(child, nameChild)) {
            gOHierarchy.Add(nameChild, child);
        }
        return child;
    }

    /// <summary>
    /// An existing object named nameChild is returned unchanged unless testIfExistAndOverride is
    /// set. In that case it is destroyed at once and replaced by a new instance of the prefab
    /// loaded from Resources at pathPrefab. If the prefab cannot be loaded, the error is logged and
    /// null is returned.
    /// </summary>
    public static GameObject AddChildFromPrefabPath(string pathPrefab, bool testIfExistAndOverride, String nameChild = "", GameObject parent = null) {
        GameObject myPanel = GameObject.Find(nameChild);
        if(myPanel == null || testIfExistAndOverride) {
            if(myPanel != null) {
                UnityEngine.Object.DestroyImmediate(myPanel);
            }
            myPanel = Resources.Load(pathPrefab, typeof(GameObject)) as GameObject;
            if(!GOIsNull(myPanel, pathPrefab)) {
                myPanel = (GameObject)UnityEngine.Object.Instantiate(myPanel);
                // Without nameChild the instance keeps the name Instantiate gave it.
                myPanel.name = !string.IsNullOrEmpty(nameChild) ? nameChild : myPanel.name;
                if(parent != null) {
                    myPanel.transform.parent = parent.transform;
                }
            }
        }
        return myPanel;
    }

    public static void SetLayer(string newLayer, GameObject toSet) {
        // Changes the sorting layer of the first MeshRenderer on the object or its children, not
        // the object's layer; SetLayerRecursivly changes the layer.
        MeshRenderer meshReference = toSet.GetComponentInChildren<MeshRenderer>();
        meshReference.sortingLayerName = newLayer;
    }

    public static void SetLayerRecursivly(string newLayer, GameObject toSet) {
        // Includes toSet itself and inactive descendants.
        foreach(Transform child in toSet.GetComponentsInChildren<Transform>(true)) {
            child.gameObject.layer = LayerMask.NameToLayer(newLayer);
        }
    }
    public static T SearchComponentOnParentAndOnGO<T>(GameObject goWhereSearch) where T : Component {
        // GetComponentInParent covers the object and its ancestors; the GetComponent call below
        // tries the object itself again.
        T componentFinded = goWhereSearch.GetComponentInParent<T>();
        if(componentFinded == null) {
            componentFinded = goWhereSearch.GetComponent<T>();
        }
        return componentFinded;
    }

    public static T SearchComponentOnParentAndOnGOAndChilds<T>(GameObject goWhereSearch) where T : Component {
        T componentFinded = SearchComponentOnParentAndOnGO<T>(goWhereSearch);
        if(componentFinded == null) {
            // Last fallback searches descendants, inactive ones included.
            componentFinded = goWhereSearch.GetComponentInChildren<T>(true);
        }
        return componentFinded;
    }

    public static void LaunchAnimationByTrigger(GameObject go, String animationName) {
        // Unity's bool conversion also treats a destroyed object as false; the trigger goes to the
        // first Animator on the object or its children.
        if(go) {
            Animator anim = go.GetComponentInChildren<Animator>(true);
            if(anim) {
                anim.SetTrigger(animationName);
            }
        }
    }

    public static void AddSpriteToDico(Dictionary<String, Sprite> dico, Sprite[] sprites) {
        // Keys are sprite names, so two sprites with the same name make Dictionary.Add throw; a
        // null array or dictionary is skipped.
        if((sprites != null) && (dico != null)) {
            foreach(Sprite sprite in sprites) {
                dico.Add(sprite.name, sprite);
            }
        }
    }
   
    public static void AddCameraDetectView(GameObject toAddGo, bool isEnableAtStart = false, float distanceToAddX = 0, float distanceToAddY = 0) {
        GameObject viewReceiver = new GameObject("CameraViewDetect");
        // worldPositionStays false keeps the child's local position at zero, at toAddGo's origin.
        viewReceiver.transform.SetParent(toAddGo.transform, false);
        CameraViewDetect detectorView = viewReceiver.AddComponent<CameraViewDetect>();
        detectorView.rootGoDetect = toAddGo;
        detectorView.viewIsEnableAtStart = isEnableAtStart;
        detectorView.distanceToAddX = distanceToAddX;
        detectorView.distanceToAddY = distanceToAddY;
    }

    public static T GetEnumFromString<T>(string stringToTransform) {
        T enumToParse = default(T);
        try {
            // Enum.Parse is case-sensitive here. An unknown name or a non-enum T is caught and
            // logged, and default(T) is returned, which is 0 for an enum.
            enumToParse = (T)Enum.Parse(typeof(T), stringToTransform);
        }
        catch( Exception) {
            Debug.LogError("Enum Cast Impossible => val : " + stringToTransform + ", Enum Type : " + typeof(T));
        }
        return enumToParse;
    }

    /// <summary>
    /// Returns the unit vector from testPos2 to testPos1 in the XY plane, z always 0: (3,4) minus
    /// (0,0) gives (0.6, 0.8, 0). Equal positions skip the division and give the zero vector.
    /// </summary>
    public static Vector3 GetNormalizeVectorDirection(Vector3 testPos1, Vector3 testPos2) {
        Vector3 dir = Vector3.zero;
        dir.x = testPos1.x - testPos2.x;
        dir.y = testPos1.y - testPos2.y;

        float length = dir.magnitude;
        if(length != 0) {
            dir.x = dir.x / length;
            dir.y = dir.y / length;
        }
        dir.Normalize();
        return dir;
    }
    #endregion
}
