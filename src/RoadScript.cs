using UnityEngine;

/// <summary>
/// The component on every road piece; its flags say what the piece does to the ball.
/// </summary>
public class RoadScript : MonoBehaviour {
	[System.Flags]
	public enum Type {
		None = 0,
		// Motor torque while the ball is on this piece ('^' in a track).
		Boost = 1
	}

	public Type flags;
}
