/*
 * Runs the in-game scene: the camera follows the player to the right, and fixed sets of
 * backgrounds and pipes are recycled so the course never ends. Each Update moves the camera first,
 * then recycles the leftmost background and pipe once the player is far enough past them. It then
 * awards points when PlayerController writes a new pipe index into Params, and handles Escape and
 * the game-over buttons. Pipes and backgrounds are each kept as a ring of head and tail indexes,
 * and a recycled element is always placed just right of the current tail.
 */
using UnityEngine;
using System.Collections;

public class GameController : MonoBehaviour {
	
	private static float PIPE_DESTROY_X = -175f;
	/// <summary>
	/// Ranges used by randomPos: each new pipe sits 22 to 70 units right of the previous one, at
	/// most 25 above or 35 below it, and its y is clamped to the range -55 to 45.
	/// </summary>
	private static float PIPE_MAX_X_DIST = 70f;
	private static float PIPE_MIN_X_DIST = 22f;
	private static float PIPE_MAX_Y_DIST = 25f;
	private static float PIPE_MIN_Y_DIST = 35f;
	private static float PIPE_MIN_Y_POSSIBLE = -55f;
	private static float PIPE_MAX_Y_POSSIBLE = 45f;
	/// <summary>
	/// Once the player is this far right of the oldest pipe, that pipe is moved ahead of the newest
	/// one.
	/// </summary>
	private static float PIPE_MIN_X_TO_UPDATE = 114f;
	/// <summary>
	/// A background is recycled once the player is 270 past it, and it is placed 265.5 right of the
	/// current last background.
	/// </summary>
	private static float BACKGROUND_DIST_GENERATE = 265.5f;
	private static float BACKGROUND_MIN_TO_GENERATE = 270f;
	
	private float cameraDelta;
	private float springsDelta;
	
	/// <summary>
	/// Ring of ten pipes: headPipe indexes the leftmost, oldest pipe and tailPipe the rightmost,
	/// newest one.
	/// </summary>
	private GameObject[] pipes;
	
	/// <summary>
	/// Same head and tail scheme as the pipes, applied to the backgrounds array.
	/// </summary>
	private int headBackground;
	private int tailBackground;
	private int headPipe;
	private int tailPipe;
	
	public GameObject camera;
	public GameObject player;
	public GameObject scoreText;
	public GameObject firstPipe;
	public GameObject pipePrefab;
	public GameObject[] backgounds;
	
	public GameObject playBt;
	public GameObject homeBt;
	public GameObject rateBt;

	/// <summary>
	/// Resting scales saved in Start so that a pressed button's 1.05 enlargement can be undone on
	/// release.
	/// </summary>
	private Vector3  playScl;
	private Vector3  homeScl;
	private Vector3  rateScl;
	
	/// <summary>
	/// Button under the last press; a release triggers an action only on this same button.
	/// </summary>
	private GameObject selectedObj;
	
	private AudioSource buttonClick;
	
	// Use this for initialization
	void Start () {
		headBackground = 0;
		// The ring starts with the last array element as the rightmost background.
		tailBackground = backgounds.Length - 1;
		headPipe = 0;
		tailPipe = 0;
		
		pipes = new GameObject[10];
		pipes[0] = firstPipe;
		// randomPos places each new pipe relative to pipes[tailPipe], so tailPipe has to advance
		// after each placement to chain the positions.
		for(int i = 1; i < pipes.Length; i ++) {
			Vector3 newPos = randomPos();
			GameObject newPipe = (GameObject) Object.Instantiate(pipePrefab, newPos, pipePrefab.transform.rotation);
			GameObject newPipeTrigger = newPipe.transform.Find("ContactCollider").gameObject;
			// The index is set on the child collider so that the player can report which pipe it
			// landed on.
			PipeController script = (PipeController) newPipeTrigger.GetComponent("PipeController");
			script.setIndex(i);
			pipes[i] = newPipe;
			tailPipe = i;
		}
		
		// Horizontal gap between player and camera, which the camera keeps from then on.
		cameraDelta = player.transform.localPosition.x - camera.transform.localPosition.x;
		
		playScl = playBt.transform.localScale;
		homeScl = homeBt.transform.localScale;
		rateScl = rateBt.transform.localScale;
		
		buttonClick = (AudioSource) GetComponent(typeof(AudioSource));
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Input.GetKeyDown(KeyCode.Escape)) { 
            Application.LoadLevel(0); 
            return;
        } 
		
