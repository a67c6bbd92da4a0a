/*
 * Offers a jewel bonus for watching a reward video, on a five-minute cooldown. Start loads the
 * last claim time from obscured prefs, and Update recomputes the time left every frame to switch
 * between the free button and a countdown. OnPressViewAD shows the ad, and its completion callback
 * stamps and saves the new claim time, grants the jewels and opens the reward popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;

public class UIFreeJewelByTime : MonoBehaviour {

	public Text TextRewardJewelCount;
	public GameObject ObjButtonFree;
	public GameObject ObjButtonRemainTime;
	public Text TextRemainTime;

	private TimeSpan remainTime;
	private readonly int REWARD_JEWEL_COUNT = 5;
	private DateTime lastRecvDateTime = DateTime.Now;
	private readonly TimeSpan baseTime = new TimeSpan(0, 5, 0);

	void Start ()
	{
		// The fallback is one day ago, so a first run shows the free button at once. The stored
		// string is written and read in the invariant culture's text format.
		lastRecvDateTime = Convert.ToDateTime(ObscuredPrefs.GetString("LastRecvFreeJewel", DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);

		TextRewardJewelCount.text = "+" + REWARD_JEWEL_COUNT.ToString();
	}

	void Update ()
	{
		// If the last claim was 3 minutes ago, this gives 5:00 - 3:00 = 2:00 left. Any elapsed
		// time of five minutes or more gives zero or a negative value.
		remainTime = baseTime - (DateTime.Now - lastRecvDateTime);

		if (remainTime.TotalSeconds <= 0) {
			// The activeSelf checks make the ad-prompt event fire once per switch to the free
			// state, not on every frame.
			if (ObjButtonFree.activeSelf == false) {
				ObjButtonFree.SetActive (true);

				MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(AppEventManager.AdPlacement.Free_Jewel_Lobby);
			}
			if (ObjButtonRemainTime.activeSelf == true) {
				ObjButtonRemainTime.SetActive (false);
			}
		} else {
			if (ObjButtonFree.activeSelf == true) {
				ObjButtonFree.SetActive (false);
			}
			if (ObjButtonRemainTime.activeSelf == false) {
				ObjButtonRemainTime.SetActive (true);
			}
			// Formatted as mm:ss, so 2 minutes 7 seconds left shows 02:07.
			TextRemainTime.text = string.Format ("{0:00}:{1:00}", remainTime.Minutes, remainTime.Seconds);
		}
	}

	public void OnPressViewAD ()
	{
		// Every reward step runs inside the completion callback, so the cooldown restarts only
		// when that callback fires. The time is saved in the same invariant format that Start
		// reads.
		MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd (AppEventManager.AdPlacement.Free_Jewel_Lobby, delegate() {
			lastRecvDateTime = DateTime.Now;
			ObscuredPrefs.SetString ("LastRecvFreeJewel", lastRecvDateTime.ToString (CultureInfo.InvariantCulture));

			MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel (REWARD_JEWEL_COUNT, AppEventManager.EarnedBy.Reward_AD);

			UIPopupRewardJewel instanceUIPopupRewardJewel = MonoSingleton<PopupManager>.Inst.Open (PopupType.PopupRewardJewel) as UIPopupRewardJewel;
			if (instanceUIPopupRewardJewel) {
				instanceUIPopupRewardJewel.SetData (REWARD_JEWEL_COUNT, UIPopupRewardJewel.ByWhere.ETC);
			}

            MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventRewardJewelByWatchAD();
        }, null);
	}
}
