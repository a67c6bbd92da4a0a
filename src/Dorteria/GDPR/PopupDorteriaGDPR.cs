/*
 * Decides whether to show a privacy-policy consent popup and saves the user's acceptance.
 * CheckGDPR reads a saved flag, and if it is unset it starts a coroutine that looks up the
 * device's country over HTTP. When the country is in the listed codes, or the lookup fails, the
 * coroutine posts the device ID to a server, and the JSON status it returns decides whether the
 * view appears. Outside the listed countries the flag is saved at once. In the popup, the accept
 * toggle gates the OK button, and OK saves the flag and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Dorteria.GDPR
{
    /// <summary>
    /// Target for JsonUtility when parsing the location response; only countryCode is read from it.
    /// </summary>
    public class LocationData
    {
        public string countryCode;
    }

    /// <summary>
    /// Shape of the server reply: status 2 shows the popup to everyone, status 1 shows it only to
    /// first users, and any other value shows nothing; text_1 and text_2 replace the popup texts
    /// when non-empty.
    /// </summary>
    [Serializable]
    public class GDPRStatus
    {
        public int id;
        public int status;
        public string text_1;
        public string text_2;
    }

    public class PopupDorteriaGDPR : MonoBehaviour
    {

        private static PopupDorteriaGDPR _instance;

        [Tooltip("게임에서 쓰이는 폰트가 있다면 넣어도 되고 안넣어도 됩니다.")]
        public Font CustomFont;

        [Space(10)]
        [Header("Object link")]
        public GameObject ObjView;

        public Text TextDesc1;
        public Text TextDesc2;
        public Text TextOutLinkPP;
        public Toggle ToggleAccept;

        public GameObject ObjButtonOKEnabled;
        public GameObject ObjButtonOKDisabled;



        [Header("Input your game info")]
        [Tooltip("Input your game id (게임이름을 특정하는 것을 약어로 직접 정하시면 됩니다. 예)스윗로드=SR")]
        public string ProjectID = "None";
        [Tooltip("Input your game Privacy Policy link URL")]
        public string URLOutLinkForPP = "http://policy.example/pp.html";


        /// <summary>
        /// Country codes that send the check on to the server; List.Contains matches exactly, so
        /// the response's code must have the same case.
        /// </summary>
        private readonly List<string> listEUCountryCode = new List<string>()
		{
            "BE", /* Belgium */
            "BG", /* Bulgaria */
            "CZ", /* Czech Republic */
            "DK", /* Denmark */
            "DE", /* Germany */
            "EE", /* Estonia */
            "IE", /* Ireland */
            "GR", /* Greece */
            "ES", /* Spain */
            "FR", /* France */
            "HR", /* Croatia */
            "IT", /* Italy */
            "CY", /* Cyprus */
            "LV", /* Latvia */
            "LT", /* Lithuania */
            "LU", /* Luxembourg */
            "HU", /* Hungary */
            "MT", /* Malta */
            "NL", /* Netherlands */
            "AT", /* Austria */
            "PL", /* Poland */
            "PT", /* Portugal */
            "RO", /* Rumania */
            "SI", /* Slovenia */
            "SK", /* Slovakia */
            "FI", /* Finland */
            "SE", /* Sweden */
            "GB", /* United Kingdom */
            "IS", /* Iceland */
            "LI", /* Liechtenstein */
            "NO", /* Norway */
            "CH", /* Switzerland */
            "EL",
            "UK",
        };

        /// <summary>
        /// PlayerPrefsX key whose value 1 means the check is finished; the default 0 means it runs
        /// again on the next CheckGDPR call.
        /// </summary>
        private readonly string SavePPKey = "PPAgree";

        public static PopupDorteriaGDPR Instance
        {
            get
            {
                // An instance already in the scene is preferred; otherwise a hidden GameObject
                // that is not saved with the scene gets a new component whose inspector fields
                // stay at their defaults.
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(PopupDorteriaGDPR)) as PopupDorteriaGDPR;
                    if (_instance == null)
                    {
                        GameObject go = new GameObject();
                        go.hideFlags = HideFlags.HideAndDontSave;
                        _instance = go.AddComponent<PopupDorteriaGDPR>();
                    }
                }

                return _instance;
            }
        }

        void Awake()
        {
            // Keeps the object, and so the running coroutine, alive across scene loads.
            DontDestroyOnLoad(this.gameObject);
        }

        /// <summary>
        /// firstUser only matters when the server returns status 1; once the flag is 1, the whole
        /// object is destroyed and nothing is shown.
        /// </summary>
        public void CheckGDPR(bool firstUser, string storeMarket = null, string appVersion = null)
        {
            var PPSave = PlayerPrefsX.GetInt(SavePPKey, 0);
            if (PPSave == 0)
            {
                StartCoroutine(waitGetLocation(firstUser, storeMarket, appVersion));
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        void Start()
        {
            // The view stays hidden until the server reply decides otherwise.
            this.ObjView.SetActive(false);
        }

        IEnumerator waitGetLocation(bool firstUser, string storeMarket, string appVersion)
        {
            bool countyEU = false;

            WWW www = new WWW("https://pro.ip-api.com/json/?fields=49155&key=YOUR_IP_API_KEY");
            yield return www;


            // A failed lookup counts as a listed country, so consent is still asked rather than
            // skipped.
            if (!www.isDone || !string.IsNullOrEmpty(www.error))
            {
                countyEU = true;
                Debug.Log(www.error);
            }
            else
            {
                LocationData mLocationData = JsonUtility.FromJson<LocationData>(www.text);

                // If the country code is missing or not listed, countyEU stays false and the flag
                // is saved below.
                if(mLocationData != null)
                {
                    Debug.Log("CountryCode = " + mLocationData.countryCode);
                    if (listEUCountryCode.Contains(mLocationData.countryCode))
                    {
                        countyEU = true;
                    }
                }
            }

            www.Dispose();


            if (countyEU == true)
            {

                bool showPopup = false;

                WWWForm form = new WWWForm();

                // The device ID is always sent; storeMarket and appVersion are added only when
                // non-empty.
                form.AddField("deviceID", SystemInfo.deviceUniqueIdentifier);

                if (!string.IsNullOrEmpty(storeMarket))
                    form.AddField("storeMarket", storeMarket);

                if (!string.IsNullOrEmpty(appVersion))
                    form.AddField("appVersion", appVersion);

                WWW wwwGameServer = new WWW("https://gdpr.example/common/gdpr_info", form);
                yield return wwwGameServer;

                // An empty reply shows nothing and saves no flag, so the check repeats on a later
                // CheckGDPR call.
                if (wwwGameServer != null && !string.IsNullOrEmpty(wwwGameServer.text))
                {
                    GDPRStatus mPPStatus = null;
                    try
                    {
                        mPPStatus = JsonUtility.FromJson<GDPRStatus>(wwwGameServer.text);
                    }
                    catch (ArgumentException)
                    {
                        // An error page or other text that is not JSON counts as unparsable.
                    }

                    // An unparsable reply shows the popup. For example, status 1 with firstUser
                    // false shows nothing and saves no flag, so the check runs again next time.
                    if (mPPStatus == null || mPPStatus.status == 2)
                    {
                        showPopup = true;
                    }
                    else if (mPPStatus.status == 1 && firstUser)
                    {
                        showPopup = true;
                    }

                    if (showPopup)
                    {
                        this.ObjView.SetActive(true);

                        if (mPPStatus != null && !string.IsNullOrEmpty(mPPStatus.text_1))
                        {
                            this.TextDesc1.text = mPPStatus.text_1;
                        }

                        if (mPPStatus != null && !string.IsNullOrEmpty(mPPStatus.text_2))
                        {
                            this.TextDesc2.text = mPPStatus.text_2;
                        }

                        // The link text shows the raw URL that OnPressOutLinkPP opens.
                        this.TextOutLinkPP.text = this.URLOutLinkForPP;

                        // OK starts disabled until the accept toggle is turned on.
                        SetButtonOKInteracable(false);

                        // Uses Unity's object-to-bool test, so an unassigned font leaves the
                        // default fonts in place.
                        if (CustomFont)
                        {
                            var TextAll = this.gameObject.GetComponentsInChildren<Text>();
                            foreach (var g in TextAll)
                            {
                                g.font = CustomFont;
                            }
                        }
                    }
                }

                wwwGameServer.Dispose();
            }
            else
            {
                // Outside the listed countries the flag is saved, so later calls skip the lookup.
                PlayerPrefsX.SetInt(SavePPKey, 1);
            }
        }

        /// <summary>
        /// Swaps two separate objects instead of changing a Button's interactable state.
        /// </summary>
        private void SetButtonOKInteracable(bool isOn)
        {
            this.ObjButtonOKEnabled.SetActive(isOn);
            this.ObjButtonOKDisabled.SetActive(!isOn);
        }

        public void OnPressOutLinkPP()
        {
            Application.OpenURL(this.URLOutLinkForPP);
        }

        public void OnPressAccept()
        {
            // Flips the toggle and then updates the OK button to match the new value.
            ToggleAccept.isOn = !ToggleAccept.isOn;
            OnToggleValueChagned(ToggleAccept.isOn);
        }

        public void OnToggleValueChagned(bool isOn)
        {
            SetButtonOKInteracable(isOn);
        }

        public void OnPressOK()
        {
            // Saving 1 before destroying means every later CheckGDPR call destroys the object at
            // once.
            PlayerPrefsX.SetInt(SavePPKey, 1);

            Destroy(this.gameObject);
        }
    }
}
