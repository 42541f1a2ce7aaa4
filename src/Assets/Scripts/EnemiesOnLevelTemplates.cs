/*
 * Asset holding the list of per-level enemy templates.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemiesOnLevelTemplates : ScriptableObject {

	public List<EnemiesOnLevelTemplate> Templates;

}
