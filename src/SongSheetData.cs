/*
 * One song row of five int columns, Index, Price, Locked, Tag and Stepopen, each a private
 * serialized field behind a property with no checks. A new row starts with every column at 0.
 */
using UnityEngine;
using System;

[Serializable]
public class SongSheetData
{ 	
	[SerializeField] 	private int index; 	
	public int Index { 		
		get { 
			return this.index;
		}
		set {
			index = value;
		}
	} 	
	
	[SerializeField] 	private int price; 	
	public int Price { 		
		get { 
			return this.price;
		}
		set {
			price = value;
		}
	} 	
	
	[SerializeField] 	private int locked; 	
	public int Locked { 		
		get { 
			return this.locked;
		}
		set {
			locked = value;
		}
	} 	
	
	[SerializeField] 	private int tag; 	
	public int Tag { 		
		get { 
			return this.tag;
		}
		set {
			tag = value;
		}
	} 	
	
	[SerializeField] 	private int stepopen; 	
	public int Stepopen { 		
		get { 
			return this.stepopen;
		}
		set {
			stepopen = value;
		}
	} 

}
