/*
 * One serializable sheet row of two strings, Key and Variable, each a private serialized field
 * behind a plain property.
 */
using UnityEngine;
using System;

[Serializable]
public class DataSheetData
{ 	
	[SerializeField] 	private string key; 	
	public string Key { 		
		get { 
			return this.key;
		}
		set {
			key = value;
		}
	} 	
	
	[SerializeField] 	private string variable; 	
	public string Variable { 		
		get { 
			return this.variable;
		}
		set {
			variable = value;
		}
	} 

}
