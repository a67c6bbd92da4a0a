/*
 * One quest row with int Index, Type, Jewel and Param1 and a string Cleartype. QuestManager wraps
 * each row in QuestSheetCustomData, keys the wrapper by Index and deals one quest for each Type
 * value from 1 to 3.
 */
using UnityEngine;
using System;

[Serializable]
public class QuestSheetData
{ 	
	[SerializeField] 	private int index; 	
	public int Index {
		get {
			return this.index;
		}
		set {
			this.index = value;
		}
	} 	
	
	[SerializeField] 	private int type; 	
	public int Type {
		get {
			return this.type;
		}
		set {
			this.type = value;
		}
	} 	
	
	[SerializeField] 	private string cleartype; 	
	public string Cleartype {
		get {
			return this.cleartype;
		}
		set {
			this.cleartype = value;
		}
	} 	
	
	[SerializeField] 	private int jewel; 	
	public int Jewel {
		get {
			return this.jewel;
		}
		set {
			this.jewel = value;
		}
	} 	
	
	[SerializeField] 	private int param1; 	
	public int Param1 {
		get {
			return this.param1;
		}
		set {
			this.param1 = value;
		}
	} 	
}
