using UnityEngine;

public class DropTester : MonoBehaviour {

    public GameObject toFollow;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
            // Copies the target position every frame while a target is set.
            if(toFollow != null)
            transform.position = toFollow.transform.position;
	}
}
