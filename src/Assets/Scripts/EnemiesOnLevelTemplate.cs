/*
 * Holds serializable settings for a range of levels: the level type, enemy and bonus pools with
 * their chances, spawn-delay values and delay equations. The copy constructor gives each copy its
 * own lists, and GetEnemyDelay turns an enemy's index into a spawn delay.
 */
using UnityEngine;
using System.Collections.Generic;

public enum LevelType{
	enemiesNumber, time, endlessMode
}

[System.Serializable]
public class EnemiesOnLevelTemplate{
	public LevelType type;
	public int minLevel;
	public int maxLevel = 1;

	public float enemyDamage = 0.1f;

	public int numOfEnemiesOnLevel;
	public int timeOnLevel;
	public float maxEnemyDelay = 5;
	public float minEnemyDelay = 5;
	public int minDelayEnemyIndex;
	public int endlessModeDelayT = 20;
	public string enemyGenDelayEqn = string.Empty;
	public float curGenDelay = 1.0f;
	public float planetRegenerationSpeed = 1.0f;

	public float bonusLifeTime = 5.0f;
	
	public List<Enemy> EnemyTypes;
	public List<int> EnemyChances;

	public string bonusGenDelayEqn = string.Empty;
	public List<Weapon> BonusWeapons;
	public List<int> BonusesChances;

	public string sumTimeOnLevel;

	public EnemiesOnLevelTemplate(){
		EnemyTypes = new List<Enemy>();
		EnemyChances = new List<int>();
		BonusWeapons = new List<Weapon>();
		BonusesChances = new List<int>();
	}

	public EnemiesOnLevelTemplate(EnemiesOnLevelTemplate sourceToCopy){
		type = sourceToCopy.type;
		minLevel = sourceToCopy.minLevel;
		maxLevel = sourceToCopy.maxLevel;
		enemyDamage = sourceToCopy.enemyDamage;

		numOfEnemiesOnLevel = sourceToCopy.numOfEnemiesOnLevel;
		timeOnLevel = sourceToCopy.timeOnLevel;
		maxEnemyDelay = sourceToCopy.maxEnemyDelay;
		minEnemyDelay = sourceToCopy.minEnemyDelay;
		minDelayEnemyIndex = sourceToCopy.minDelayEnemyIndex;
		endlessModeDelayT = sourceToCopy.endlessModeDelayT;
		enemyGenDelayEqn = sourceToCopy.enemyGenDelayEqn;
		curGenDelay = sourceToCopy.curGenDelay;
		planetRegenerationSpeed = sourceToCopy.planetRegenerationSpeed;
		bonusLifeTime = sourceToCopy.bonusLifeTime;

		// GetRange over the whole list builds a new list, so adding or removing items on the copy
		// leaves the source unchanged.
		EnemyTypes = CopyList<Enemy>(sourceToCopy.EnemyTypes);
		EnemyChances = CopyList<int>(sourceToCopy.EnemyChances);

		bonusGenDelayEqn = sourceToCopy.bonusGenDelayEqn;
		BonusWeapons = CopyList<Weapon>(sourceToCopy.BonusWeapons);
		BonusesChances = CopyList<int>(sourceToCopy.BonusesChances);

		sumTimeOnLevel = sourceToCopy.sumTimeOnLevel;
	}

	public float GetEnemyDelay(int index){
		int lastIndex;
		// A nonzero minDelayEnemyIndex sets where the delay reaches its minimum; otherwise that
		// happens at the last enemy.
		if(minDelayEnemyIndex != 0){
			lastIndex = minDelayEnemyIndex;
		}
		else{
			lastIndex = numOfEnemiesOnLevel - 1;
		}

		float enemyDelay;
		if(type == LevelType.endlessMode){
			// At index 1 the factor is (1 + 2 + 1)/4 = 1, giving maxEnemyDelay; at index 1 +
			// endlessModeDelayT it is (1 - 2 + 1)/4 = 0, giving minEnemyDelay; the cycle repeats
			// every 2 * endlessModeDelayT enemies.
			enemyDelay = ((Mathf.Cos(2 * (index - 1) * Mathf.PI/endlessModeDelayT) + 1) / 2 + Mathf.Cos((index - 1) * Mathf.PI/endlessModeDelayT) * 2 + 1)/4  * (maxEnemyDelay - minEnemyDelay)  + minEnemyDelay;
		}
		else{
			// Linear from maxEnemyDelay at index 1 to minEnemyDelay at lastIndex; for example max
			// 5, min 1, lastIndex 5 and index 3 give -4 * 2 / 4 + 5 = 3.
			enemyDelay = (minEnemyDelay - maxEnemyDelay) * (index - 1)/(lastIndex - 1) + maxEnemyDelay;
		}
		// The jitter is added after the clamp, so the result can fall up to 0.3 below
		// minEnemyDelay.
		return Mathf.Max(minEnemyDelay, enemyDelay) + Random.Range(-0.3f, 0.3f);
	}

	List<T> CopyList<T>(List<T> source){
		return source.GetRange(0, source.Count);
	}
}
