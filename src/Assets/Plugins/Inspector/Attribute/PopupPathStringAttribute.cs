/*
 * Attaches a path string to the field it marks, kept in path.
 */
using UnityEngine;

public class PopupPathStringAttribute : PropertyAttribute
{
    public string path;

    public PopupPathStringAttribute(string path)
    {
        this.path = path;
    }
}
