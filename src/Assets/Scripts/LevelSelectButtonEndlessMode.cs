/*
 * Adds a time label to the level button, read from PlayerPrefs key EndlessLevel_ plus the index's
 * first digit (203 gives EndlessLevel_2).
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectButtonEndlessMode : LevelSelectButton {
	public override void SetLevel (LevelScores level){
		base.SetLevel (level);
		transform.Find("Time").GetComponent<Text>().text = GameOnLevel.FormatTime(PlayerPrefs.GetFloat("EndlessLevel_"+level.index.ToString()[0],0f));
	}
}
