/*
 * Starts its sphere animation at a random point so mines pulse out of step. Explode plays the
 * sound, and Update deactivates the mine once the sound stops.
 */
using System;
using UnityEngine;

public class Mine : MonoBehaviour {
	AudioSource source;
	bool exploded;

	void Start () {
		source = GetComponent<AudioSource> ();
		transform.Find ("RedSphere").GetComponent<Animator> ().Play ("Mine Animation", -1, UnityEngine.Random.Range (0.0f, 1.0f));
	}

	void Explode() {
		exploded = true;
		source.Play ();
	}

	void Update () {
		if (exploded && !source.isPlaying)
			gameObject.SetActive (false);
	}
}
