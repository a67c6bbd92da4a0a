/*
 * Declares a marker attribute with no members that may be placed only on properties.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

[System.AttributeUsageAttribute(System.AttributeTargets.Property)]
public class ExposePropertyAttribute : System.Attribute
{

}
