/*
 * Fills a quest banner's title, description and progress labels using localized text chosen by the
 * quest's clear type.
 */
using UnityEngine;
using UnityEngine.UI;

public class BannerQuestProgress : Banner
{
	public Text TextTitle;
	public Text TextDesc;
	public Text TextProgress;

	public void SetQuestIndex(QuestSheetCustomData questData, int progress)
	{
		MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextTitle);
		MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextDesc);

		TextTitle.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("QUEST_TITLE_" + questData.Cleartype);
		TextDesc.text = string.Format(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("QUEST_DESC_" + questData.Cleartype), questData.Param1);
		// Param1 serves as the target count, e.g. progress 3 with Param1 10 shows "3 / 10".
		TextProgress.text = string.Format("{0} / {1}" , progress, questData.Param1);
	}
}
