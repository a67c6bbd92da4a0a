/*
 * One serializable text row: a Key string followed by twelve string columns, En through Ru. Each
 * column is a private field marked SerializeField so Unity stores it, and its property reads or
 * writes that field with no checks.
 */
using UnityEngine;
using System;

[Serializable]
public class LangSheetData
{ 	
	/// <summary>
	/// A new row leaves every one of these strings null, since none has an initializer, unlike the
	/// array field in InAppPackageSheetData.
	/// </summary>
	[SerializeField] 	private string key; 	
	public string Key { 		
		get { 
			return this.key;
		}
		set {
			key = value;
		}
	} 	
	
	[SerializeField] 	private string en; 	
	public string En { 		
		get { 
			return this.en;
		}
		set {
			en = value;
		}
	} 	
	
	[SerializeField] 	private string kr; 	
	public string Kr { 		
		get { 
			return this.kr;
		}
		set {
			kr = value;
		}
	} 	
	
	[SerializeField] 	private string jp; 	
	public string Jp { 		
		get { 
			return this.jp;
		}
		set {
			jp = value;
		}
	} 	
	
	[SerializeField] 	private string vn; 	
	public string Vn { 		
		get { 
			return this.vn;
		}
		set {
			vn = value;
		}
	} 	
	
	/// <summary>
	/// Id is a text column like its neighbours, not an int like the Index fields of the other row
	/// types.
	/// </summary>
	[SerializeField] 	private string id; 	
	public string Id { 		
		get { 
			return this.id;
		}
		set {
			id = value;
		}
	} 	
	
	[SerializeField] 	private string pt; 	
	public string Pt { 		
		get { 
			return this.pt;
		}
		set {
			pt = value;
		}
	} 	
	
	[SerializeField] 	private string es; 	
	public string Es { 		
		get { 
			return this.es;
		}
		set {
			es = value;
		}
	} 	
	
	[SerializeField] 	private string th; 	
	public string Th { 		
		get { 
			return this.th;
		}
		set {
			th = value;
		}
	} 	
	
	[SerializeField] 	private string tr; 	
	public string Tr { 		
		get { 
			return this.tr;
		}
		set {
			tr = value;
		}
	} 	
	
	[SerializeField] 	private string zhcn; 	
	public string Zhcn { 		
		get { 
			return this.zhcn;
		}
		set {
			zhcn = value;
		}
	} 	
	
	[SerializeField] 	private string zhtw; 	
	public string Zhtw { 		
		get { 
			return this.zhtw;
		}
		set {
			zhtw = value;
		}
	} 	
	
	[SerializeField] 	private string ru; 	
	public string Ru { 		
		get { 
			return this.ru;
		}
		set {
			ru = value;
		}
	} 

}
