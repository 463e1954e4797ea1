/*
 * Runs the title screen. On start it loads the saved best score and sound setting into Params and
 * shows the matching sound icon. A press enlarges the first collider under the pointer and
 * remembers it. A release restores the four buttons' saved scales and acts only when the pointer
 * is released over that same button. Escape quits the application.
 */
using UnityEngine;

public class HomeController : MonoBehaviour {
	
	public GameObject playBt;
	public GameObject soundBt;
	public GameObject rateBt;
	public GameObject moreBt;
	public GameObject soundIcon;
	
	private Vector3  playScl;
	private Vector3  soundScl;
	private Vector3  rateScl;
	private Vector3  moreScl;
	
	private GameObject selectedObj;
	private AudioSource buttonClick;
	
	public Sprite soundOff;
	public Sprite soundOn;
	
	void Start () {
		Application.targetFrameRate = 60;
		
		playScl = playBt.transform.localScale;
		soundScl = soundBt.transform.localScale;
		rateScl = rateBt.transform.localScale;
		moreScl = moreBt.transform.localScale;
		
		buttonClick = (AudioSource) GetComponent(typeof(AudioSource));
		
		// Loads persisted values into the static Params before updateSoundButton reads
		// Params.sound.
		Params.getBestScore();
		Params.getSoundSettings();
		updateSoundButton();
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Input.GetKeyDown(KeyCode.Escape)) { 
            Application.Quit(); 
            return;
        } 
		
		if(Input.GetMouseButtonDown(0) ) {
			Vector3 mousePosition = Camera.main.ScreenToWorldPoint( Input.mousePosition);
			RaycastHit2D[] hit2D = Physics2D.RaycastAll(mousePosition, Vector2.zero) ;
			foreach(RaycastHit2D hit in hit2D) {
				// Unlike the game screen, any collider counts here, not just tagged ones, and only
				// the first hit is taken.
				if (hit.collider!=null ) {
					GameObject obj = hit.collider.gameObject;
					selectedObj = obj;
					obj.transform.localScale = obj.transform.localScale *  1.05F ;
					return;
				}
			}
			
		 } else if(Input.GetMouseButtonUp(0)) {
			playBt.transform.localScale = playScl;
			soundBt.transform.localScale = soundScl;
			rateBt.transform.localScale = rateScl;
			moreBt.transform.localScale = moreScl;

			Vector3 mousePosition = Camera.main.ScreenToWorldPoint( Input.mousePosition);
			RaycastHit2D[] hit2D = Physics2D.RaycastAll(mousePosition, Vector2.zero) ;
			foreach(RaycastHit2D hit in hit2D) {
				if (hit.collider!=null ) {
					if(hit.collider.gameObject == playBt && selectedObj == playBt) {
						onPlayClick();
					} else if(hit.collider.gameObject == soundBt && selectedObj == soundBt) {
						onSoundClick();
					} else if(hit.collider.gameObject == rateBt && selectedObj == rateBt) {
						onRateClick();
					} else if(hit.collider.gameObject == moreBt && selectedObj == moreBt) {
						onMoreClick();
					}
				}
			}
		 }
	}
	
	private void onPlayClick() {
		// Clears score and pipe indexes so the game scene starts fresh; scene 0 is the one
		// GameController's home button returns to.
		Params.resetParams();
		Params.play(buttonClick);
		Application.LoadLevel(1); 
	}
	
	private void onSoundClick() {
		// The click sound follows the setting as it was before the toggle, so turning sound on is
		// silent and turning it off still clicks.
		Params.play(buttonClick);
		Params.sound = !Params.sound;
		Params.saveSoundSettings();
		updateSoundButton();
	}
	
	private void onRateClick() {
		Params.play(buttonClick);
		RateUtils.Rate();
	}
	
	private void onMoreClick() {
		Params.play(buttonClick);
		RateUtils.OtherGames();
	}
	
	private void updateSoundButton() {
		Sprite sp = Params.sound ? soundOn : soundOff;
		soundIcon.GetComponent<SpriteRenderer>().sprite = sp;
	}
}
