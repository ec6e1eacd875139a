// Stand-in for the Unity engine (UnityEngine): ray casts against mesh colliders, and the bodies, wheels and
// contacts that the host program reports. No dynamics are simulated: bodies move only when code moves them.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		/// <summary>
		/// The nearest hit on the triangles of the active mesh colliders.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit { distance = float.PositiveInfinity };
			foreach (GameObject go in Host.objects)
			{
				MeshCollider c = go.GetComponent<MeshCollider>();
				if (c != null && c.sharedMesh != null && go.activeInHierarchy)
					c.Raycast(origin, direction.normalized, ref hitInfo);
			}
			return hitInfo.collider != null;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public class Collider : Component
	{
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public bool smoothSphereCollisions;

		/// <summary>
		/// Tests the ray in the mesh's own space against the front faces of every submesh.
		/// </summary>
		internal void Raycast(Vector3 origin, Vector3 direction, ref RaycastHit hit)
		{
			Matrix4x4 toWorld = transform.localToWorld, toLocal = toWorld.inverse;
			Vector3 o = toLocal.MultiplyPoint3x4(origin), d = toLocal.MultiplyVector(direction);
			Vector3[] v = sharedMesh.vertices;
			if (!sharedMesh.Crosses(o, d))
				return;
			foreach (int[] triangles in sharedMesh.triangles)
				for (int i = 0; i + 2 < triangles.Length; i += 3)
				{
					Vector3 a = v[triangles[i]], e1 = v[triangles[i + 1]] - a, e2 = v[triangles[i + 2]] - a;
					Vector3 n = Vector3.Cross(e1, e2), p = Vector3.Cross(d, e2), s = o - a, q = Vector3.Cross(s, e1);
					float det = Vector3.Dot(e1, p);
					if (Vector3.Dot(n, d) >= 0f)
						continue;
					float u = Vector3.Dot(s, p) / det, w = Vector3.Dot(d, q) / det, t = Vector3.Dot(e2, q) / det;
					if (u >= 0f && w >= 0f && u + w <= 1f && t >= 0f && t < hit.distance)
						hit = new RaycastHit { point = origin + direction * t, normal = toWorld.MultiplyVector(n).normalized, distance = t, collider = this };
				}
		}
	}

	public class WheelCollider : Collider
	{
		public float radius = 0.5f, suspensionDistance = 0.3f;
		public float motorTorque, brakeTorque;
		/// <summary>
		/// Set by the host, since no wheel is simulated.
		/// </summary>
		public float rpm;

		/// <summary>
		/// Ground within radius plus suspension distance below the wheel.
		/// </summary>
		public bool GetGroundHit(out WheelHit hit)
		{
			RaycastHit ray;
			bool grounded = Physics.Raycast(transform.position, -transform.up, out ray) && ray.distance <= radius + suspensionDistance;
			hit = new WheelHit { point = ray.point, normal = ray.normal, collider = ray.collider };
			return grounded;
		}
	}

	public struct WheelHit
	{
		public Vector3 point, normal;
		public Collider collider;
	}

	public enum ForceMode
	{
		Impulse = 1
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;

		/// <summary>
		/// An impulse on a body of mass 1 changes its velocity at once; the spin it would give is not
		/// simulated.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { velocity += force; }

		public void Sleep() { }
	}

	/// <summary>
	/// Filled in by the host, which reports what the physics engine would.
	/// </summary>
	public class Collision
	{
		public GameObject gameObject;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Mesh : Object
	{
		internal List<int[]> triangles = new List<int[]>();
		internal Vector3 min, max;
		Vector3[] v;

		public Vector3[] vertices
		{
			get => v;
			set
			{
				v = value;
				min = max = v[0];
				foreach (Vector3 p in v)
				{
					min = Vector3.Min(min, p - Vector3.one * 0.001f);
					max = Vector3.Max(max, p + Vector3.one * 0.001f);
				}
			}
		}

		public Vector2[] uv;

		public int subMeshCount
		{
			get => triangles.Count;
			set
			{
				while (triangles.Count < value)
					triangles.Add(new int[0]);
			}
		}

		public void SetTriangles(int[] indices, int submesh) { triangles[submesh] = indices; }
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
		public void Optimize() { }

		/// <summary>
		/// Whether the ray passes through the box around the vertices.
		/// </summary>
		internal bool Crosses(Vector3 o, Vector3 d)
		{
			float near = 0f, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (d[i] == 0f)
				{
					if (o[i] < min[i] || o[i] > max[i])
						return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				near = System.Math.Max(near, System.Math.Min(t1, t2));
				far = System.Math.Min(far, System.Math.Max(t1, t2));
			}
			return near <= far;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}
}
