/*
 * Builds a table of road-piece meshes keyed by single characters, then turns a track string into a
 * chain of scene objects. Awake must run first, because it fills the static block table that
 * InitLevel reads. InitLevel walks the string once. It collects each digit run into a number for
 * the next command and keeps a running matrix for the end of the last road piece. Each road
 * character creates Road with its block's mesh at that matrix, then multiplies the matrix by the
 * block's exit transform, so the pieces join end to end. Obstacles, moving planes and the finish
 * line are placed in that same running frame and parented under this object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelGenerator : MonoBehaviour {
	public GameObject Road;
	public float minimumY;
	public Texture checkered;
	public Texture arrowUp;
	public GameObject finishLine;
	public GameObject barrel;
	public GameObject light;
	public GameObject mine;
	public GameObject speedcube;
	public GameObject movingPlane;
	/// <summary>
	/// Saved in Awake so that each InitLevel can undo the rotations that the track string adds to
	/// the light.
	/// </summary>
	Quaternion lightDefaultRotation;
	public Vector2[] points;

	void Awake () {
		// Each block is generated once and registered under its character; a later Add with the
		// same character would replace it. For the X and YZ generators, the second number is the
		// bend radius, and a negative angle bends the other way.
		Block block = new Block ();
		block.Straight ();
		block.Add ('|');
		block = new Block ();
		block.VertexRotateX (22f, 50f);
		block.Add ('d');
		block = new Block ();
		block.VertexRotateX (22f, 150f);
		block.Add ('D');
		block = new Block ();
		block.VertexRotateX (-22f, 50f);
		block.Add ('u');
		block = new Block ();
		block.VertexRotateX (-22f, 150f);
		block.Add ('U');
		block = new Block ();
		block.VertexRotateZ (11f, 5f);
		block.Add (')');
		block = new Block ();
		block.VertexRotateZ (-11f, 5f);
		block.Add ('(');
		block = new Block ();
		block.VertexRotateYZ (22.5f, 100f, 0f, 0f);
		block.Add ('/');
		block = new Block ();
		block.VertexRotateYZ (22.5f, 100f, -22.5f, 0f);
		block.Add ('R');
		block = new Block ();
		block.iVertexRotateYZ (22.5f, 100f, -22.5f, 0f);
		block.Add ('r');
		block = new Block ();
		block.VertexRotateYZ (-22.5f, 100f, 0f, 0f);
		block.Add ('\\');
		block = new Block ();
		block.VertexRotateYZ (-22.5f, 100f, 22.5f, 0f);
		block.Add ('L');
		block = new Block ();
		block.iVertexRotateYZ (-22.5f, 100f, 22.5f, 0f);
		block.Add ('l');
		block = new Block ();
		block.VertexRotateYZ (90f, 5f, 0f, 0f);
		block.Add ('x');
		block = new Block ();
		block.VertexRotateYZ (-90f, 5f, 0f, 0f);
		block.Add ('z');
		block = new Block ();
		block.VertexRotateYZ (-22.5f, 50f, 0f, 0f);
		block.Add ('<');
		block = new Block ();
		block.VertexRotateYZ (22.5f, 50f, 0f, 0f);
		block.Add ('>');
		block = new Block ();
		block.VertexHole ();
		block.Add ('o');
		lightDefaultRotation = light.transform.rotation;
	}

	public void clear () {
		foreach (Transform child in transform) {
			// Destroy only takes effect at the end of the frame, so the old pieces still exist
			// while InitLevel builds the new level in the same call.
			Destroy (child.gameObject);
		}
	}

	public void InitLevel (string track) {
		float value = 0f;
		float amplitude = 0f;
		float phase = 0f;
		clear ();
		GameObject current = null;
		Matrix4x4 matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one);
		Vector3 position = Vector3.zero;
		light.transform.rotation = lightDefaultRotation;
		minimumY = 0f;
		bool negative = false;
		bool readingNumber = false;
		// A number stays in value until the next digit run starts, so every later command that
		// reads it uses it again; in "3mm" both mines sit 3 units to the right.
		foreach (char ch in track) {
			if (ch >= '0' && ch <= '9') {
				if (!readingNumber)
					value = 0f;
				value = value * 10f + (ch - '0');
				readingNumber = true;
				continue;
			}
			// A '-' only takes effect when the digit run after it ends: "-4b" sets negative, reads
			// 4, and on 'b' turns value into -4, which puts the barrel 4 units left of the track
			// center.
			if (readingNumber) {
				if (negative)
					value = -value;
				negative = false;
			}
			readingNumber = false;
			switch (ch) {
			// 'A' breaks instead of continuing, so it also reaches the block lookup, which finds
			// no block for it and moves on.
			case 'A':
				amplitude = value;
				break;
			case 'P':
				// The phase is written in degrees and stored in radians; both A and P stay in
				// effect for later M commands.
				phase = Mathf.Deg2Rad * value;
				continue;
			case 'M': {
				// Objects spawn at the origin with the running rotation. They are then moved to
				// the running frame's point, shifted sideways by value along its local x axis.
				current = Instantiate (movingPlane, Vector3.zero, MathUtils.MatrixToQuaternion (matrix)) as GameObject;
				MovingPlane plane = current.GetComponent<MovingPlane> ();
				plane.phase = phase;
				plane.amplitude = amplitude;
				current.transform.position += matrix.MultiplyPoint3x4 (Vector3.right * value);
				current.transform.parent = transform;
				continue;
			}
			case 'm':
				current = Instantiate (mine, Vector3.zero, MathUtils.MatrixToQuaternion (matrix)) as GameObject;
				current.transform.position += matrix.MultiplyPoint3x4 (Vector3.right * value);
				current.transform.parent = transform;
				continue;
			case 'C':
				current = Instantiate (speedcube, Vector3.zero, MathUtils.MatrixToQuaternion (matrix)) as GameObject;
				current.transform.position += matrix.MultiplyPoint3x4 (Vector3.right * value);
				current.transform.parent = transform;
				continue;
			case 'å':
				// Rotations add up over the 'å' commands in one level, which is why InitLevel
				// resets the light first.
				light.transform.Rotate (Vector3.up * value);
				continue;
			case '-':
				negative = true;
				continue;
			case '^':
				// '^' and 'c' restyle whichever object was created last, which need not be a road
				// piece.
				if (current != null) {
					current.renderer.material.mainTexture = arrowUp;
					current.GetComponent<RoadScript> ().flags |= RoadScript.Type.Boost;
				}
				continue;
			case 'c':
				if (current != null)
					current.renderer.material.mainTexture = checkered;
				continue;
			case 'F':
				// The finish line uses the running position directly, with no sideways shift.
				current = Instantiate (finishLine, position, MathUtils.MatrixToQuaternion (matrix)) as GameObject;
				current.transform.parent = transform;
				continue;
			case 'b':
				current = Instantiate (barrel, Vector3.zero, MathUtils.MatrixToQuaternion (matrix)) as GameObject;
				current.transform.position += matrix.MultiplyPoint3x4 (Vector3.right * value);
				current.transform.parent = transform;
				foreach (Transform part in current.transform) {
					// Each part is put to sleep so the barrel starts at rest.
					part.rigidbody.Sleep ();
				}
				continue;
			default:
				break;
			}
			Block block = Block.Get (ch);
			if (block == null)
				continue;
			current = Instantiate (Road, position, MathUtils.MatrixToQuaternion (matrix)) as GameObject;
			current.transform.parent = transform;
			current.GetComponent<MeshFilter> ().mesh = block.mesh;
			MeshCollider meshCollider = current.GetComponent<MeshCollider> ();
			meshCollider.sharedMesh = block.mesh;
			meshCollider.smoothSphereCollisions = true;
			// The exit transform is in the piece's local frame, so multiplying on the right chains
			// the pieces: after two straight pieces the matrix translates by (0, 0, 20).
			matrix *= block.nextm;
			position = matrix.MultiplyPoint3x4 (Vector3.zero);
			// minimumY follows ten units below the lowest piece end seen so far; a piece ending at
			// y = -30 sets it to -40.
			if (position.y - 10f < minimumY)
				minimumY = position.y - 10f;
		}
	}

	/// <summary>
	/// Holds one generated road mesh and the transform from its start to its end, plus a static
	/// table of every registered block.
	/// </summary>
	private class Block {
		/// <summary>
		/// Takes grid coordinates across (x) and along (y) the piece, each from 0 to 1, and returns
		/// the frame that places that point; ok false leaves the vertex out of every triangle.
		/// </summary>
		private delegate Matrix4x4 matrixDelegate (float x, float y, out bool ok);

		/// <summary>
		/// With 21 vertices each way the mesh is a 20 by 20 quad grid; bw and bh are the piece's
		/// width and length in world units.
		/// </summary>
		private static readonly int vw = 21;
		private static readonly int vh = 21;
		private static readonly int bw = 10;
		private static readonly int bh = 10;
		private static Dictionary<char, Block> blocks = new Dictionary<char, Block> ();

		public Mesh mesh;
		public Matrix4x4 nextm;

		public Block () {
			mesh = new Mesh ();
			nextm = new Matrix4x4 ();
			// The default exit is a straight 10-unit step, matching bh; GenerateMesh replaces it.
			nextm.SetTRS (new Vector3 (0f, 0f, 10f), Quaternion.identity, Vector3.one);
		}

		public void Add (char c) {
			mesh.RecalculateNormals ();
			mesh.RecalculateBounds ();
			mesh.Optimize ();
			blocks[c] = this;
		}

		public static Block Get (char c) {
			Block block;
			if (blocks.TryGetValue (c, out block))
				return block;
			return null;
		}

		/// <summary>
		/// Eases turns in and out with a sigmoid centered at 0.5 and steepness 10, clamped so both
		/// ends are exact. For f = 0.2 it gives 1/(1+e^3) ≈ 0.047; without the clamp, f = 0 would
		/// give about 0.0067 instead of 0.
		/// </summary>
		float logisticf (float f) {
			if (f < 0.01)
				return 0f;
			if (f > 0.99)
				return 1f;
			return 1f / (1f + Mathf.Exp (-(f * 10f - 5f)));
		}

		void GenerateMesh (matrixDelegate mdel) {
			Vector2[] uv = new Vector2[vh * vw];
			Vector3[] vertices = new Vector3[vh * vw];
			bool[] valid = new bool[vh * vw];
			bool ok;
			for (int row = 0; row < vh; row++) {
				for (int col = 0; col < vw; col++) {
					int index = row * vw + col;
					float x = (float)col / (vw - 1);
					float y = (float)row / (vh - 1);
					// The grid point lies on the local x axis from -5 to 5, so the delegate's
					// matrix alone decides where each row goes.
					vertices[index] = mdel (x, y, out ok).MultiplyPoint3x4 (new Vector3 ((x - 0.5f) * bw, 0f, 0f));
					valid[index] = ok;
					uv[index] = new Vector2 (x, y);
				}
			}
			int[] top = new int[(vw - 1) * (vh - 1) * 2 * 3];
			int[] bottom = new int[(vw - 1) * (vh - 1) * 2 * 3];
			int t = 0;
			for (int row = 0; row < vh - 1; row++) {
				for (int col = 0; col < vw - 1; col++) {
					int i00 = row * vw + col;
					int i10 = (row + 1) * vw + col;
					int i01 = row * vw + (col + 1);
					int i11 = (row + 1) * vw + (col + 1);
					// Each quad splits into two triangles, and each triangle is kept only if all
					// three corners are valid; this is how VertexHole cuts its opening. The bottom
					// copy swaps two indices to reverse the winding, so the underside is drawn
					// too.
					if (valid[i00] && valid[i10] && valid[i01]) {
						top[t] = i00;
						top[t + 1] = i10;
						top[t + 2] = i01;
						bottom[t] = top[t];
						bottom[t + 1] = top[t + 2];
						bottom[t + 2] = top[t + 1];
						t += 3;
					}
					if (valid[i11] && valid[i01] && valid[i10]) {
						top[t] = i11;
						top[t + 1] = i01;
						top[t + 2] = i10;
						bottom[t] = top[t];
						bottom[t + 1] = top[t + 2];
						bottom[t + 2] = top[t + 1];
						t += 3;
					}
				}
			}
			// The exit frame is the delegate's frame at the middle of the far edge, so the next
			// piece starts where this one ends.
			nextm = mdel (0.5f, 1f, out ok);
			mesh.vertices = vertices;
			// Two submeshes let the top and the underside use separate materials.
			mesh.subMeshCount = 2;
			mesh.SetTriangles (top, 0);
			mesh.SetTriangles (bottom, 1);
			mesh.uv = uv;
		}

		public void Straight () {
			Matrix4x4 m = new Matrix4x4 ();
			GenerateMesh ((float x, float y, out bool ok) => {
				m.SetTRS (new Vector3 (0f, 0f, y * bh), Quaternion.identity, Vector3.one);
				ok = true;
				return m;
			});
		}

		public void VertexRotateZ (float zr, float dy) {
			Matrix4x4 mr = new Matrix4x4 ();
			GenerateMesh ((float x, float y, out bool ok) => {
				// Rows move forward in a straight line and roll about z by y*zr, so ')' ends
				// banked 11 degrees after 10 units.
				mr.SetTRS (new Vector3 (0f, 0f, y * bh), Quaternion.Euler (new Vector3 (0f, 0f, y * zr)), Vector3.one);
				ok = true;
				return mr;
			});
		}

		public void VertexHole () {
			Matrix4x4 mr = new Matrix4x4 ();
			GenerateMesh ((float x, float y, out bool ok) => {
				float dx = x - 0.5f;
				float dz = y - 0.5f;
				// The distance from the grid center is square-rooted, so the 0.3 cutoff removes
				// points closer than 0.09. The clamp at 0.5 flattens every point farther out than
				// 0.25.
				float dist = Mathf.Pow (Mathf.Sqrt (dx * dx + dz * dz), 0.5f);
				if (dist < 0.3f) {
					ok = false;
					return Matrix4x4.zero;
				}
				if (dist > 0.5f)
					dist = 0.5f;
				// A height of 2 - 1/dist is 0 at the clamp and about -1.33 at the hole's edge,
				// which forms a dip. At the middle of the far edge dist ≈ 0.71, which the clamp
				// cuts to 0.5, so the exit is a plain 10-unit step.
				mr.SetTRS (new Vector3 (0f, 2f - 1f / dist, y * bh), Quaternion.identity, Vector3.one);
				ok = true;
				return mr;
			});
		}

		/// <summary>
		/// Rows come only from rotating the start line about an x-axis pivot at y = -r, which makes
		/// the piece an arc of radius r; the sign flip puts the pivot on the other side for
		/// negative angles. For 'd', 22 degrees at radius 50 ends near z 18.7, y -3.6.
		/// </summary>
		public void VertexRotateX (float xr, float r) {
			Matrix4x4 trm = new Matrix4x4 ();
			Matrix4x4 mr = new Matrix4x4 ();
			if (xr < 0f)
				r = -r;
			GenerateMesh ((float x, float y, out bool ok) => {
				trm.SetTRS (new Vector3 (0f, r, 0f), Quaternion.identity, Vector3.one);
				mr.SetTRS (Vector3.zero, Quaternion.Euler (new Vector3 (y * xr, 0f, 0f)), Vector3.one);
				ok = true;
				return trm.inverse * mr * trm;
			});
		}

		/// <summary>
		/// Builds a flat arc about a vertical pivot at x = -r (after the sign flip), eased by
		/// logisticf. An eased roll of up to z degrees is applied to each row before the turn. For
		/// '/' (22.5 degrees, radius 100) the end sits near x 7.6, z 38.3.
		/// </summary>
		public void VertexRotateYZ (float yr, float r, float z, float dy) {
			Matrix4x4 m = new Matrix4x4 ();
			Matrix4x4 trm = new Matrix4x4 ();
			Matrix4x4 mr = new Matrix4x4 ();
			if (yr > 0f)
				r = -r;
			GenerateMesh ((float x, float y, out bool ok) => {
				float f = logisticf (y);
				m.SetTRS (Vector3.zero, Quaternion.Euler (new Vector3 (0f, 0f, f * z)), Vector3.one);
				trm.SetTRS (new Vector3 (r, 0f, 0f), Quaternion.identity, Vector3.one);
				mr.SetTRS (Vector3.zero, Quaternion.Euler (new Vector3 (0f, f * yr, 0f)), Vector3.one);
				ok = true;
				return trm.inverse * mr * trm * m;
			});
		}

		/// <summary>
		/// Makes the same turn, but with a straight ramp instead of easing. The roll is applied
		/// after the turn as its inverse, so each swept row, including the exit frame, is rolled
		/// about the block's starting z axis.
		/// </summary>
		public void iVertexRotateYZ (float yr, float r, float z, float dy) {
			Matrix4x4 m = new Matrix4x4 ();
			Matrix4x4 trm = new Matrix4x4 ();
			Matrix4x4 mr = new Matrix4x4 ();
			if (yr > 0f)
				r = -r;
			GenerateMesh ((float x, float y, out bool ok) => {
				m.SetTRS (Vector3.zero, Quaternion.Euler (new Vector3 (0f, 0f, y * z)), Vector3.one);
				trm.SetTRS (new Vector3 (r, 0f, 0f), Quaternion.identity, Vector3.one);
				mr.SetTRS (Vector3.zero, Quaternion.Euler (new Vector3 (0f, y * yr, 0f)), Vector3.one);
				ok = true;
				return m.inverse * trm.inverse * mr * trm;
			});
		}
	}
}
