/*
 * Reflection helpers that walk an object's public fields. Any field whose type name contains the
 * generic List name is treated as a collection of elements. The helpers either invoke a public
 * method by name on each value or collect the values of a requested type.
 * LaunchMethodOnFieldObject calls LaunchMethodObject for each value, while GetAllObjectType and
 * GetObjectType share one field walk but return all matches or only the first.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;


public class HelperReflection {

    public const String METHOD_RULE_LOAD_RESOURCES = "LoadResources";
    public const String METHOD_RULE_ON_VALIDATE = "OnValidate";
    public const String GENERIC_LIST_REFLECTION_CONST = "System.Collections.Generic.List";


    public static void LaunchMethodOnFieldObject(object objectRef, String methodName) {
        FieldInfo[] channelFilters = objectRef.GetType().GetFields();
        foreach(FieldInfo field in channelFilters) {
            object componentToLaunchMethod = field.GetValue(objectRef);
            if(componentToLaunchMethod != null) {
                // A List field's type prints as System.Collections.Generic.List`1[...], so the
                // substring test catches lists of any element type but no other collection.
                if(field.FieldType.ToString().Contains(GENERIC_LIST_REFLECTION_CONST)) {
                    IEnumerable enumerableObject = (IEnumerable)componentToLaunchMethod;
                    foreach(object ennumObject in enumerableObject) {
                        LaunchMethodObject(ennumObject, methodName);
                    }
                } else {
                    LaunchMethodObject(componentToLaunchMethod, methodName);
                }
            }
        }
    }

    public static void LaunchMethodObject(object objectRef, String methodName) {
        if(objectRef != null) {
            // GetMethod finds public methods only. A missing method is skipped silently, and
            // Invoke with null arguments suits only methods without parameters.
            MethodInfo onValidate = objectRef.GetType().GetMethod(methodName);
            if(onValidate != null) {
                onValidate.Invoke(objectRef, null);
            }
        }
    }

    public static List<T> GetAllObjectType<T>(object objectRef) {
        List<T> objectFinded = new List<T>();
        FieldInfo[] channelFilters = objectRef.GetType().GetFields();
        foreach(FieldInfo field in channelFilters) {
            object componentToLaunchMethod = field.GetValue(objectRef);            
            if(field.FieldType.ToString().Contains(GENERIC_LIST_REFLECTION_CONST)) {               
                IEnumerable enumerableObject = (IEnumerable)componentToLaunchMethod;
                // A null list field counts as empty; only one level of list is flattened.
                foreach(object ennumObject in enumerableObject ?? new object[0]) {
                    if(ennumObject is T) {
                        objectFinded.Add((T)ennumObject);
                    }
                }
            } else {
                if(componentToLaunchMethod is T) {
                    objectFinded.Add((T)componentToLaunchMethod);
                }
            }
            
        }
        return objectFinded;
    }

    public static T GetObjectType<T>(object objectRef) {
        FieldInfo[] channelFilters = objectRef.GetType().GetFields();
        // Order follows GetFields, which .NET does not guarantee, so with several matches which
        // one is returned is not fixed.
        foreach(FieldInfo field in channelFilters) {
            object componentToLaunchMethod = field.GetValue(objectRef);
            if(field.FieldType.ToString().Contains(GENERIC_LIST_REFLECTION_CONST)) {
                IEnumerable enumerableObject = (IEnumerable)componentToLaunchMethod;
                foreach(object ennumObject in enumerableObject ?? new object[0]) {
                    if(ennumObject is T) {
                        return (T)ennumObject;
                    }
                }
            } else {
                if(componentToLaunchMethod is T) {
                    return (T)componentToLaunchMethod;
                }
            }
        }
        // Reached only when no field or list element matched; default(T) is null for reference
        // types.
        Debug.LogError("[RuleLevel] This class " + objectRef.GetType().Name + " doesn't contains : " + typeof(T).Name);
        return default(T);
    }


}
