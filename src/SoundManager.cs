using UnityEngine;

/// <summary>
/// Sits on the main camera: the looping music and the one-shot sounds.
/// </summary>
public class SoundManager : MonoBehaviour {
	public enum Sound {
		countdown,
		countdownfin
	}

	public AudioClip music;
	// One clip per Sound, in the order of the enum.
	public AudioClip[] sounds;
	AudioSource musicSource;
	AudioSource soundSource;

	// Ready in Awake, because GameState.Start already plays the music.
	void Awake () {
		musicSource = gameObject.AddComponent<AudioSource> ();
		musicSource.clip = music;
		musicSource.loop = true;
		soundSource = gameObject.AddComponent<AudioSource> ();
	}

	public void PlayMusic () {
		musicSource.Play ();
	}

	public void StopMusic () {
		musicSource.Stop ();
	}

	public bool IsMusicPlaying () {
		return musicSource.isPlaying;
	}

	public void play (Sound sound) {
		soundSource.PlayOneShot (sounds[(int)sound], 1f);
	}
}
