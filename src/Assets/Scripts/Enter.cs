/*
 * Logs a launch event and a screen view, ignoring any failure, then waits one frame and loads the
 * Menu scene.
 */
using UnityEngine;
using System.Collections;
 
public class Enter : MonoBehaviour 
{
	IEnumerator Start () 
	{
		try {
			GoogleAnalyticsV3.instance.LogEvent ("Main actions", "Game launch", string.Empty, 1);
		}
		catch {
		}
		try {
			GoogleAnalyticsV3.instance.LogScreen ("Game screen");
		}
		catch {
		}

		yield return null;
		Application.LoadLevel("Menu");
	}
}
