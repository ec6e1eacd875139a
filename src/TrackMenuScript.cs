/*
 * Drives the track selection menu. Init rebuilds one button per score string under levelList,
 * locks each level according to the scores before it, and wires each click to raise trackSelected
 * with that level's index. Clicks are ignored while the TrackSelector animation is outside its
 * Default state, or when the button is locked. TitleAnimation clears finished and TitleFinished
 * sets it again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TrackMenuScript : MenuScript {
	public delegate void trackSelectedHandler(int idx);
	public event trackSelectedHandler trackSelected;

	public bool finished;
	public GameObject levelButton;
	public GameObject levelList;

	public void Hide(){
		this.gameObject.SetActive (false);
	}

	public void Show(){
		gameObject.SetActive (true);
	}
		

	//is the animater in idle state
	public bool isIdle(){
		if (animator.GetCurrentAnimatorStateInfo (0).IsName ("Default")) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// True only when the TrackSelector child's base layer is in the Default state; click listeners
	/// use it to drop clicks made during that animation.
	/// </summary>
	public bool isReady(){
		if (this.transform.Find("TrackSelector").GetComponent<Animator>().GetCurrentAnimatorStateInfo (0).nameHash == Animator.StringToHash("Base.Default")) {
			return true;
		}
		return false;
	}


	public void fadeinTracks(){
		this.transform.Find("TrackSelector").GetComponent<Animator> ().SetTrigger ("fadein");
	}

	public void TitleAnimation(){
		gameObject.SetActive (true);
		// Needs at least one entry in anibuts, because the last one always gets a separate
		// canvasDisable trigger instead of disable.
		for (int i = 0; i < anibuts.Length-1; i++) {
			anibuts [i].GetComponent<Animator> ().SetTrigger ("disable");
		}
		anibuts [anibuts.Length - 1].GetComponent<Animator> ().SetTrigger ("canvasDisable");
		animator.SetTrigger("show");
		finished = false;
	}

	public void TitleFinished(){
		finished = true;
	}

	public void Init(string[] scores){
		//delete old ones
		float height = 0;
		RectTransform rt = levelList.GetComponent<RectTransform>();
		// Clears the buttons from an earlier Init so that repeated calls don't stack them.
		for (int i=rt.transform.childCount-1; i>=0; i--)
		{
			Destroy(rt.transform.GetChild(i).gameObject);
		}

		//generate the levels
		for (int i = 0; i < scores.Length; i++) {
			//instantiate the button
			GameObject button = Instantiate(levelButton) as GameObject;
			height += button.GetComponent<RectTransform> ().sizeDelta.y;
			button.transform.SetParent (levelList.transform);
			button.transform.localScale = Vector3.one;

			//first is always unlocked
			bool locked = false;
			// Example: scores {"9","",""} unlocks levels 0, 1 and 2, because level 2 has a score
			// two levels back; scores {"","",""} locks levels 1 and 2.
			if (i == 0) {
				locked = false;
			} else if (scores[i-1].Length==0){
				//only previous level has been loaded
				if (i>1 && scores[i-2].Length>0){
					locked = false;
				} else {
					locked = true;
				}
			} else {
				locked = false;				
			}

			button.GetComponent<TrackButtonScript> ().SetLabel (i, i.ToString (),scores[i], locked);

			//copy the index so each listener keeps its own value
			int idx = i;
			button.GetComponent<Button> ().onClick.AddListener (() => {
				// Readiness and lock state are checked when the click happens, not when the
				// listener is added.
				if (trackSelected != null && isReady() && !button.GetComponent<TrackButtonScript>().locked){
					trackSelected(idx);
				}
			});
		}
	}
	
	// Use this for initialization
	void Start () {
		// Sets the inherited animator that isIdle and TitleAnimation read.
		animator = this.GetComponent<Animator> ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}


}
