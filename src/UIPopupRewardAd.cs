/*
 * Popup that hides its close button until a countdown of forceQuitTime seconds ends, showing the
 * time left as a gauge and in whole seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupRewardAd : Popup
{
    public Image imgGaugeTime;
    public Text textRemainTime;
    public GameObject btnClose;

    float forceQuitTime = 3f;

    void Start()
    {
        btnClose.SetActive(false);
        StartCoroutine(processDecreaseTime());
    }

    /// <summary>
    /// Changes the countdown only if called before Start, where the remaining time is copied; a
    /// later call only changes the gauge ratio.
    /// </summary>
    public void SetQuitTime(float time)
    {
        forceQuitTime = time;
    }

    IEnumerator processDecreaseTime()
    {
        float t = forceQuitTime;

        while(t > 0)
        {
            t -= Time.deltaTime;
            imgGaugeTime.fillAmount = (t / forceQuitTime);
            // Seconds are rounded up, so 2.3 s left shows "3".
            textRemainTime.text = ((int)t + 1).ToString();
            yield return null;
        }

        btnClose.SetActive(true);
    }
}
