/*
 * Keeps the sound and music on/off settings, saves them in PlayerPrefs and fades the background
 * music toward a target volume. Awake finds the child named "Music" and records its inspector
 * volume as the full level. It then silences that source, starts its clip at a random point and
 * restores the saved settings through the two toggles. Update then damps the music volume toward
 * targetMusicVolume using unscaled time. Sound is muted through the global AudioListener volume,
 * while music ignores listener volume and is faded on its own.
 */
using UnityEngine;

public class AudioMgr : MonoBehaviour {
	private const string musicPlayerPrefsKey = "Music";
	private const string soundPlayerPrefsKey = "Sound";

	public bool IsMusicOn{
		get{
			return musicOn;
		}
	}
	private bool musicOn = true;
	
	public bool IsSoundOn{
		get{
			return soundOn;
		}
	}
	private bool soundOn = true;
	
	
	/// <summary>
	/// Acts only when the state changes, so repeated calls don't rewrite PlayerPrefs. Listener
	/// volume 0 silences every source that doesn't ignore listener volume. bool.ToString stores
	/// "True" or "False", which bool.Parse in Awake reads back.
	/// </summary>
	public void ToggleSound(bool val = true){
		if (val != soundOn)
		{
			soundOn = val;
			if (soundOn){
				AudioListener.volume = 1;
			}else{
				AudioListener.volume = 0;
			}
			PlayerPrefs.SetString(soundPlayerPrefsKey, soundOn.ToString());
		}
	}
	
	
	/// <summary>
	/// Only sets the target; Update does the fade. Resetting lastframeTime stops the first damping
	/// step from using the whole time since the previous fade as its delta.
	/// </summary>
	public void ToggleMusic(bool val = true){
		if (val != musicOn)
		{
			musicOn = val;
			if (musicOn){
				targetMusicVolume = initMusicVolume;
			}else{
				targetMusicVolume = 0;
			}
			lastframeTime=Time.unscaledTime;
			PlayerPrefs.SetString (musicPlayerPrefsKey, musicOn.ToString ());
		}
	}
	
	private float lastframeTime;
	public AudioSource bgrMusic;
	public float targetMusicVolume = 1;
	/// <summary>
	/// Velocity carried between SmoothDamp calls in Update.
	/// </summary>
	private float v;
	public float initMusicVolume = 1;
	
	public void StopMusic(){
		if(bgrMusic)
			bgrMusic.Stop();
	}
	
	public void PlayMusic(AudioClip musicClip){
		bgrMusic.clip = musicClip;
		// Starts the clip at a random position between 0 and its length.
		bgrMusic.time = Random.Range (0, bgrMusic.clip.length);
		bgrMusic.Play ();
	}
	
	void Awake () {
		AudioListener.volume = 1;
		
		var aSources = GetComponentsInChildren<AudioSource>();
		
		foreach(var a in aSources)
			a.ignoreListenerPause = true;
		
		// The "Music" key doubles as the child's name; Find returns null if no such child exists,
		// and GetComponent then throws.
		bgrMusic = transform.Find(musicPlayerPrefsKey).GetComponent<AudioSource>();
		bgrMusic.ignoreListenerPause = true;
		bgrMusic.ignoreListenerVolume = true;
		initMusicVolume = targetMusicVolume = bgrMusic.volume;
		// Starts silent so Update fades in up to initMusicVolume.
		bgrMusic.volume = 0;
		if (bgrMusic.clip != null)
			PlayMusic (bgrMusic.clip);
		
		// Both flags start true, so a saved "true" changes nothing; only a saved "False" runs the
		// toggle body and mutes.
		ToggleSound(bool.Parse(PlayerPrefs.GetString(soundPlayerPrefsKey, "true")));
		ToggleMusic(bool.Parse(PlayerPrefs.GetString(musicPlayerPrefsKey, "true")));
	}
	
	void Start () {
		lastframeTime = Time.unscaledTime;
	}
	
	void Update () {
		if (targetMusicVolume != bgrMusic.volume)
		{
			// Smooth time 0.5 s, max speed 500, and delta is the unscaled time since the last
			// changing frame, so fades still run when timeScale is 0.
			bgrMusic.volume = Mathf.SmoothDamp(bgrMusic.volume, 
			                                   targetMusicVolume,
			                                   ref v,
			                                   0.5f, 
			                                   500,
			                                   Time.unscaledTime - lastframeTime);
			// Snaps the volume once it is within 0.001 so the equality check in the if stops
			// further work.
			if (Mathf.Abs(bgrMusic.volume - targetMusicVolume) < 0.001f)
				bgrMusic.volume = targetMusicVolume;
			lastframeTime=Time.unscaledTime;
		}
	}
}
