using UnityEngine;

/// <summary>
/// Keeps the shadow's projector a fixed height above the object that it follows.
/// </summary>
public class ShadowProjector : MonoBehaviour {
	public GameObject toFollow;
	public float height = 5f;

	void Update () {
		if (toFollow != null)
			transform.position = toFollow.transform.position + Vector3.up * height;
	}
}
