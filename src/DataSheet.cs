/*
 * Holds the rows of one sheet as a ScriptableObject asset; OnEnable swaps a null row array for an
 * empty one.
 */
using System;
using UnityEngine;

[Serializable]
public class DataSheet : ScriptableObject
{ 
 	public DataSheetData[] dataArray; 
	[HideInInspector, SerializeField]
	public string SheetName = string.Empty;
 	[HideInInspector, SerializeField]
 	public string WorksheetName = string.Empty;
 
 	void OnEnable() 
 	{ 
 		if (dataArray == null) 
 		dataArray = new DataSheetData[0]; 
 	} 
 
}
