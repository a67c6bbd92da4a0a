using UnityEngine;
using UnityEngine.UI;

public class UIPopupCommonMessage : Popup
{
    public Text TextMessage;

    public void SetMessage(string msg)
    {
        // Overwrites whatever text TextMessage already holds.
        TextMessage.text = msg;
    }


    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
