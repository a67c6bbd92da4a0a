/*
 * Asset holding LangSheetData rows and its sheet names; OnEnable turns a null row array into an
 * empty one.
 */
using System;
using UnityEngine;

[Serializable]
public class LangSheet : ScriptableObject
{ 
 	public LangSheetData[] dataArray; 
	[HideInInspector, SerializeField]
	public string SheetName = string.Empty;
 	[HideInInspector, SerializeField]
 	public string WorksheetName = string.Empty;
 
 	void OnEnable() 
 	{ 
 		if (dataArray == null) 
 		dataArray = new LangSheetData[0]; 
 	} 
 
}
