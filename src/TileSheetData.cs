/*
 * One tile row with int Index, Price, Voice, Tag and Count and a string Locktype, each a private
 * serialized field read and written through a property with no checks.
 */
using UnityEngine;
using System;

[Serializable]
public class TileSheetData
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
	
	/// <summary>
	/// This is the only string column, so on a new row it is null rather than 0.
	/// </summary>
	[SerializeField] 	private string locktype; 	
	public string Locktype { 		
		get { 
			return this.locktype;
		}
		set {
			locktype = value;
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
	
	[SerializeField] 	private int voice; 	
	public int Voice { 		
		get { 
			return this.voice;
		}
		set {
			voice = value;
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
	
	[SerializeField] 	private int count; 	
	public int Count { 		
		get { 
			return this.count;
		}
		set {
			count = value;
		}
	} 

}
