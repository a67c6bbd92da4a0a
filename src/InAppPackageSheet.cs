/*
 * Asset holding InAppPackageSheetData rows and its sheet names; OnEnable replaces a null row array
 * with an empty one, so readers can loop without a null check.
 */
using System;
using UnityEngine;

[Serializable]
public class InAppPackageSheet : ScriptableObject
{ 
 	public InAppPackageSheetData[] dataArray; 
	[HideInInspector, SerializeField]
	public string SheetName = string.Empty;
 	[HideInInspector, SerializeField]
 	public string WorksheetName = string.Empty;
 
 	void OnEnable() 
 	{ 
 		if (dataArray == null) 
 		dataArray = new InAppPackageSheetData[0]; 
 	} 
 
}
