/*
 * One serializable row with int Index, Discount and Jewel, a string Category and an int array
 * Rewardlist, each kept in a private serialized field and read or written through a property with
 * no checks.
 */
using UnityEngine;
using System;

[Serializable]
public class InAppPackageSheetData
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
	
	[SerializeField] 	private string category; 	
	public string Category { 		
		get { 
			return this.category;
		}
		set {
			category = value;
		}
	} 	
	
	[SerializeField] 	private int discount; 	
	public int Discount { 		
		get { 
			return this.discount;
		}
		set {
			discount = value;
		}
	} 	
	
	/// <summary>
	/// Starts as an empty array, so a new row never holds null here, though the setter still
	/// accepts null.
	/// </summary>
	[SerializeField] 	private int[] rewardlist = new int[]{}; 	
	public int[] Rewardlist { 		
		get { 
			return this.rewardlist;
		}
		set {
			rewardlist = value;
		}
	} 	
	
	[SerializeField] 	private int jewel; 	
	public int Jewel { 		
		get { 
			return this.jewel;
		}
		set {
			jewel = value;
		}
	} 

}
