/*
 * Extracts the rotation of a transform matrix as a quaternion, which orients the objects spawned
 * along the track. The upper 3x3 must be a pure rotation. When the trace is not positive, the
 * largest diagonal entry picks the branch, so the square root and the divisor stay large.
 */
using UnityEngine;

/*
 * This stuff might better be in a different class
 * But I'm too lazy to change all the references!
 */
public class MathUtils : MonoBehaviour {

	public static Quaternion MatrixToQuaternion(Matrix4x4 m) {
		Quaternion q;
		q = new Quaternion ();
		float trace = m[0,0] + m[1,1] + m[2,2];
		// The identity matrix gives trace 3, s = 0.25 and w = 1, with x, y and z all 0.
		if (trace > 0)
		{
			float s = 0.5f / Mathf.Sqrt(trace + 1.0f);
			q.w = 0.25f / s;
			q.x = (m[2,1] - m[1,2]) * s;
			q.y = (m[0,2] - m[2,0]) * s;
			q.z = (m[1,0] - m[0,1]) * s;
		}
		else
		{
			if (m[0,0] > m[1,1] && m[0,0] > m[2,2])
			{
				float s = 2.0f * Mathf.Sqrt(1.0f + m[0,0] - m[1,1] - m[2,2]);	
				q.w = (m[2,1] - m[1,2]) / s;
				q.x = 0.25f * s;
				q.y = (m[0,1] + m[1,0]) / s;
				q.z = (m[0,2] + m[2,0]) / s;
			}
			else if (m[1,1] > m[2,2])
			{
				float s = 2.0f * Mathf.Sqrt(1.0f + m[1,1] - m[0,0] - m[2,2]);	
				q.w = (m[0,2] - m[2,0]) / s;
				q.x = (m[0,1] + m[1,0]) / s;
				q.y = 0.25f * s;
				q.z = (m[1,2] + m[2,1]) / s;
			}
			else
			{
				float s = 2.0f * Mathf.Sqrt(1.0f + m[2,2] - m[0,0] - m[1,1]);
				q.w = (m[1,0] - m[0,1]) / s;
				q.x = (m[0,2] + m[2,0]) / s;
				q.y = (m[1,2] + m[2,1]) / s;
				q.z = 0.25f * s;
			}
		}
		return q;
	}
}
