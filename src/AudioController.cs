/*
 * Plays named sound effects: a name is found in clipNames and its index picks the clip, the volume
 * and the AudioSource built in Awake, so the three inspector arrays must line up entry for entry.
 */
using UnityEngine;

public class AudioController : Singleton<AudioController>
{
	
	public bool turnOff;
	public string[] clipNames;
	public AudioClip[] clips;
	public float[] volume;
	private AudioSource[] sources;

	protected AudioController(){}

	void Awake()
	{
		// When turnOff is set no sources are made, and Play returns before reading them.
		if(turnOff == true) return;
		sources = new AudioSource[clips.Length];
		for(int i = 0; i < clips.Length; i++)
		{
			sources[i] = gameObject.AddComponent<AudioSource>();
			sources[i].clip = clips[i];
			sources[i].volume = volume[i];
		}
	}
	
	public void Play(string clip){
		if(turnOff == true) return;
		for(int i =0; i < clipNames.Length; i++)
		{
			if(clip == clipNames[i])
			{
				sources[i].Play();
				break;
			}
		}
	}

	public AudioClip GetClip(string clip){
		for(int i =0; i < clipNames.Length; i++)
		{
			if(clip == clipNames[i])
			{
				return clips[i];
			}
		}
		return null;
	}

	public float GetVolume(string clip){
		for(int i =0; i < clipNames.Length; i++)
		{
			if(clip == clipNames[i])
			{
				return volume[i];
			}
		}
		return 0f;
	}
}