		// How far the player has moved beyond the starting gap. The camera only ever moves right,
		// so a backward drift leaves it where it is.
		float d = player.transform.localPosition.x - camera.transform.localPosition.x - cameraDelta;
		if(d > 0) {
			camera.transform.Translate(new Vector3(d, 0, 0));
		}
		
		// Only the head is checked, so at most one background and one pipe are recycled per frame.
		if(player.transform.localPosition.x - backgounds[headBackground].transform.localPosition.x >= BACKGROUND_MIN_TO_GENERATE) {
			updateBackground();
		}
		
		if(player.transform.localPosition.x - pipes[headPipe].transform.localPosition.x >= PIPE_MIN_X_TO_UPDATE) {
			updatePipe();
		}
		
		// PlayerController writes currentPipeIndex on landing. The score is awarded once per
		// change, and the new index is then marked as counted.
		if(Params.currentPipeIndex != Params.prePipeIndex) {
			updateScore(getScore());
			Params.prePipeIndex = Params.currentPipeIndex;
		}
		
		// On press, only the first hit tagged GameOverBt is enlarged and remembered.
		if(Input.GetMouseButtonDown(0) ) {
			Vector3 mousePosition = Camera.main.ScreenToWorldPoint( Input.mousePosition);
			RaycastHit2D[] hit2D = Physics2D.RaycastAll(mousePosition, Vector2.zero) ;
			foreach(RaycastHit2D hit in hit2D) {
				if (hit.collider!=null && hit.collider.gameObject.tag == "GameOverBt") {
					GameObject obj = hit.collider.gameObject;
					selectedObj = obj;
					obj.transform.localScale = obj.transform.localScale *  1.05F ;
					return;
				}
			}
			
		 } else if(Input.GetMouseButtonUp(0)) {
			// On release, all three buttons return to their saved scales. An action then runs only
			// if the pointer is released over the same button that was pressed.
			playBt.transform.localScale = playScl;
			homeBt.transform.localScale = homeScl;
			rateBt.transform.localScale = rateScl;

			Vector3 mousePosition = Camera.main.ScreenToWorldPoint( Input.mousePosition);
			RaycastHit2D[] hit2D = Physics2D.RaycastAll(mousePosition, Vector2.zero) ;
			foreach(RaycastHit2D hit in hit2D) {
				if (hit.collider!=null  && hit.collider.gameObject.tag == "GameOverBt") {
					if(hit.collider.gameObject == playBt && selectedObj == playBt) {
						onPlayClick();
					} else if(hit.collider.gameObject == homeBt && selectedObj == homeBt) {
						onHomeClick();
					} else if(hit.collider.gameObject == rateBt && selectedObj == rateBt) {
						onRateClick();
					}
				}
			}
			
		 }
	}
	
	private void onPlayClick() {
		// Score and pipe indexes are cleared before the scene reloads, because Params is static
		// and outlives the scene.
		Params.play(buttonClick);
		Params.resetParams();
		Application.LoadLevel(Application.loadedLevel); 
	}
	
	private void onHomeClick() {
		Params.play(buttonClick);
		Application.LoadLevel(0); 
	}
	
	private void onRateClick() {
		Params.play(buttonClick);
		RateUtils.Rate();
	}
	
	/// <summary>
	/// Reads pipes[tailPipe], so a caller must place the new pipe before advancing tailPipe.
	/// Example: a last pipe at (100, 40) gives x in 122..170 and y in 5..45, with the upper bound
	/// clamped from 65.
	/// </summary>
	private Vector3 randomPos() {
		GameObject lastPipe = pipes[tailPipe];
		float xPos = lastPipe.transform.localPosition.x + Random.Range(PIPE_MIN_X_DIST, PIPE_MAX_X_DIST);
		float maxYPos = Mathf.Min(PIPE_MAX_Y_POSSIBLE, lastPipe.transform.localPosition.y + PIPE_MAX_Y_DIST);
		float minYPos = Mathf.Max(PIPE_MIN_Y_POSSIBLE, lastPipe.transform.localPosition.y - PIPE_MIN_Y_DIST);
		float yPos = Random.Range(minYPos, maxYPos); 
		return new Vector3(xPos, yPos, 0f);
	}
	
	/// <summary>
	/// Steps both indexes forward by one and wraps each to 0 past the array end.
	/// </summary>
	private void updateBackgroundIndex() { 
		headBackground ++;
		tailBackground ++;
		if(headBackground > backgounds.Length - 1) {
			headBackground = 0;
		}
		if(tailBackground > backgounds.Length - 1) {
			tailBackground = 0;
		}
	}
	
	/// <summary>
	/// Moves the leftmost background just right of the rightmost one; advancing the indexes
	/// afterward makes it the new tail.
	/// </summary>
	private void updateBackground() {
		GameObject oldBackground = backgounds[headBackground];
		GameObject newBackground = backgounds[tailBackground];
		oldBackground.transform.localPosition = new Vector3(newBackground.transform.localPosition.x + BACKGROUND_DIST_GENERATE
		, oldBackground.transform.localPosition.y, oldBackground.transform.localPosition.z);
		updateBackgroundIndex();
	}
	
	private void updatePipeIndex() { 
		headPipe ++;
		tailPipe ++;
		if(headPipe > pipes.Length - 1) {
			headPipe = 0;
		}
		if(tailPipe > pipes.Length - 1) {
			tailPipe = 0;
		}
	}
	
	/// <summary>
	/// randomPos must run before the index update so that it chains off the current tail. After the
	/// update, the moved pipe at the old headPipe becomes the new tailPipe. With 10 pipes, head 0
	/// and tail 9 become head 1 and tail 0.
	/// </summary>
	private void updatePipe() {
		GameObject oldPipe = pipes[headPipe];
		oldPipe.transform.localPosition = randomPos();
		updatePipeIndex();
	}
	
	/// <summary>
	/// Counts the pipes advanced around the ring since the last landing. Example: pre 8 and current
	/// 1 give 10 - 8 + 1 = 3, scored as 6. A one-pipe step scores 1, and any longer jump scores
	/// double its length. Update only calls this when the two indexes differ.
	/// </summary>
	private int getScore() {
		int deltaIndex = 0;
		if(Params.currentPipeIndex > Params.prePipeIndex) {
			deltaIndex = Params.currentPipeIndex - Params.prePipeIndex;
		} else {
			deltaIndex = pipes.Length - Params.prePipeIndex + Params.currentPipeIndex;
		}
		if(deltaIndex == 1) {
			return 1;
		}
		return deltaIndex*2;
	}
	
	/// <summary>
	/// Any award above 1 point pops the score text: it jumps to double scale and shrinks back over
	/// half a second.
	/// </summary>
	private void updateScore(int score) {
		Params.score += score;
		scoreText.GetComponent<TextMesh>().text = "" + Params.score;
		if(score > 1) {
			Vector3 oScale = scoreText.transform.localScale;
			Vector3 tScale = new Vector3(oScale.x*2, oScale.y*2, 1);
			StartCoroutine(addScoreEmotion(tScale, oScale, 0.5f));
		}
	}
	
	/// <summary>
	/// Interpolates by the elapsed fraction each frame, then snaps to the end scale because the
	/// last frame usually stops short of it.
	/// </summary>
	IEnumerator addScoreEmotion(Vector3 sScale, Vector3 dScale, float overTime) {
        float startTime = Time.time;
        while(Time.time < startTime + overTime) {
			scoreText.transform.localScale = Vector3.Lerp(sScale, dScale, (Time.time - startTime)/overTime);
            yield return null;
        }
		scoreText.transform.localScale = dScale;
    }
}
