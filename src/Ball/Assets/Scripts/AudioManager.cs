/*
 * Keeps one audio object alive across scenes and plays named clips from Resources/Audio on
 * AudioSources attached to itself, reusing idle sources before adding new ones. One source is
 * marked as the background track: mute and reuse skip it, Update eases its pitch toward a target,
 * and FadeBackground makes Update fade it out and stop it. Update also raises fading-in sources to
 * their stored volume.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour 
{
	public static AudioManager instance;
	
	//The music: its pitch eases to the target, checkpoints raise it, a respawn sets it back
	public AudioSource backgroundTrack;
	public float backgroundTrackStartPitch = 1f;
	public float backgroundTrackTargetPitch = 1f;
	public float pitchEase = 2f;
	public float fadeSpeed = 2f;
	
	public bool mute = false;
	
	private List<AudioSource> sources = new List<AudioSource>();
	private Dictionary<AudioSource, float> fadingIn = new Dictionary<AudioSource, float>();
	private bool fadingBackground = false;
	
	void Awake()
	{
		if(instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	//Clips are in Resources/Audio under their names
	public void Play(string name, float volume = 1, float pitch = 1, bool loop = false, bool fadeIn = false, bool backgroundTrack = false)
	{
		// The same music already playing and not fading out is left running instead of restarted.
		if(backgroundTrack && this.backgroundTrack != null && this.backgroundTrack.isPlaying && this.backgroundTrack.clip.name == name && !fadingBackground)
		{
			return;
		}
		// Mute blocks sound effects only; music still starts.
		if(mute && !backgroundTrack)
		{
			return;
		}
		
		AudioClip clip = Resources.Load<AudioClip>("Audio/" + name);
		if(clip == null)
		{
			Debug.LogError("AudioManager: no clip named " + name);
			return;
		}
		
		AudioSource source = GetFreeSource();
		source.clip = clip;
		// A fading source starts at 0 and its target volume is stored for Update to reach.
		source.volume = fadeIn ? 0 : volume;
		source.pitch = pitch;
		source.loop = loop;
		source.mute = false;
		source.Play();
		if(fadeIn)
		{
			fadingIn[source] = volume;
		}
		
		if(backgroundTrack)
		{
			if(this.backgroundTrack != null && this.backgroundTrack != source)
			{
				this.backgroundTrack.Stop();
			}
			this.backgroundTrack = source;
			// The new track's pitch becomes both its start and its target, so no pitch easing
			// carries over from the old track.
			backgroundTrackStartPitch = backgroundTrackTargetPitch = pitch;
			fadingBackground = false;
		}
	}
	
	AudioSource GetFreeSource()
	{
		foreach(AudioSource s in sources)
		{
			// The background track is never handed out again, even once stopped.
			if(!s.isPlaying && s != backgroundTrack)
			{
				return s;
			}
		}
		AudioSource source = gameObject.AddComponent<AudioSource>();
		sources.Add(source);
		return source;
	}
	
	public void StopAll()
	{
		foreach(AudioSource s in sources)
		{
			s.Stop();
		}
		fadingIn.Clear();
		fadingBackground = false;
	}
	
	//Fades the music out before a scene change
	public void FadeBackground()
	{
		fadingBackground = backgroundTrack != null;
	}
	
	void Update()
	{
		foreach(AudioSource s in sources)
		{
			if(s != backgroundTrack)
			{
				s.mute = mute;
			}
		}
		
		// The keys are copied first because entries are removed inside the loop.
		foreach(AudioSource s in new List<AudioSource>(fadingIn.Keys))
		{
			// With fadeSpeed 2 and a 0.02 s frame the volume climbs 0.04 a frame, so reaching 1
			// takes 25 frames.
			s.volume = Mathf.MoveTowards(s.volume, fadingIn[s], Time.deltaTime * fadeSpeed);
			if(s.volume >= fadingIn[s])
			{
				fadingIn.Remove(s);
			}
		}
		
		if(backgroundTrack == null)
		{
			return;
		}
		// Each frame closes a share of the gap equal to deltaTime × pitchEase, 0.04 of it at 0.02
		// s and an ease of 2.
		backgroundTrack.pitch = Mathf.Lerp(backgroundTrack.pitch, backgroundTrackTargetPitch, Time.deltaTime * pitchEase);
		if(fadingBackground)
		{
			backgroundTrack.volume = Mathf.MoveTowards(backgroundTrack.volume, 0, Time.deltaTime * fadeSpeed);
			if(backgroundTrack.volume <= 0)
			{
				// Stopped once silent; the volume stays at 0 until a later Play sets it again.
				backgroundTrack.Stop();
				fadingBackground = false;
			}
		}
	}
}
