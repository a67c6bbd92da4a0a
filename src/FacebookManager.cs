/*
 * Starts the Facebook SDK and reports app activation to it, at startup and each time the app
 * resumes from pause, running Init first where the SDK is not yet ready. Only the Init started
 * here in Awake sends step 0 of the launch funnel event after a successful initialization.
 */
using Facebook.Unity;
using UnityEngine;

public class FacebookManager : MonoSingleton<FacebookManager>
{
	public override void Awake()
	{
		base.Awake();
		if (!FB.IsInitialized)
		{
			FB.Init(InitCallback, OnHideUnity);
		}
		else
		{
			FB.ActivateApp();
		}
	}

	private void InitCallback()
	{
		FB.ActivateApp();
		if (FB.IsInitialized)
		{
			MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel(0);
		}
		else
		{
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			if (FB.IsInitialized)
			{
				FB.ActivateApp();
			}
			else
			{
				// The Init started on resume has a callback that only activates, so the funnel
				// event is not sent from this path.
				FB.Init(delegate
				{
					FB.ActivateApp();
				});
			}
		}
	}

	private void OnHideUnity(bool isGameShown)
	{
	}
}
