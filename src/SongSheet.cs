/*
 * Asset holding SongSheetData rows and its sheet names; OnEnable turns a null row array into an
 * empty one.
 */
using System;
using UnityEngine;

[Serializable]
public class SongSheet : ScriptableObject
{ 
 	public SongSheetData[] dataArray; 
	[HideInInspector, SerializeField]
	public string SheetName = string.Empty;
 	[HideInInspector, SerializeField]
 	public string WorksheetName = string.Empty;
 
 	void OnEnable() 
 	{ 
 		if (dataArray == null) 
 		dataArray = new SongSheetData[0]; 
 	} 
 
}
