/*
 * Plays short sound effects from a fixed table of resource paths indexed by the SFX enum, through
 * a lazily created object that persists across scenes and follows the main camera. Each Play
 * overload skips a sound still marked playing, loads its clip on first use and applies volume and
 * pitch. It then blocks that same sound for half its clip length, while button clicks are never
 * blocked. Update counts those blocks down in real time, so the game's time scale does not stretch
 * them. A stored player preference turns all effects on or off.
 */
using UnityEngine;
public class AudioManager : MonoBehaviour {

	private static AudioManager _singleton;
	/// <summary>
	/// -1 until Active first reads the preference, then 1 or 0.
	/// </summary>
	public  static int sfxActive = -1;
	private float[] playTime;
	private bool[] playing;
	
	/// <summary>
	/// Default volume per sound in SFX order; Volumes, SFX and soundList must keep the same order
	/// and length.
	/// </summary>
	public static float[] Volumes	= {
		1.0f,1.0f,1.0f,1.0f,1.0f,				//FLOWER_DUD,OPGELIKT,WORM_VREET,CANNON_LAUNCH,TONG_SCHIET2
		1.0f,0.50f,1.00f,0.35f,1.0f,			//PAINT_PICKUP,BUTTON_CLICK,GROND_PLOF,STAR_PICKUP,DOORN_HIT
		1.0f,1.0f,1.0f,1.0f,1.0f,				//VOICE_ALERT,VOICE_ARROGANT,VOICE_CURIOUS,VOICE_FALL,VOICE_HOPJE
		1.0f,1.0f,1.0f,0.25f,1.0f,				//VOICE_SQUEEKY,ZIP,ZIP_2,COLOR_PICKUP,VOICE_WOW_PITCH
		1.0f,1.0f,1.0f,1.0f,1.0f,				//MUNCH_BUIKSCHUIF_2,WHOOSH_NORMAL,WHOOSH_PITCH,WHOOSH_PITCH_LONG,WHOOSH_PITCH_LOW
		1.0f,1.0f							//WORM_SLIJM_1,WORM_SLIJM_2
	};
	
	
	public enum SFX {
		FLOWER_DUD,OPGELIKT,WORM_VREET,CANNON_LAUNCH,TONG_SCHIET2,
		PAINT_PICKUP,BUTTON_CLICK,GROND_PLOF,STAR_PICKUP,DOORN_HIT,
		VOICE_ALERT,VOICE_ARROGANT,VOICE_CURIOUS,VOICE_FALL,VOICE_HOPJE,
		VOICE_SQUEEKY,ZIP,ZIP_2,COLOR_PICKUP,VOICE_WOW_PITCH,
		MUNCH_BUIKSCHUIF_2,WHOOSH_NORMAL,WHOOSH_PITCH,WHOOSH_PITCH_LONG,WHOOSH_PITCH_LOW,
		WORM_SLIJM_1,WORM_SLIJM_2
	}
	static string[]	soundList ={
		"sfx/Flower_Dud","sfx/opgelikt","sfx/wormvreet","sfx/Chameleon_Zip_shoot","sfx/Tong_schiet2",
		"sfx/normal flower_3","sfx/Knop_indruk","sfx/Grondplof","sfx/star_2","sfx/Doorn-Hit",
		"sfx/Voice_alert_long","sfx/Voice_arrogant","sfx/Voice_curious","sfx/Voice_fall","sfx/Voice_hopje",
		"sfx/Voice_squeeky","sfx/zip","sfx/zip_2","sfx/color_pickup","sfx/Voice_wow_pitch",
		"sfx/Munch_buikschuif_2","sfx/woesh_normal","sfx/woesh_ptich_long","sfx/woesh_ptich_longg","sfx/woesh_ptich_low",
		"sfx/Worm_slijm_1","sfx/Worm_slijm_2"
	};
	
	private static float totalTime = 0f;
	private static float deltaTime;
	
	private AudioClip[] soundArray;
	
	/// <summary>
	/// First access creates the object with an AudioSource, keeps it across scene loads and loads
	/// every clip.
	/// </summary>
	public static AudioManager singleton {
		get {
			if(_singleton == null)
			{
				GameObject go = new GameObject("AudioManager", typeof(AudioManager),typeof(AudioSource));
				DontDestroyOnLoad(go);
				
				_singleton = go.GetComponent<AudioManager>();
				Initialize(true);
			}
			
			return _singleton;
		}
	}
	
	/// <summary>
	/// Stores the SFX preference as on when it is missing and caches it in sfxActive.
	/// </summary>
	public static bool Active	{
		get{
			if(!PlayerPrefs.HasKey("SFX"))
				PlayerPrefs.SetInt("SFX",1);
			if(sfxActive == -1)
				sfxActive = PlayerPrefs.GetInt("SFX");
			return (sfxActive == 1);
		}
		set{
			sfxActive = (value)? 1 : 0;
			PlayerPrefs.SetInt("SFX",sfxActive);
		}
	}
	
	/// <summary>
	/// Sizes the clip, timer and flag arrays to soundList; without shouldLoad, clips load on first
	/// Play or GetClip.
	/// </summary>
	public static void Initialize(bool shouldLoad)
	{
		_singleton.soundArray = new AudioClip[soundList.Length];
		_singleton.playTime = new float[soundList.Length];
		_singleton.playing = new bool[soundList.Length];
		
		if(shouldLoad)
		{
			for (int i =0; i < _singleton.soundArray.Length; i++) {
				_singleton.soundArray[i] = Resources.Load(soundList[i]) as AudioClip;
			}
		}
	}
	
