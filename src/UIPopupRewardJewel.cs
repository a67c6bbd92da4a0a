/*
 * Popup announcing gems received, with the count set by SetData and a source that changes the flow
 * afterwards. Closing the popup, or watching the offered ad, runs waitEffect. waitEffect plays a
 * gem effect, blocks input for 0.5 s and then closes the popup. After a daily bonus, the daily
 * bonus popup may open again.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupRewardJewel : Popup
{
    public enum ByWhere
    {
        DailyBonus,
        RewardDailyQuest,
        ETC,
    }

    public GameObject ObjMainPanel;
    public Text TextRecvedJewelCount;

    public GameObject ObjButton;
    public GameObject ObjButtonByAD;
    int recvJewelCount;

    // 보석을 보상으로 받았던 컨텐츠 실행 위치
    // 일단은 데일리 보너스에서 보석 보상을 받았으면 특별히 처리가 필요하기 때문에 파라미터를 둠.
    ByWhere byWhere = ByWhere.ETC;
    public void SetData(int recvJewelCount, ByWhere byWhere = ByWhere.ETC)
    {
        this.recvJewelCount = recvJewelCount;
        TextRecvedJewelCount.text = "+" + recvJewelCount;

        this.byWhere = byWhere;
        // The double-by-ad button appears only for daily quest rewards, which also send the ad
        // prompt event.
        ObjButtonByAD.SetActive(byWhere == ByWhere.RewardDailyQuest);

        //. appsflyer
        if (byWhere == ByWhere.RewardDailyQuest)
        {
            MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(AppEventManager.AdPlacement.Daily_Quest);
        }
    }

    void Start()
    {
        ObjMainPanel.transform.DOScale(0.2f, 0.5f).From().SetEase(Ease.InOutBack);

        SoundSFX.Play(SFXIndex.GetJewelInShop2);
    }

    /// <summary>
    /// The base close is deferred to waitEffect so the gem effect plays first.
    /// </summary>
    public override void OnEventClose()
    {
        SoundSFX.Play(SFXIndex.Click);
        StartCoroutine(waitEffect());
    }

    public void OnPressDoubleJewelByAD()
    {
        //. appsflyer
        MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd
        (
            AppEventManager.AdPlacement.Daily_Quest
            , () =>
            {
                // Adds another recvJewelCount gems, doubling the reward, then closes through the
                // same effect.
                MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(recvJewelCount, AppEventManager.EarnedBy.ETC);
                StartCoroutine(waitEffect());
            }
        );
    }

    IEnumerator waitEffect()
    {
        MonoSingleton<UIManager>.Inst.DisableEventSystem();
        MonoSingleton<UIManager>.Inst.ShowGetJewelEffect(ObjButton.transform, Vector3.zero);
        yield return new WaitForSeconds(0.5f);
        MonoSingleton<UIManager>.Inst.EnableEventSystem();

        base.OnEventClose();

        // After a daily bonus, the daily bonus popup reopens while claims remain; the next popup
        // check runs either way.
        if (ByWhere.DailyBonus == byWhere)
        {
            if (0 < MonoSingleton<PlayerDataManager>.Inst.GetDailyBonusRemainCount())
            {
                MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupDailyBonus);
            }
            MonoSingleton<PlayerDataManager>.Inst.CheckKorThanksGivingDayPopup();
        }
    }
}
