/*
 * Stores a text default for a field, and SetDefaultValues writes every such default into an
 * object's public instance fields by reflection.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public class DefaultValueAttribute : PropertyAttribute
{
    public string value;

    public DefaultValueAttribute(string value)
    {
        this.value = value;
    }

    // applique la valeur par defaut de chaque champ public marque [DefaultValue]
    public static void SetDefaultValues(object target)
    {
        foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            DefaultValueAttribute attribute = (DefaultValueAttribute)Attribute.GetCustomAttribute(field, typeof(DefaultValueAttribute));
            if (attribute != null)
            {
                // Invariant culture reads "1.5" as 1.5 on any locale, and text that cannot convert
                // to the field's type throws.
                field.SetValue(target, Convert.ChangeType(attribute.value, field.FieldType, CultureInfo.InvariantCulture));
            }
        }
    }
}
