/*
 * Fills one jewel shop entry's labels once, in Awake, from its inspector-set count, price and
 * bonus percent.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemJewelShop : MonoBehaviour
{
  public Text textJewelCount;
  public Text textJewelPrice;
  public Text textJewelMore;
  public int jewelCount;
  public float jewelPrice;
  public int morePercent;
  public Text textPrevDiscountPrice;

  void Awake()
  {
    textJewelCount.text = "+" + jewelCount;
    // A price of 0 shows "Free". Otherwise the float's invariant text is used, so 4.99 shows "US$
    // 4.99" and 5 shows "US$ 5".
    textJewelPrice.text = (jewelPrice == 0) ? "Free" : "US$ " + jewelPrice.ToString(System.Globalization.CultureInfo.InvariantCulture);

    if (textPrevDiscountPrice != null)
    {
      // The optional pre-discount label copies the same formatted price text.
      textPrevDiscountPrice.text = textJewelPrice.text;
    }

    if (textJewelMore != null)
    {
      // No bonus hides the label. Otherwise the percent fills {0} of the localized format string.
      if (morePercent == 0)
      {
        textJewelMore.gameObject.SetActive(false);
      }
      else
      {
        textJewelMore.text = string.Format(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("POPUP_JEWEL_SHOP_MORE_JEWEL"), morePercent);
      }
    }
  }
}
