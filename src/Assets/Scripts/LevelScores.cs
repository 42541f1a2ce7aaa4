/*
 * Plain holder for one level's unlock flag, star count, points and numeric index, defaulting to
 * locked index 101.
 */
using UnityEngine;

public class LevelScores {
	public int stars;
	public int points;
	public int index = 101;
	public bool locked = true;
	public LevelScores(){}
	public LevelScores(int _index, bool _locked, int _stars, int _points){
		index = _index;
		locked = _locked;
		stars = _stars;
		points = _points;
	}
}
