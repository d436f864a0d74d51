/*
 * Holds the switches and percentage values that steer level generation for the center, vertical
 * and side branches. The constructor fills each field from the string in its DefaultValue
 * attribute. ValidateCanGenDependency then clears every child flag whose parent flag is off, so a
 * branch can't stay enabled under a disabled parent.
 */
using System;
using UnityEngine;

/// <summary>
/// Can Gen Value use in LevelData
/// </summary>
[Serializable]
public class CanGenVar
{
	/// <summary>
	/// These are strings because attribute arguments must be compile-time constants; the same text
	/// is given for both bool and float fields.
	/// </summary>
	public const string BOOL_STRING_TRUE = "true";
	public const string BOOL_STRING_FALSE = "false";
	public const string INT_STRING_DEFAULT_MAX = "100";
	public const string INT_STRING_DEFAULT_MIDDLE = "50";
	public const string INT_STRING_DEFAULT_MIN = "0";

	[Header("CENTER")]
	[DefaultValue(BOOL_STRING_TRUE)]
	public bool SideCenter;
	[DefaultValue(BOOL_STRING_TRUE)]
	public bool SideCenterLeft;
	[DefaultValue(INT_STRING_DEFAULT_MIDDLE)]
	[Range(0, 100)]
	public float ContinueCenterLeft;
	/// <summary>
	/// ForceStep values are capped at 10, while the Continue values run from 0 to 100.
	/// </summary>
	[Range(0, 10)]
	[DefaultValue(INT_STRING_DEFAULT_MIN)]
	public float ForceStepCenterLeft;
	[DefaultValue(BOOL_STRING_TRUE)]
	public bool SideCenterRight;
	[DefaultValue(INT_STRING_DEFAULT_MIDDLE)]
	[Range(0, 100)]
	public float ContinueCenterRight;
	[DefaultValue(INT_STRING_DEFAULT_MIN)]
	[Range(0, 10)]
	public float ForceStepCenterRight;

	[Header("VERTICAL")]
	[DefaultValue(BOOL_STRING_TRUE)]
	public bool Vertical;

	[Header("VERTICAL TOP")]
	[DefaultValue(BOOL_STRING_TRUE)]
	public bool VerticalTop;
	[DefaultValue(INT_STRING_DEFAULT_MIDDLE)]
	[Range(0, 100)]
	public float ContinueTop;
	[DefaultValue(BOOL_STRING_TRUE)]
	public bool VerticalSideTop;
	[DefaultValue(BOOL_STRING_TRUE)]
	public bool VerticalSideTopLeft;
	[DefaultValue(INT_STRING_DEFAULT_MIDDLE)]
	[Range(0, 100)]
	public float ContinueTopLeft;
	[DefaultValue(BOOL_STRING_TRUE)]
	public bool VerticalSideTopRight;
	[DefaultValue(INT_STRING_DEFAULT_MIDDLE)]
	[Range(0, 100)]
	public float ContinueTopRight;

	[Header("VERTICAL BOTTOM")]
	[DefaultValue(BOOL_STRING_TRUE)]
	public bool VerticalBottom;
	[DefaultValue(INT_STRING_DEFAULT_MIDDLE)]
	[Range(0, 100)]
	public float ContinueBottom;
	[DefaultValue(BOOL_STRING_TRUE)]
	public bool VerticalSideBottom;
	[DefaultValue(BOOL_STRING_TRUE)]
	public bool VerticalSideBottomLeft;
	[DefaultValue(INT_STRING_DEFAULT_MIDDLE)]
	[Range(0, 100)]
	public float ContinueBottomLeft;
	[DefaultValue(BOOL_STRING_TRUE)]
	public bool VerticalSideBottomRight;
	[DefaultValue(INT_STRING_DEFAULT_MIDDLE)]
	[Range(0, 100)]
	public float ContinueBottomRight;


	/// <summary>
	/// Unlike the branch switches above, the flags from here down default to false and the
	/// Accessibility Continue values default to 0.
	/// </summary>
	[Header("OTHER VAR CAN")]
	[DefaultValue(BOOL_STRING_FALSE)]
	public bool CanGenVerticalIfNoSide;
	[Header("RANDOM TOP/BOTTOM")]
	[DefaultValue(BOOL_STRING_FALSE)]
	public bool CanRandomTopCenterPosition;
	[DefaultValue(BOOL_STRING_FALSE)]
	public bool CanRandomBottomCenterPosition;
	[Header("SIDE ACCESSIBILITY")]
	[DefaultValue(BOOL_STRING_FALSE)]
	public bool SideCenterLeftAccessibility;
	[Range(0, 100)]
	[DefaultValue(INT_STRING_DEFAULT_MIN)]
	public float ContinueCenterLeftAccessibility;
	[DefaultValue(BOOL_STRING_FALSE)]
	public bool SideCenterRightAccessibility;
	[DefaultValue(INT_STRING_DEFAULT_MIN)]
	[Range(0, 100)]
	public float ContinueCenterRightAccessibility;

	/// <summary>
	/// Defaults are applied on every construction, before any serialized data that Unity may load
	/// over them.
	/// </summary>
	public CanGenVar() { DefaultValueAttribute.SetDefaultValues(this); }

	/// <summary>
	/// Only bool flags are changed here: the Continue, ForceStep, random and Accessibility fields
	/// are left as they are.
	/// </summary>
	public void ValidateCanGenDependency()
	{
		if (!SideCenter)
		{
			SideCenterLeft = false;
			SideCenterRight = false;
			VerticalSideTop = false;
			VerticalSideBottom = false;
		}
		if (!SideCenterLeft)
		{
			VerticalSideTopLeft = false;
			VerticalSideBottomLeft = false;
		}
		if (!SideCenterRight)
		{
			VerticalSideTopRight = false;
			VerticalSideBottomRight = false;
		}
		// Vertical off also clears both vertical side flags, even when SideCenter is on.
		if (!Vertical)
		{
			VerticalTop = false;
			VerticalBottom = false;
			VerticalSideTop = false;
			VerticalSideBottom = false;
		}

		if (!VerticalTop)
			VerticalSideTop = false;
		if (!VerticalBottom)
			VerticalSideBottom = false;

		if (!VerticalSideTop)
		{
			VerticalSideTopLeft = false;
			VerticalSideTopRight = false;
		}
		if (!VerticalSideBottom)
		{
			VerticalSideBottomLeft = false;
			VerticalSideBottomRight = false;
		}
	}

}
