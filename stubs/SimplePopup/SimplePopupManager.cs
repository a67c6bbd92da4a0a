// Stand-in for the SimplePopup plug-in: builds a native-style popup as a GameObject "SimplePopup" with a "Message"
// Text and one Button per AddButton (its Text child holds the label); pressing a button closes the popup, then runs its action.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SimplePopup
{
    public class SimplePopupManager
    {
        private static SimplePopupManager instance;
        private GameObject popup;

        static SimplePopupManager()
        {
            EngineHost.ResetHooks += () => instance = null;
        }

        public static SimplePopupManager Instance
        {
            get { return instance ?? (instance = new SimplePopupManager()); }
        }

        public void CreatePopup(string message)
        {
            popup = new GameObject("SimplePopup");
            popup.SetActive(false);
            AddText(popup.transform, "Message", message);
        }

        public void AddButton(string label, Action action)
        {
            GameObject button = new GameObject("Button " + label);
            button.transform.SetParent(popup.transform, false);
            AddText(button.transform, "Label", label);
            GameObject target = popup;
            button.AddComponent<Button>().onClick.AddListener(() =>
            {
                UnityEngine.Object.Destroy(target);
                action();
            });
        }

        public void ShowPopup()
        {
            popup.SetActive(true);
            Debug.Log("SimplePopup: " + popup.GetComponentInChildren<Text>().text);
        }

        // Presses the shown popup's button with that label (for the host's "call SimplePopupManager PressButton LABEL").
        public void PressButton(string label)
        {
            foreach (Button button in popup.GetComponentsInChildren<Button>())
                if (button.GetComponentInChildren<Text>().text == label)
                {
                    button.onClick.Invoke();
                    return;
                }
        }

        private static void AddText(Transform parent, string name, string text)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.AddComponent<Text>().text = text;
        }
    }
}
