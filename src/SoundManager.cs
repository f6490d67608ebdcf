/*
 * Lazily created audio singleton that survives scene loads, with one source for music and one for
 * effects. Update keeps music going by picking a random clip from Sounds/Music whenever nothing
 * plays and Options.SoundEffects is on, so music also resumes after a cinematic track ends or is
 * stopped. Effects and cinematic tracks are loaded from Sounds by name on each call.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour 
{

	private static SoundManager instance; 
	/// <summary>
	/// First access builds a GameObject; AddComponent runs Awake immediately, so both sources exist
	/// before the instance is returned.
	/// </summary>
	public static SoundManager inst
	{ 
		get
		{
			if (instance == null) 
			{ 
				GameObject g = new GameObject("SoundManager");
				instance = g.AddComponent<SoundManager>(); 
				DontDestroyOnLoad(g);
			}
			return instance; 
			
		}
	}

	AudioSource MusicSource;
	AudioSource EffectSource;

	AudioClip[] music;

	void Awake()
	{
		MusicSource = gameObject.AddComponent<AudioSource>();
		MusicSource.playOnAwake = false;
		MusicSource.loop = false;
		
		EffectSource = gameObject.AddComponent<AudioSource>();
		EffectSource.playOnAwake = false;
		EffectSource.loop = false;
		
		music = Resources.LoadAll<AudioClip>("Sounds/Music");
	}

	public void StopAll()
	{
		EffectSource.Stop();
		MusicSource.Stop();
	}
	
	void Update()
	{
		if(Options.SoundEffects)
		{
			if(!MusicSource.isPlaying)
			{
				PlayMusic();
			}
		}
	}

	void PlayMusic()
	{
		if(music.Length > 0)
		{
			// Random.Range with ints excludes the maximum, so the index runs from 0 to Length-1.
			MusicSource.clip = music[Random.Range(0, music.Length)];
			MusicSource.Play();
		}
	}
	
	public void Slide(bool on)
	{
		// Only opening plays a sound; closing is silent.
		if(on)
		PlayEffect("slide_on");
	}

	public void PlayCinematicMusic(string name)
	{
		if (!Options.SoundEffects)
			return;

		MusicSource.Stop();
		
		AudioClip clip = Resources.Load("Sounds/"+name, typeof(AudioClip)) as AudioClip;
		if(clip == null)
		{
			Debug.LogWarning("AudioClip not found: " + name);
		}
		else
		{
			MusicSource.clip = clip;
			MusicSource.Play();
		}
	}
	public void StopCinematicMusic()
	{
		MusicSource.Stop();
	}

	public void PlayEffect(string name)
	{
		if (!Options.SoundEffects)
			return;

		AudioClip clip = Resources.Load("Sounds/"+name, typeof(AudioClip)) as AudioClip;
		if(clip == null)
		{
			Debug.LogWarning("AudioClip not found: " + name);
		}
		else
		{
			// PlayOneShot lets effects overlap on their own source without interrupting the music.
			EffectSource.PlayOneShot(clip);
		}
	}
}
