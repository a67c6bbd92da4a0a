/*
 * Wraps Google Play Games sign-in, achievements and the leaderboard on top of Unity's Social API.
 * Login activates the platform and authenticates. On success, the callback sets IsLogin, loads
 * achievement completion into dicAchievementsCompleted and runs one pending action, which
 * ShowLeaderBoard sets so the board opens after sign-in. DoAchievement reports only achievements
 * that the loaded map lists as not yet complete, so it does nothing until login has loaded them.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GPGSManager : MonoSingleton<GPGSManager>
{
	public bool IsLogin;

	/// <summary>
	/// Maps each achievement id to its completed flag and is filled by LoadAchievementsCallBack.
	/// DoAchievement skips any id that is absent here.
	/// </summary>
	public Dictionary<string, bool> dicAchievementsCompleted = new Dictionary<string, bool>();

	/// <summary>
	/// One-shot action that runs after a successful sign-in and is then cleared. A failed sign-in
	/// leaves it set for the next success.
	/// </summary>
	private Action loginCallBack;

	public void Init()
	{
		IsLogin = false;
		PlayGamesPlatform.Activate();
	}

	public void Login()
	{
		if (!IsLogin)
		{
			Init();
		}
		// Authenticate is requested only when not yet signed in, so a call while signed in does no
		// more than the optional Init.
		if (!Social.localUser.authenticated)
		{
			Social.localUser.Authenticate(LoginCallBack);
		}
	}

	public void LogOut()
	{
		if (Social.localUser.authenticated)
		{
			((PlayGamesPlatform)Social.Active).SignOut();
			IsLogin = false;
		}
	}

	public void LoginOrLogout()
	{
		if (Social.localUser.authenticated)
		{
			LogOut();
		}
		else
		{
			Login();
		}
	}

	public void LoginCallBack(bool result)
	{
		Debug.Log("GPGS LoginCallBack : result = " + result);
		IsLogin = result;
		// On failure IsLogin becomes false, achievements are not reloaded and the pending action
		// stays set.
		if (!result)
		{
			return;
		}
		Social.LoadAchievements(LoadAchievementsCallBack);
		if (loginCallBack != null)
		{
			loginCallBack();
			loginCallBack = null;
		}
	}

	public string GetUserName()
	{
		if (Social.localUser.authenticated)
		{
			return Social.localUser.userName;
		}
		return string.Empty;
	}

	public void ShowLeaderBoard()
	{
		if (Social.localUser.authenticated)
		{
			Social.ShowLeaderboardUI();
			return;
		}
		loginCallBack = ShowLeaderBoard;
		Login();
	}

	public void ShowAchievement()
	{
		if (Social.localUser.authenticated)
		{
			Social.ShowAchievementsUI();
		}
		else
		{
			// Unlike ShowLeaderBoard, no pending action is set, so the achievements UI must be
			// requested again after sign-in.
			Login();
		}
	}

	public void DoAchievement(string achievementID)
	{
		// Returns early when not logged in, when the id was not in the loaded list, or when it is
		// already marked complete, so a repeat call after a success reports nothing.
		if (!IsLogin || !dicAchievementsCompleted.ContainsKey(achievementID) || dicAchievementsCompleted[achievementID])
		{
			return;
		}
		// Progress 100.0 marks the achievement fully done. The local map changes only when the
		// report succeeds.
		Social.ReportProgress(achievementID, 100.0, delegate(bool success)
		{
			Debug.Log("DoAchievement result : " + success);
			if (success && dicAchievementsCompleted.ContainsKey(achievementID))
			{
				dicAchievementsCompleted[achievementID] = true;
			}
		});
	}

	private void LoadAchievementsCallBack(IAchievement[] result)
	{
		if (result != null)
		{
			// A null result keeps the previous map. Otherwise the map is rebuilt from scratch, and
			// Dictionary.Add throws if the result holds the same id twice.
			dicAchievementsCompleted.Clear();
			foreach (IAchievement achievement in result)
			{
				dicAchievementsCompleted.Add(achievement.id, achievement.completed);
			}
		}
	}

	public void UpdateScoreRank()
	{
		if (IsLogin)
		{
			Social.ReportScore(MonoSingleton<SongData>.Inst.GetTotalScore(), "YOUR_LEADERBOARD_ID", delegate(bool success)
			{
				Debug.Log("UpdateStarLeaderBoard result : " + success);
			});
		}
	}
}
