/*
 * Exposes one shared set of debug actions, grouped by Category attributes. They show ads, grant
 * jewels, reset or clear quests, open the daily bonus and special pack popups, and run tile and
 * mail tests. It also offers a property-changed event and attribute classes that tag members with
 * a number range, increment, sort priority or display name. None of these attribute classes act on
 * their values themselves; they only store what they are given.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class SROptions
{
    /// <summary>
    /// The single instance returned by Current, created when the class is first used.
    /// </summary>
    private static readonly SROptions _current = new SROptions();
    public static SROptions Current
    {
        get { return _current; }
    }

    /// <summary>
    /// Raised by OnPropertyChanged with the property name; null until something subscribes.
    /// </summary>
    public event SROptionsPropertyChanged PropertyChanged;

    public void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, propertyName);
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        /// <summary>
        /// Holds the allowed range for a tagged property; nothing here enforces it.
        /// </summary>
        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public readonly double Min;
        public readonly double Max;
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }

        public readonly double Increment;
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class SortAttribute : Attribute
    {
        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }

        public readonly int SortPriority;
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(string name)
        {
            Name = name;
        }

        public readonly string Name;
    }

    [Category("AD")]
    public void ShowRewardedVide()
    {
        // The completion callback only logs, so this shows an ad without granting any reward.
        AdNetworkManager.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.ETC, () => { Debug.Log("onCompleteReward"); });
    }

    [Category("AD")]
    public void ShowInterstitial()
    {
        AdNetworkManager.Inst.ShowInterstitial();
    }

    [Category("Cheat")]
    public void IncreaseJewel100()
    {
        // Grants 100 jewels, attributed to the ETC source.
        PlayerDataManager.Inst.IncreaseJewel(100, AppEventManager.EarnedBy.ETC);
    }

    [Category("Quest")]
    public void ResetDailyQuest()
    {
        // Backdates the stored date by one day, in the invariant culture's format that
        // QuestManager reads.
        ObscuredPrefs.SetString("LastDailyQuestDate", DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
    }

    [Category("Quest")]
    public void ClearQuest()
    {
        // Clears five quest types through QuestManager, passing 3 for each.
        QuestManager.Inst.ClearQuest(QuestClearType.PLAY_SONG, 3);
        QuestManager.Inst.ClearQuest(QuestClearType.PLAY_SONG_NORMAL, 3);
        QuestManager.Inst.ClearQuest(QuestClearType.PLAY_SONG_HARD, 3);
        QuestManager.Inst.ClearQuest(QuestClearType.GET_SONG_STAR_COUNT, 3);
        QuestManager.Inst.ClearQuest(QuestClearType.GET_SONG_CROWN_COUNT, 3);
    }

    [Category("Popup")]
    public void OpenDailyBonusAndReset()
    {
        // Backdates the stored bonus date by one day, in the same invariant format as
        // ResetDailyQuest, before opening the popup.
        ObscuredPrefs.SetString("LastDailyBonus", DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
        PopupManager.Inst.Open(PopupType.PopupDailyBonus);
    }
    
    [Category("InAppTest")]
    public void PopupPackage_1()
    {
        PopupManager.Inst.Open(PopupType.PopupSpecialPack_1);
    }

    [Category("InAppTest")]
    public void PopupPackage_2()
    {
        PopupManager.Inst.Open(PopupType.PopupSpecialPack_2);
    }

    [Category("InAppTest")]
    public void PopupPackage_3()
    {
        PopupManager.Inst.Open(PopupType.PopupSpecialPack_3);
    }

    [Category("InAppTest")]
    public void PopupPackage_4()
    {
        PopupManager.Inst.Open(PopupType.PopupSpecialPack_4);
    }

    [Category("InAppTest")]
    public void PopupPackage_5()
    {
        PopupManager.Inst.Open(PopupType.PopupSpecialPack_5);
    }

    [Category("InAppTest")]
    public void PopupPackage_6()
    {
        PopupManager.Inst.Open(PopupType.PopupSpecialPack_6);
    }

    [Category("InAppTest")]
    public void PopupPackage_7()
    {
        PopupManager.Inst.Open(PopupType.PopupSpecialPack_7);
    }

    [Category("Test")]
    public void TestUnlockTileIndex5()
    {
        // Unlocks tile index 5 through TileData.
        TileData.Inst.SetUnlock(5);
    }

    [Category("Test")]
    public void TestVIPMail()
    {
        UITopMenu.Inst.OnPressVIPMail();
    }
}
