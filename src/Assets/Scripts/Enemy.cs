/*
 * An enemy drains the planet every frame while alive. Each hit plays the next destruction
 * animation, and the last one marks it destroyed. It then waits for the animator's "Destroyed"
 * state before fading out or being destroyed, and reports its removal to GameOnLevel.
 */
using UnityEngine;

public enum EnemyType{
	ground, water, flying
}

public class Enemy : MonoBehaviour {
	public EnemyType type;
	public float damage = 1;
	public float life = 1;
	[HideInInspector]
	public Transform planetPoint;

	private float dissapearDelay = 1;

	//anim
	public int numOfDestructAnims = 1;
	bool destroyed = false;
	bool fadeDestroyCalled;
	public Transform explosionPos;
	public Transform localPolutionPrefab;
	Transform localPolutionObject;
	int curAnimPlayed;
	Color tmpColor;
	protected Animator animator;
	FadeOutSprite fadeOutComp;

	public AudioClip[] destructionAudios;

	public virtual void Awake(){
		animator = GetComponentInChildren<Animator>();

		fadeOutComp = GetComponent<FadeOutSprite>();

		if(localPolutionPrefab != null){
			localPolutionObject = (Transform)Instantiate(localPolutionPrefab, transform.position, transform.rotation);
			localPolutionObject.localScale = transform.localScale;
			localPolutionObject.parent = transform;
		}
	}

	void Update () {
		if(!destroyed){
			// damage is a rate: multiplied by deltaTime, it drains damage units per second.
			GameOnLevel.instance.HitPlanet(damage * Time.deltaTime);
		}
		else if(!fadeDestroyCalled){
			// Disabling the animator on the final state holds that pose during the fade, and the
			// flag keeps this from repeating.
			if(animator.GetCurrentAnimatorStateInfo(0).IsName("Destroyed")){
				fadeDestroyCalled = true;
				animator.enabled = false;
				if(fadeOutComp != null){
					fadeOutComp.FadeOut(dissapearDelay);
				}
				else{
					Destroy(gameObject, dissapearDelay);
				}
			}
		}
	}

	public void HitEnemy(float damage){
		if(destructionAudios != null && destructionAudios.Length > 0){
			// Uses the second AudioSource on the object, so two are needed whenever destruction
			// clips are set.
			GetComponents<AudioSource>()[1].clip = destructionAudios[Random.Range(0, destructionAudios.Length)];
			GetComponents<AudioSource>()[1].Play();
		}
		curAnimPlayed++;
		// With numOfDestructAnims 3, the first two hits play stages 1 and 2, and the third sets
		// the final value 10.
		if(curAnimPlayed >= numOfDestructAnims){
			animator.SetInteger("Destroy", 10);
			destroyed = true;
			GetComponent<Collider2D>().enabled = false;
			if(localPolutionObject != null){
				localPolutionObject.GetComponent<Animator>().enabled = false;
			}
			GameOnLevel.instance.vulcano.PlayShootClip();
		}
		else{
			animator.SetInteger("Destroy", curAnimPlayed);
		}
	}

	void OnDestroy () {
		if(GameOnLevel.instance != null){
			GameOnLevel.instance.EnemyDestroyed(this);
		}
	}
}
