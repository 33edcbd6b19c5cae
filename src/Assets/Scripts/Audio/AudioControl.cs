/*
 * Lazily created singleton around MasterAudio. On first use it creates the MasterAudio prefab from
 * Resources if the scene has none, then mutes or unmutes the Music and Sounds buses from the saved
 * Options. The mute methods flip the saved option and then reapply the bus state. The music
 * methods stop the Music bus and start a track only when it differs from the one recorded as
 * playing.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class AudioControl
{
	static AudioControl instance;

	public static AudioControl GetInstance()
	{
		if(instance == null)
			instance = new AudioControl();
		return instance;
	}	

	/// <summary>
	/// Name of the last track started, so a repeat request doesn't restart it.
	/// </summary>
	string currentMusic;

	public AudioControl()
	{
		if(Object.FindObjectOfType(typeof(DarkTonic.MasterAudio.MasterAudio)) == null)
		{
			GameObject.Instantiate(Resources.Load("Audio/MasterAudio"));
		}

		SetMusicState();
		SetSoundState();
	}

	internal void MuteMusic()
	{
		Options.SetMusic(!Options.data.music);
		SetMusicState();	
	}

	internal void MuteSound()
	{
		Options.SetSound(!Options.data.sound);
		SetSoundState();
	}

	internal void PlayMainMenuMusic()
	{
		if(currentMusic != "Music_Chapter1_Love")
		{
			MasterAudio.StopBus("Music");
			MasterAudio.PlaySound("Music_Chapter1_Love");
			currentMusic = "Music_Chapter1_Love";
		}
		
	}

	internal void PlayLevelMusic()
	{
		if(currentMusic != "Music_Chapter1_Love")
		{
			MasterAudio.StopBus("Music");
			MasterAudio.PlaySound("Music_Chapter1_Love");
			currentMusic = "Music_Chapter1_Love";
		}
	}

	internal PlaySoundResult PlaySound(string _name)
	{
		// Returns null and plays nothing for a null or empty name, or while sound is off.
		if(_name != null && _name != "" && Options.data.sound)
			return MasterAudio.PlaySound(_name);
		return null;
	}

	static void SetMusicState()
	{
		Debug.Log(Options.data.music);
		if (Options.data.music)
			MasterAudio.UnmuteBus("Music");
		else
			MasterAudio.MuteBus("Music");
	}

	static void SetSoundState()
	{
		if (Options.data.sound)
			MasterAudio.UnmuteBus("Sounds");
		else
			MasterAudio.MuteBus("Sounds");
	}
}
