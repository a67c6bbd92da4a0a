/*
 * Sets the attached Text's font, and its text from the string looked up by StringKey, on Start and
 * whenever Refresh is called.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizingText : MonoBehaviour
{
    [SerializeField]
    public string StringKey = string.Empty;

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
            var outString = LocalizingStringManager.Inst.GetLangValue(StringKey);
            // An empty or missing lookup keeps the text already in the component.
            if (!string.IsNullOrEmpty(outString))
            {
                targetText.text = outString;
            }
        }
    }
}
