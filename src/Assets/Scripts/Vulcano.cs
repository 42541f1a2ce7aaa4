/*
 * Drives the volcano character's animation and voice. Start picks a random greeting and plays it
 * after a frame and one second. While idle, FixedUpdate switches to the sick pose once pollution
 * exceeds 65 and reshuffles the idle animation every 4–6 seconds. When silent and due, it plays a
 * voice line, picking sick lines more often as pollution rises. Aim, SetAimDirection, Shoot and
 * Idle are called from outside to move between states and set the animator's AimDirection.
 */
using UnityEngine;
using System.Collections;

public class Vulcano : MonoBehaviour {

	
	public enum VulcanoState{
		idle,aim,shoot
	}

	public VulcanoState state = VulcanoState.idle;

	private float aimDirection;
	
	private Animator animator;
	
	private float lastTimeIdleChanged;
	private float lastTimeSpoken;
	
	public AudioClip[] startClips;
	
	public AudioClip[] idleClips;
	private int lastIdleClip;
	
	public AudioClip[] idleClipsSick;
	private int lastSickClip;
	
	public AudioClip[] shootClips;
	private int lastShootClip;
	
	public AudioClip[] missedClip;
	
	public AudioClip chihnul;

	private AudioSource speakingSource, shootingSource;

	private float nextIdleDelay = 5, nextSpeakDelay = 10;
	IEnumerator Start(){
		// Component order matters: the first AudioSource speaks and the second plays shots.
		speakingSource = GetComponents<AudioSource>()[0];
		shootingSource = GetComponents<AudioSource>()[1];
		
		animator = GetComponent<Animator>();
		
		speakingSource.clip = startClips[Random.Range(0,startClips.Length)];
		lastTimeSpoken = Time.time;
		lastTimeIdleChanged = Time.time;
		
		yield return null;//needed for setisplayingsound
		yield return new WaitForSeconds(1.0f);
		speakingSource.Play();
	}
	
	bool sadVulcano = false;
	
	void FixedUpdate(){
		if(state!=VulcanoState.idle)return;
		
		if(GameOnLevel.instance.polution>65&&!sadVulcano){
			// sadVulcano is set true only here, so the sick pose and lines stick once reached.
			sadVulcano = true;
			animator.SetInteger("Polution",1);
		}
		
		if(Time.time-lastTimeIdleChanged>nextIdleDelay){
			animator.SetInteger("IdleState", Random.Range(0,100));
			animator.SetTrigger("ChangeIdle");
			lastTimeIdleChanged = Time.time;
			// The int overload gives 4, 5 or 6.
			nextIdleDelay = Random.Range(4,7);
		}
		
		if((!speakingSource.isPlaying)&&Time.time-lastTimeSpoken>nextSpeakDelay){
			if(!sadVulcano){
				//healthy
				if(GameOnLevel.instance.polution>40){
					// Values 71–99 pass, a 29% chance.
					if(Random.Range(0,100)>70){//sick too
						speakingSource.clip = GetRandomClip<AudioClip>(idleClipsSick,ref lastSickClip);
					}
					else {//healthy
						speakingSource.clip = GetRandomClip<AudioClip>(idleClips,ref lastIdleClip);
					}
				}
				else{//really healthy
					speakingSource.clip = GetRandomClip<AudioClip>(idleClips,ref lastIdleClip);
				}
			}
			else{
				speakingSource.clip = GetRandomClip<AudioClip>(idleClipsSick,ref lastSickClip);
			}
			speakingSource.Play();
			// Sad lines recur every 20–29 seconds, healthy ones every 30–59.
			nextSpeakDelay = sadVulcano?Random.Range(20,30):Random.Range(30,60);
			lastTimeSpoken = Time.time;
		}
	}
	
	static T GetRandomClip<T> (T [] array, ref int prvIndex){
		// Otherwise it rerolls until the index differs from the last pick; the fields start at 0,
		// so the first pick from each list skips element 0.
		if(array.Length==1)return array[0];
		int index = 0;
		do{
			index = Random.Range(0,array.Length);
		}
		while(index==prvIndex);
		prvIndex = index;
		return array[index];
	}
	
	static T GetRandomClip<T> (T [] array){
		// -1 matches no index, so any element may be chosen.
		int prvIndex = -1;
		return GetRandomClip<T>(array, ref prvIndex);
	}
	
	public void Aim(float direction){
		state = VulcanoState.aim;
		aimDirection = direction;
		animator.SetInteger("AimDirection",(int)aimDirection);
	}
	
	public void SetAimDirection(float direction){
		if(aimDirection!=direction){
			aimDirection = direction;
			animator.SetInteger("AimDirection",(int)aimDirection);
		}
	}
	
	public void Shoot(){
		shootingSource.Play();
		aimDirection = 2.0f;
		animator.SetInteger("AimDirection",(int)aimDirection);
		state = VulcanoState.idle;
	}
	
	public void Idle(){
		aimDirection = 0;
		animator.SetInteger("AimDirection",(int)aimDirection);
		animator.SetInteger("IdleState",0);
		
		state = VulcanoState.idle;
	}
	
	
	public void Chihnul(){
		speakingSource.clip = chihnul;
		speakingSource.Play();
	}
	
	public void PlayShootClip(){
		if(!speakingSource.isPlaying){
			if(Random.Range(0,100)>70){
				speakingSource.clip = GetRandomClip<AudioClip>(shootClips,ref lastShootClip);
				speakingSource.Play();
				// Pushing the last-spoken time forward delays the next idle line by two seconds.
				lastTimeSpoken+=2;
			}
		}
	}
}
