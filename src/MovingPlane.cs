using UnityEngine;

public class MovingPlane : MonoBehaviour {
	Vector3 position;
	Vector3 movedir;
	public float amplitude, phase;

	// Use this for initialization
	void Start () {
		// Captured in Start, after LevelGenerator has applied its offset.
		position = transform.position;
		movedir = transform.rotation * Vector3.right;
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		phase += Time.fixedDeltaTime;
		// Sin(PI * phase) repeats every 2 seconds, swinging the plane by ±amplitude along its
		// right axis.
		transform.position = position + movedir * Mathf.Sin(Mathf.PI * phase) * amplitude;
	}
}
