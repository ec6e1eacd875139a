using UnityEngine;

public class MenuScript : MonoBehaviour {
	protected Animator animator;

	//array of buttons
	public GameObject[] anibuts;
	private int flashIndex;
	private float flashCounter;

	public void disable(){
		this.gameObject.SetActive (false);
	}

	public void FadeIn(){
		gameObject.SetActive (true);
		animator.SetBool ("fadein", true);
	}

	public void Fadeout(){
		gameObject.SetActive (true);
		animator.SetBool ("fadein", false);
	}
		

	public void Activate(){
		gameObject.SetActive (true);
		FlashAll ();
	}

	public void Deactivate(){
		animator.SetBool ("active", false);
	}

	//set this menu to the same position as the passed in menu
	public void SetPosition(MenuScript s){
		this.GetComponent<RectTransform> ().localPosition = s.GetComponent<RectTransform> ().localPosition;
	}


	//flash buttons one at a time from top to bottom
	public void FlashAll(){
		//disable all buttons
		for (int i = 0; i < anibuts.Length; i++) {
			anibuts [i].GetComponent<Animator> ().SetTrigger ("disable");
		}

		// Button 0 flashes right away below, so the timer picks up from button 1.
		flashIndex = 1;
		flashCounter = 0;

		//flash the first button, the rest follow on a timer
		if (anibuts.Length > 0) {
			FlashButton (0);
		}
	}

	//flash a button to a timer
	public void FlashButton(int i){
		anibuts[i].GetComponent<Animator>().SetTrigger ("flashButton");
	}

	//flash a button manually
	public void Flash(int i){
		anibuts[i].GetComponent<Animator>().SetTrigger ("flash");
	}

	// Use this for initialization
	protected void Start () {
		animator = transform.GetComponent<Animator> ();
		gameObject.SetActive (false);
		// Start at the end so Update stays idle until FlashAll restarts the sequence.
		flashIndex = anibuts.Length;
	}
	
	// Update is called once per frame
	void Update () {
		//automate flashing sequence
		if (flashIndex < anibuts.Length) {
			// Unscaled time keeps the sequence running while Time.timeScale is 0.
			flashCounter += Time.unscaledDeltaTime;
			// One button every 0.1 s, so with five buttons the last flashes about 0.4 s after the
			// first.
			if (flashCounter > 0.1f) {
				FlashButton (flashIndex);
				flashCounter = 0;
				flashIndex +=1;
			}
		}
	}
}
