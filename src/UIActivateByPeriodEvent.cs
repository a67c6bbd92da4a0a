/*
 * Shows this object and its direct children only while the current period event equals the
 * inspector's choice, and hides them otherwise.
 */
using UnityEngine;

public class UIActivateByPeriodEvent : MonoBehaviour
{
	public PeriodEvent periodEvent;

	// Use this for initialization
	void Start ()
	{
		bool on = (UIManager.GetCurrentPeriodEvent () == periodEvent);

		gameObject.SetActive (on);

		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild (i).gameObject.SetActive (on);
		}
	}
}
