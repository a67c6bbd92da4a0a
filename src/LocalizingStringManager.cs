/*
 * Loads the LangSheet resource in Awake and keeps, for each key, the text in the device's system
 * language, with the English column used for any language not listed. GetLangValue looks keys up
 * and returns an empty string for an unknown key. SetLangValue also sets the Text's font, using
 * FontJapanese for Japanese and every Chinese setting. Callers must run after this Awake, because
 * the dictionary is empty before it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocalizingStringManager : MonoSingleton<LocalizingStringManager>
{
	/// <summary>
	/// Maps each key to its text in the single language chosen at Awake. A key repeated in the
	/// sheet keeps the text from its last row.
	/// </summary>
	private Dictionary<string, string> dicStringByKey = new Dictionary<string, string>();

	public Font FontDefault;

	public Font FontJapanese;

	public override void Awake()
	{
		base.Awake();
		LangSheet langSheet = Resources.Load<LangSheet>("LangSheet");
		for (int i = 0; i < langSheet.dataArray.Length; i++)
		{
			// The system language is read again for every row but has the same value throughout,
			// so all entries come from one column.
			switch (Application.systemLanguage)
			{
			default:
				dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].En;
				break;
			case SystemLanguage.Korean:
				dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Kr;
				break;
			case SystemLanguage.Vietnamese:
				dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Vn;
				break;
			case SystemLanguage.Indonesian:
				dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Id;
				break;
			case SystemLanguage.Portuguese:
				dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Pt;
				break;
			case SystemLanguage.Spanish:
				dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Es;
				break;
			case SystemLanguage.Japanese:
				dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Jp;
				break;
			case SystemLanguage.Thai:
				dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Th;
				break;
			case SystemLanguage.Turkish:
				dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Tr;
				break;
			case SystemLanguage.ChineseTraditional:
				dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Zhtw;
				break;
			case SystemLanguage.ChineseSimplified:
				dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Zhcn;
				break;
			// Plain Chinese takes the traditional column, the same one as ChineseTraditional.
			case SystemLanguage.Chinese:
				dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Zhtw;
				break;
			case SystemLanguage.Russian:
				dicStringByKey[langSheet.dataArray[i].Key] = langSheet.dataArray[i].Ru;
				break;
			}
		}
	}

	private void Start()
	{
	}

	public string GetLangValue(string key)
	{
		if (dicStringByKey.ContainsKey(key))
		{
			return dicStringByKey[key];
		}
		Debug.Log("key is null : " + key);
		// A missing key is logged and gives an empty string rather than throwing, so the Text
		// shows blank.
		return string.Empty;
	}

	public void SetLangValue(Text text, string key)
	{
		SetFont(text);
		text.text = GetLangValue(key);
	}

	public void SetFont(Text text)
	{
		// Any other language leaves the Text's current font as it is.
		switch (Application.systemLanguage)
		{
		case SystemLanguage.Japanese:
		case SystemLanguage.Chinese:
		case SystemLanguage.ChineseSimplified:
		case SystemLanguage.ChineseTraditional:
			text.font = FontJapanese;
			break;
		}
	}
}
