/*
 * Posts session and purchase logs to a game log server as form data whose reqData field holds a
 * JSON body. A session log marked first goes out at Start. A log marked resume goes out when the
 * app returns after more than 30 minutes paused, and SendInAppLog posts payment logs to the
 * payment path. Start also requests the advertising id, which fills AdvertisingID asynchronously,
 * and sets up AppsFlyer.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// JsonUtility writes the nested COMMON and DATA objects only because their classes are marked
/// Serializable.
/// </summary>
[Serializable]
public class NetReqCommon
{
	public string platform = "android";

	public string project = "pt";

	public string deviceId = "test";

	public string adId = string.Empty;

	public string byEvent = string.Empty;
}

[Serializable]
public class NetReqInAppLogData
{
	public string price = string.Empty;

	public string order_id = string.Empty;

	public string receipt = string.Empty;
}

[Serializable]
public class NetReqBody
{
	public NetReqCommon COMMON = new NetReqCommon();
}

public class NetReqBodyInAppLog
{
	public NetReqCommon COMMON = new NetReqCommon();

	public NetReqInAppLogData DATA = new NetReqInAppLogData();
}

public class GameServerLogManager : MonoBehaviour
{
	public static readonly string Url = "https://gamelog.example/log_ng/";

	/// <summary>
	/// Set each time the app pauses. A later resume measures its gap from this time.
	/// </summary>
	private DateTime lastSessionTime = DateTime.Now;

	/// <summary>
	/// Filled by the advertising id callback and copied into adId of every request built after
	/// that.
	/// </summary>
	public static string AdvertisingID;

	private void Start()
	{
		Application.RequestAdvertisingIdentifierAsync(delegate(string advertisingId, bool trackingEnabled, string error)
		{
			Debug.Log("advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
			AdvertisingID = advertisingId;
		});
		StartCoroutine(connectGameServer(true));
		AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID("YOUR_APP_ID");
		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
	}

	private void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			// Example: a resume 31 minutes after the pause gives TotalMinutes 31, so a resume log
			// is sent. A resume after 20 minutes sends nothing.
			if ((DateTime.Now - lastSessionTime).TotalMinutes > 30.0)
			{
				StartCoroutine(connectGameServer(false));
			}
		}
		else
		{
			lastSessionTime = DateTime.Now;
		}
	}

	private IEnumerator connectGameServer(bool isAppStart)
	{
		NetReqBody body = new NetReqBody();
		body.COMMON.byEvent = ((!isAppStart) ? "resume" : "first");
		body.COMMON.deviceId = SystemInfo.deviceUniqueIdentifier;
		body.COMMON.adId = AdvertisingID;
		Debug.Log(JsonUtility.ToJson(body));
		WWWForm form = new WWWForm();
		form.AddField("reqData", JsonUtility.ToJson(body));
		WWW www = new WWW(Url, form);
		yield return www;
		// A failed request only logs a warning and is not retried.
		if (!www.isDone || !string.IsNullOrEmpty(www.error))
		{
			Debug.LogWarning(www.error);
		}
		www.Dispose();
	}

	public static void SendInAppLog(string order_id, string price, string receipt)
	{
		NetReqBodyInAppLog netReqBodyInAppLog = new NetReqBodyInAppLog();
		netReqBodyInAppLog.COMMON.byEvent = string.Empty;
		netReqBodyInAppLog.COMMON.deviceId = SystemInfo.deviceUniqueIdentifier;
		netReqBodyInAppLog.COMMON.adId = AdvertisingID;
		netReqBodyInAppLog.DATA.price = price;
		netReqBodyInAppLog.DATA.order_id = order_id;
		netReqBodyInAppLog.DATA.receipt = receipt;
		WWWForm form = new WWWForm();
		form.AddField("reqData", JsonUtility.ToJson(netReqBodyInAppLog));
		Debug.Log(JsonUtility.ToJson(netReqBodyInAppLog));
		// The request starts when the WWW is constructed and is not awaited, so its response is
		// not checked.
		new WWW(Url + "payment", form);
	}
}
