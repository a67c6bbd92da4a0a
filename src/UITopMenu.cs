/*
 * A singleton top menu bar. Each time it is enabled, it syncs the sound toggle with player data
 * and hides the jewel-decrease effect. It also hides the rank button off Android and shows the VIP
 * mail button only to paying players or those with at least 30 reward ads. The button handlers
 * play a click and open popups, the leaderboard or a mail draft. ShowDecreaseJewelEffect flashes
 * the effect for one second.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class UITopMenu : MonoSingleton<UITopMenu>
{
    public Toggle toggleSound;
    public GameObject effDecreaseJewel;
    public GameObject objGoogleRank;
    public GameObject objJewelTimeBonus;
    public JewelUpdate jewelUpdate;
    public UITileSelector uiTileSelector;
    public GameObject objVIPMail;

    public Image ImageJewelPlusForShop;

    void Start()
    {
    }

    /// <summary>
    /// This runs on every enable, not just once, so changes made elsewhere show when the menu
    /// reappears.
    /// </summary>
    void OnEnable()
    {
        toggleSound.isOn = MonoSingleton<PlayerDataManager>.Inst.IsOnSoundEffect;
        effDecreaseJewel.SetActive(false);

        if (Application.platform != RuntimePlatform.Android)
        {
            objGoogleRank.SetActive(false);
        }
		// The button is hidden first and shown again only if either condition holds.
		objVIPMail.SetActive(false);
		if (PlayerPrefsX.GetBool (MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY, false)
			|| AppEventManager.m_TempBox.RewardAdCount >= 30) {
			objVIPMail.SetActive (true);
		}
    }

	public void OnPressVIPMail ()
	{
		string toEmail = "support@mail.example";
		string subject = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue ("CS_TITLE");
		// %0D%0A is a percent-encoded CR LF, so the mail body gets a blank line after the
		// description and one device field per line.
		string desc = string.Format ("{0}%0D%0A%0D%0ADevice Model : {1}%0D%0ADevice OS : {2}%0D%0AGame Version : {3}%0D%0A"
			, MonoSingleton<LocalizingStringManager>.Inst.GetLangValue ("CS_DESCRIPTION")
			, SystemInfo.deviceModel, SystemInfo.operatingSystem, GlobalSetting.ConfigData.AppVersion);

		Application.OpenURL ("mailto:" + toEmail + "?subject=" + Utils.EscapeURLFunction (subject) + "&body=" + desc);
	}

	public void OnPressButtonJewelShop()
    {
		SoundSFX.Play(SFXIndex.Click);

		// When offline, a notice is shown instead of the shop. Otherwise the jewel category is
		// reset to NULL before the shop opens.
		if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == IRVManager.NetworkStatus.Offline) {
			MonoSingleton<PopupManager> .Inst.Open (PopupType.PopupNetworkOffline);
		} else {
			AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.NULL;

			MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup ();
		}
    }

    public void OnPressButtonSoundOnOff(bool changed)
    {
        SoundSFX.Play(SFXIndex.Click);

        // The stored preference is set first, then SoundManager's flag, which is inverted so the
        // sound effects are off when changed is false, and then the option is persisted.
        MonoSingleton<PlayerDataManager>.Inst.IsOnSoundEffect = changed;
		SoundManager.Instance.offTheSFX = !changed;
		MonoSingleton<PlayerDataManager>.Inst.SetOptionSoundOnOff ();
    }

    public void OnPressButtonCredits()
    {
        SoundSFX.Play(SFXIndex.Click);
        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupCredit);
    }

    public void OnPressButtonRank()
    {
        SoundSFX.Play(SFXIndex.Click);
        MonoSingleton<GPGSManager>.Inst.ShowLeaderBoard();
    }

    public void OnPressButtonDailyQuest()
    {
        SoundSFX.Play(SFXIndex.Click);
        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupDailyQuest);
    }

    public void OnPressButtonShareWithFriends()
    {
        SoundSFX.Play(SFXIndex.Click);

        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupShareWithFriends, MonoSingleton<UIManager>.Inst.OnShareWithFriends);
    }

    public void ShowDecreaseJewelEffect()
    {
        StartCoroutine(PlayDecreaseJewelEffect());
    }

    /// <summary>
    /// Calls made within one second share one effect object, so an earlier coroutine can hide it
    /// before a later one's second is up.
    /// </summary>
    IEnumerator PlayDecreaseJewelEffect()
    {
        effDecreaseJewel.SetActive(true);

        yield return new WaitForSeconds(1);

        effDecreaseJewel.SetActive(false);
    }
}
