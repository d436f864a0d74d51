/*
 * Names an enum for a flags field and converts between an int mask and a list of enum values. Bit
 * i stands for the i-th value that Enum.GetValues returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnumFlagAttribute : PropertyAttribute
{
    public string enumName;

    public EnumFlagAttribute(string name)
    {
        enumName = name;
    }

    // bit i du masque = i-eme valeur de l'enum (-1 = toutes)
    public static List<T> CreateListFromMask<T>(int mask)
    {
        List<T> list = new List<T>();
        Array values = Enum.GetValues(typeof(T));
        for (int i = 0; i < values.Length; i++)
        {
            // Example: mask 5 has bits 0 and 2 set, so it yields the first and third values, and
            // mask -1 has every bit set, so all values are kept.
            if ((mask & (1 << i)) != 0)
            {
                list.Add((T)values.GetValue(i));
            }
        }
        return list;
    }

    public static int RestoreMaskIndex<T>(List<T> list)
    {
        return RestoreMaskIndex(typeof(T), list);
    }

    public static int RestoreMaskIndex<T>(Type enumType, List<T> list)
    {
        Array values = Enum.GetValues(enumType);
        int mask = 0;
        foreach (T value in list)
        {
            mask |= 1 << Array.IndexOf(values, value);
        }
        return mask;
    }
}
