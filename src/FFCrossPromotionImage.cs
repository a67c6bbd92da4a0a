/*
 * Shows one cross-promotion image in a RawImage. On Start it shows or hides a linked object by the
 * current IsEnable value and registers as an observer. SetImage runs once loading finishes while
 * enabled, showing the object and assigning the texture for Source.
 */
using UnityEngine;
using UnityEngine.UI;

public class FFCrossPromotionImage : MonoBehaviour, IFFCrossPromotionObserver
{
    public FFXPMSource Source;
    [Tooltip("크로스프로모션 활성화(IsEnable) 상태에 따라 켜고 꺼질 메인 게임 오브젝트")]
    public GameObject ActiveOrDeactiveGameObject;
    public RawImage TargetImage;

    void Start()
    {
        if (ActiveOrDeactiveGameObject)
            ActiveOrDeactiveGameObject.SetActive(FFCrossPromotion.Inst.IsEnable);
        FFCrossPromotion.Inst.AddObserver(this);
    }

    /// <summary>
    /// Opens the promotion link tagged with this component's Source.
    /// </summary>
    public void OnPressDownloadButton()
    {
        FFCrossPromotion.Inst.OnPressBanner(Source);
    }

    public void SetImage()
    {
        if (ActiveOrDeactiveGameObject)
            ActiveOrDeactiveGameObject.SetActive(true);
        TargetImage.texture = FFCrossPromotion.Inst.GetTexture(Source);
    }
}