	private void OnDestroy() {
		for (int i =0; i < soundArray.Length; i++) {
			soundArray[i] = new Object() as AudioClip;
			soundArray[i] = null;
		}	
	}
	
	/// <summary>
	/// deltaTime is the real time since the last Update; each playing flag clears once its
	/// remaining time reaches zero.
	/// </summary>
	private void Update() {
		deltaTime = Time.realtimeSinceStartup - totalTime;
		
		for (int i =0; i < playing.Length; i++) {
			if(playing[i] == true)
				if((playTime[i]-= deltaTime)<=0)
					playing[i] = false;
		}
		
		totalTime = Time.realtimeSinceStartup;
	}
	
	private void LateUpdate() {
		if(Camera.main)
			transform.position = Camera.main.transform.position;
	}
	
	/// <summary>
	/// A volume of -1 picks the table default. Example: a 2-second clip cannot replay for 1 second.
	/// </summary>
	public static void Play(SFX soundIndex, float volume)
	{
		if(!Active)return;
		
		if(singleton.playing[(int)soundIndex] == true)
			return;
		
		if(!singleton.soundArray[(int)soundIndex])
			singleton.soundArray[(int)soundIndex] = Resources.Load(soundList[(int)soundIndex]) as AudioClip;
		
		singleton.audio.volume = (volume == -1)? Volumes[(int)soundIndex] : volume;
		singleton.audio.pitch = 1;
		singleton.audio.loop = false;
		singleton.audio.clip = singleton.soundArray[(int)soundIndex];
		singleton.audio.Play();
		
		switch(soundIndex)
		{
		case SFX.BUTTON_CLICK:
			break;
		default:
			singleton.playing[(int)soundIndex] = true;
			singleton.playTime[(int)soundIndex] = singleton.soundArray[(int)soundIndex].length * 0.5f;
			break;
		}
	}
	
	public static void Play(SFX soundIndex)
	{
		if(!Active)return;
		
		if(singleton.playing[(int)soundIndex] == true)
			return;
		
		if(!singleton.soundArray[(int)soundIndex])
			singleton.soundArray[(int)soundIndex] = Resources.Load(soundList[(int)soundIndex]) as AudioClip;
		
		singleton.audio.volume = Volumes[(int)soundIndex];
		singleton.audio.pitch = 1;
		singleton.audio.loop = false;
		singleton.audio.clip = singleton.soundArray[(int)soundIndex];
		singleton.audio.Play();
		
		switch(soundIndex)
		{
		case SFX.BUTTON_CLICK:
			break;
		default:
			singleton.playing[(int)soundIndex] = true;
			singleton.playTime[(int)soundIndex] = singleton.soundArray[(int)soundIndex].length * 0.5f;
			break;
		}
	}
	
	/// <summary>
	/// Loops on the caller's AudioSource without checking the playing flag, but still blocks other
	/// plays of the sound for half its length.
	/// </summary>
	public static void Loop(AudioSource audio, SFX soundIndex)
	{
		if(!Active)return;
		
		if(!singleton.soundArray[(int)soundIndex])
			singleton.soundArray[(int)soundIndex] = Resources.Load(soundList[(int)soundIndex]) as AudioClip;
		
		audio.loop = true;
		audio.volume = Volumes[(int)soundIndex];
		audio.clip = singleton.soundArray[(int)soundIndex];
		audio.Play();
		
		singleton.playing[(int)soundIndex] = true;
		singleton.playTime[(int)soundIndex] = singleton.soundArray[(int)soundIndex].length * 0.5f;
	}
	
	public static void Play(AudioSource audio, SFX soundIndex)
	{
		Play(audio,soundIndex, -1, 0, false);
	}
	
	public static void Play(AudioSource audio, SFX soundIndex, float volume)
	{
		Play(audio,soundIndex, volume, 0, false);
	}
	
	public static void Play(SFX soundIndex, float volume, float pitchVariance, bool random)
	{
		Play(singleton.audio,soundIndex,volume, pitchVariance, random);
	}
	
	/// <summary>
	/// Returns when audio is null. Pitch is 1 + pitchVariance, or random between 1 -
	/// pitchVariance/2 and 1 + pitchVariance; for 0.2 that is 0.9 to 1.2.
	/// </summary>
	public static void Play(AudioSource audio, SFX soundIndex, float volume, float pitchVariance, bool random)
	{
		if(!Active || audio == null)return;
		
		if(singleton.playing[(int)soundIndex] == true)
			return;
		
		if(!singleton.soundArray[(int)soundIndex])
			singleton.soundArray[(int)soundIndex] = Resources.Load(soundList[(int)soundIndex]) as AudioClip;
		
		audio.loop = false;
		audio.volume = (volume == -1)? Volumes[(int)soundIndex] : volume;
		audio.clip = singleton.soundArray[(int)soundIndex];
		if(random)
			audio.pitch = 1 + Random.Range(-pitchVariance * 0.5f, pitchVariance);
		else
			audio.pitch = 1 + pitchVariance;
		
		audio.Play();
		
		switch(soundIndex)
		{
		case SFX.BUTTON_CLICK:
			break;
		default:
			singleton.playing[(int)soundIndex] = true;
			singleton.playTime[(int)soundIndex] = singleton.soundArray[(int)soundIndex].length * 0.5f;
			break;
		}
	}
	
	/// <summary>
	/// Returns the cached clip, loading it on first request.
	/// </summary>
	public static AudioClip GetClip(SFX index) {
		
		if(!singleton.soundArray[(int)index])
			singleton.soundArray[(int)index] = Resources.Load(soundList[(int)index]) as AudioClip;
		
		return singleton.soundArray[(int)index];
	}
}
