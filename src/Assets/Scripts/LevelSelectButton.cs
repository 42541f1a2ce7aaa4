/*
 * Sets up a level-select button from a LevelScores record and passes clicks to the scene's
 * VulcanoMenu. SetLevel appends the index without its first digit to the object name, so 203 gives
 * suffix _03 and label 3. It then shows or hides the optional lvlIndex, Stars and Locker children
 * by the locked flag. OnClick relies on Start having already found the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectButton : MonoBehaviour {
	private VulcanoMenu vulcanoMenu;
	protected LevelScores level;

	public virtual void SetLevel (LevelScores level){
		this.level = level;
		name+="_"+level.index.ToString().Substring(1);
		if(transform.FindChild("lvlIndex")!=null){
			if(level.locked)transform.FindChild("lvlIndex").gameObject.SetActive(false);
			else{
				transform.FindChild("lvlIndex").gameObject.SetActive(true);
				transform.FindChild("lvlIndex").GetComponent<Text>().text = int.Parse( level.index.ToString().Substring(1) ).ToString("0");
			}
		}
		if(transform.FindChild("Stars")!=null){
			if(level.locked) transform.FindChild("Stars").gameObject.SetActive(false);
			else{
				// Only the first `stars` children are switched on, each paired with child i+3
				// switched off.
				for(int i=0;i<level.stars;i++){
					transform.FindChild("Stars").GetChild(i).gameObject.SetActive(true);
					transform.FindChild("Stars").GetChild(i+3).gameObject.SetActive(false);
				}
			}
		}
		if(transform.FindChild("Locker")!=null){
			if(level.locked) transform.FindChild("Locker").gameObject.SetActive(true);
			else transform.FindChild("Locker").gameObject.SetActive(false);
		}
	}

	public void OnClick(){
		vulcanoMenu.OnLevelSelect (level);
	}
	
	void Start () {
		vulcanoMenu = FindObjectOfType<VulcanoMenu>();
	}
}
