/*
 * Plays the game's sounds and the stadium's ambient loop. One instance, made in the lobby, lives on
 * into the game; the sound and ambient switches are static so the option screens can bind to them.
 */
using UnityEngine;

[System.Serializable]
public class AudioManager : MonoBehaviour
{
	public static AudioManager instance;

	public static bool soundEnabled = true;
	public static bool ambientEnabled = true;

	/// <summary>
	/// Loops the current stadium's ambient clip.
	/// </summary>
	public AudioSource ambient;

	public AudioClip soundMetalHit;
	public AudioClip soundBallKick;
	public AudioClip soundFenceHit;
	public AudioClip soundWhistle;
	public AudioClip soundTeleport;
	public AudioClip soundWaterSplash;
	public AudioClip soundOvertime;
	public AudioClip soundWoodFenceHit;
	public AudioClip soundWoodFloorHit;
	public AudioClip soundJingleBells;
	public AudioClip soundCheer;
	public AudioClip soundChatBeep;

	void Awake()
	{
		// A later copy removes itself, like TranslationManager.
		if (instance)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		if (!ambient)
			ambient = gameObject.AddComponent<AudioSource>();
		ambient.loop = true;
	}

	public void PlaySound(AudioClip clip)
	{
		PlaySound(clip, transform.position, 1f);
	}

	public void PlaySound(AudioClip clip, Vector3 position, float volume)
	{
		if (soundEnabled && clip)
			AudioSource.PlayClipAtPoint(clip, position, volume);
	}

	/// <summary>
	/// Restarts the ambient with its current clip, or keeps it silent while ambient is off.
	/// </summary>
	public void PlayAmbient()
	{
		ambient.Stop();
		if (ambientEnabled && ambient.clip)
			ambient.Play();
	}

	public void SetSoundState(bool state)
	{
		soundEnabled = state;
	}

	public void SetAmbientState(bool state)
	{
		ambientEnabled = state;
		if (!state)
			ambient.Stop();
		else if (!ambient.isPlaying)
			PlayAmbient();
	}

	public void SetVolume(float volume)
	{
		AudioListener.volume = volume;
	}
}
