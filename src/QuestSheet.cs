/*
 * Asset that QuestManager loads from Resources by the name QuestSheet; OnEnable turns a null row
 * array into an empty one.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestSheet : ScriptableObject
{ 
 	public QuestSheetData[] dataArray; 
	[HideInInspector, SerializeField]
	public string SheetName = string.Empty;
 	[HideInInspector, SerializeField]
 	public string WorksheetName = string.Empty;
 
 	void OnEnable() 
 	{ 
 		if (dataArray == null) 
 		dataArray = new QuestSheetData[0]; 
 	} 
 
}
