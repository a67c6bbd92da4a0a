/*
 * Applies the localized font to the attached Text on Start; Refresh reapplies it on demand.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizingFont : MonoBehaviour
{
    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        Text targetText = gameObject.GetComponent<Text>();
        if (targetText)
        {
            LocalizingStringManager.Inst.SetFont(targetText);
        }
    }
}
