/*
 * Attaches a min and max float pair to the field it marks.
 */
using UnityEngine;

public class RangeCustomAttribute : PropertyAttribute
{
    public float min;
    public float max;

    public RangeCustomAttribute(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
