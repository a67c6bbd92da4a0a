/*
 * Package popup variant for song packs that lists the pack's song titles and can run a callback on
 * close.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupSpecialPackSong : UIPopupSpecialPack
{
    public Text[] TextSongLists;
    public System.Action actionCloseEvent = null;

    public override void Start()
    {
        base.Start();

        // Each text takes the matching reward ID, so Rewardlist needs at least
        // TextSongLists.Length entries.
        for (int i = 0; i < TextSongLists.Length; ++i)
        {
            MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextSongLists[i]);
            TextSongLists[i].text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("SONG_TITLE_" + MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Rewardlist[i]);
        }
    }

    public override void OnEventClose()
    {
        base.OnEventClose();

        // actionCloseEvent runs only for packages in the "music" category, and only when it is
        // set. It also runs after a purchase, because waitBuyEffect calls this override.
        if("music" == MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Category)
        {
            if(null != actionCloseEvent)
            {
                actionCloseEvent();
            }
        }
    }
}
