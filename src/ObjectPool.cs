using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns copies of a prefab, reusing a pooled copy that is no longer active.
/// </summary>
public static class ObjectPool {
	static Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>> ();

	public static void CreatePool (this GameObject prefab) {
		if (!pools.ContainsKey (prefab))
			pools[prefab] = new List<GameObject> ();
	}

	public static GameObject Spawn (this GameObject prefab, Vector3 position) {
		return prefab.Spawn (position, Quaternion.identity);
	}

	public static GameObject Spawn (this GameObject prefab, Vector3 position, Quaternion rotation) {
		List<GameObject> pool = pools[prefab];
		// Destroyed copies, such as those parented to a cleared level, equal null.
		pool.RemoveAll (copy => copy == null);
		GameObject obj = pool.Find (copy => !copy.activeSelf);
		if (obj == null) {
			obj = Object.Instantiate (prefab, position, rotation) as GameObject;
			pool.Add (obj);
		} else {
			obj.transform.position = position;
			obj.transform.rotation = rotation;
			obj.SetActive (true);
		}
		return obj;
	}
}
