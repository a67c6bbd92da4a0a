/*
 * Popup that plays a click sound, then either opens the policy page in the browser or closes.
 */
using UnityEngine;

public class UIPopupGDPR : Popup
{
	public void OnPressButtonShowDetails()
	{
		SoundSFX.Play( SFXIndex.Click );

		Application.OpenURL( "http://policy.example/pp.html" );
	}

	public override void OnEventClose ()
	{
		SoundSFX.Play( SFXIndex.Click );

		base.OnEventClose();
	}
}
