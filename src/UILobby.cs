/*
 * Controls the lobby screen. At start it hides the cross-promotion icon on iPhone. It shows the
 * ad-free, VIP and Christmas-pack buttons only for offers the player lacks, and the Christmas
 * button only during that event. Tab toggles choose which list panel is active, and the other
 * buttons open purchase popups.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILobby : MonoBehaviour
{
	public enum TabMenu
	{
		Music,
		Like,

		Max
	}

	public Toggle[] ToggleTabMenu;
	public GameObject[] ObjListMenus;
	public GameObject ObjCrossPromotionIcon;
    public GameObject objBuyVIPPackageButton;
	public GameObject objBuyAdFreeButton;
	public GameObject objBuyPeriodEventPackChristmas;

	void Start ()
	{
        if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
            ObjCrossPromotionIcon.SetActive(false);
        }

        objBuyAdFreeButton.SetActive (false);
        objBuyVIPPackageButton.SetActive (false);

        // Each button is shown only when the player does not yet own the matching item.
        objBuyAdFreeButton.SetActive (!MonoSingleton<AdNetworkManager>.Inst.AdFree);
        objBuyVIPPackageButton.SetActive (!MonoSingleton<PlayerDataManager>.Inst.VIP);

        objBuyPeriodEventPackChristmas.SetActive(UIManager.GetCurrentPeriodEvent () == PeriodEvent.Christmas
			&& !PlayerDataManager.AlreadyBuyPeriodEventPack (PeriodEvent.Christmas));
	}

	void Update ()
	{
		if (Input.touchCount > 0) {
			if (Input.GetTouch (0).phase == TouchPhase.Began) {
				// Sends funnel step 2 whenever the first finger's touch begins, so it fires on
				// every new touch and not just once.
				MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel (2);
			}
		}
	}

	void QuitGame ()
	{
		Application.Quit ();
	}

	public void OnPressToggleTabMenu (bool enabled)
	{
		if (enabled == true) {
			// Toggles and panels are paired by position, so ObjListMenus needs at least as many
			// entries as ToggleTabMenu. The panels are synced and the click is played only when
			// enabled is true.
			for (int i = 0; i < ToggleTabMenu.Length; i++) {
				ObjListMenus [i].SetActive (ToggleTabMenu [i].isOn);
			}

			SoundSFX.Play (SFXIndex.Click);
		}
	}

	public void OnPressCrossPromotionIcon ()
	{
		MonoSingleton<PopupManager> .Inst.Open (PopupType.PopupCrossPromotion2);
	}

    public void OnPressButtonBuyVIPPackage()
    {
        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupBuyVIPPackage);
    }

	public void OnPressButtonBuyAdFree ()
	{
		MonoSingleton<PopupManager>.Inst.Open (PopupType.PopupBuyAdFree);
	}

	public void OnPressButtonPeriodEventChristmas ()
	{
		MonoSingleton<PopupManager>.Inst.Open (PopupType.PopupBuyPeriodEventPackChristmas);
	}
}
