using UnityEngine;
using UnityEngine.UI;

public class TrackButtonScript : MonoBehaviour {
	public bool locked;
	private int index;

	//set the track index
	public void SetLabel(int idx, string title, string time, bool isLocked){
		// Kept public because the click handler reads it to ignore locked tracks.
		locked = isLocked;
		index = idx;
		transform.FindChild ("Locked").gameObject.SetActive(locked);

		// A locked track shows only its lock, with no title or time.
		if (locked) {
			title = string.Empty;
			time = string.Empty;
		}
		
		transform.FindChild ("Text").GetComponent<Text> ().text = title;
		transform.FindChild ("Time").GetComponent<Text> ().text = time;
	}

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}
}
