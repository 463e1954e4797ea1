/*
 * Drives the jumping character. While it stands on a pipe, holding the button squeezes the spring
 * and lowers the sprite in step with hold time. Releasing pushes the body up and right with a
 * force that grows with that time. Landing on a pipe contact stops the body, publishes the pipe's
 * index to Params for scoring and plays a spring bounce. Touching the background ends the game,
 * updates the best score and slides in the game-over panel.
 */
using UnityEngine;
using System.Collections;

public class PlayerController : MonoBehaviour {
	
	/// <summary>
	/// Hold time is capped at 0.75 s; the force is 3000 plus up to 11000 more at full hold.
	/// </summary>
	private static float MAX_HOLD_TIME = 0.75f;
	private static float DEFAULT_F = 3000;
	private static float ADD_F = 11000;
	
	private static float SPRING_MAX_X_SCALE = 7f;
	private static float SPRING_MIN_X_SCALE = 0.7f;
	/// <summary>
	/// Each DELTA equals MAX minus MIN, so a ratio from 0 to 1 sweeps the spring width from 7 to
	/// 0.7 and the sprite y from 2.14 to -1.01.
	/// </summary>
	private static float SPRING_DELTA_X_SCALE = 6.3f;
	
	private static float PLAYER_MAX_Y_POS = 2.14f;
	private static float PLAYER_MIN_Y_POS = -1.01f;
	private static float PLAYER_DELTA_Y_POS = 3.15f;
	
	private static float PLAYER_DIED_Y_POS = -1.77f;
	
	private float holdTime;
	private Vector3 direction;
	private bool firstTime;
	private bool isStand;
	
	public GameObject springs;
	public GameObject mario;
	public GameObject dizziness;
	public GameObject gameOverObj;
	
	private AudioSource jumpSound;
	private AudioSource standSound;
	private AudioSource failedSound;
	
	public GameObject scoreText;
	public GameObject bestText;
	
	// Use this for initialization
	void Start () {
		Application.targetFrameRate = 60;
		
		firstTime = true;
		// (1, 3) normalized, so the jump goes three times as far up as forward.
		direction = new Vector2(1f, 3f); 
		direction.Normalize();
		
		// Expects at least three AudioSources on this object, in jump, stand, failed order.
		AudioSource[] audios = GetComponents<AudioSource>();
		jumpSound = audios[0];
		standSound = audios[1];
		failedSound = audios[2];
	}
	
	// Update is called once per frame
	void Update () {
		
		if(isStand) {
			if(Input.GetMouseButton(0) ) {
				if(holdTime < MAX_HOLD_TIME) {
					// Example: holding for 0.375 s gives ratio 0.5, a spring width of 3.85 and a
					// sprite y of 0.565.
					float ratio = holdTime/MAX_HOLD_TIME;
					springs.transform.localScale = new Vector3(SPRING_MAX_X_SCALE - ratio * SPRING_DELTA_X_SCALE, springs.transform.localScale.y, springs.transform.localScale.z);
					mario.transform.localPosition = new Vector3(mario.transform.localPosition.x, PLAYER_MAX_Y_POS - ratio * PLAYER_DELTA_Y_POS, mario.transform.localPosition.z);
					holdTime += Time.deltaTime;
				} else {
					// Clamped so that the force and the squeeze stop growing past full hold.
					holdTime = MAX_HOLD_TIME;
				}
			} else if(Input.GetMouseButtonUp(0)) {
				// A full hold gives 3000 + 11000 = 14000; a barely held tap gives about 3000.
				float d = ADD_F * holdTime/MAX_HOLD_TIME;
				rigidbody2D.AddForce(direction*(DEFAULT_F + d), ForceMode2D.Force);
				
				Params.play(jumpSound);
				
				holdTime = 0;
				mario.transform.localPosition = new Vector3(mario.transform.localPosition.x, PLAYER_MAX_Y_POS, mario.transform.localPosition.z);
				springs.transform.localScale = new Vector3(SPRING_MAX_X_SCALE, springs.transform.localScale.y, springs.transform.localScale.z);
				
				// No further charging happens until the next pipe contact sets isStand again.
				isStand = false;
			}
		}
		
	}
	
	void OnCollisionEnter2D(Collision2D other) {
		if(other.transform.tag == "PipeContact") {
			isStand = true;
			// Velocity is zeroed so the landing leaves no drift before the next jump.
			rigidbody2D.velocity = Vector2.zero;
			PipeController script = (PipeController) other.gameObject.GetComponent(typeof(PipeController));
			Params.currentPipeIndex = script.getIndex();
			
			// The first landing is silent; every later landing plays the stand sound.
			if(firstTime) {
				firstTime = false;
			} else {
				Params.play(standSound);
			}
			
			startSpringEmotion();
		} else if(other.transform.tag == "Background") {
			mario.transform.localPosition = new Vector3(mario.transform.localPosition.x, PLAYER_DIED_Y_POS, mario.transform.localPosition.z);
			dizziness.SetActive(true);
			
			Params.play(failedSound);
			
			startGameOverEmotion();
		}
	}
	
	/// <summary>
	/// The bounce starts squeezed to width 3.5 and springs back to 7.
	/// </summary>
	private void startSpringEmotion() {
		Vector3 targetScale = new Vector3(3.5f, springs.transform.localScale.y, springs.transform.localScale.z);
		Vector3 oldScale = new Vector3(SPRING_MAX_X_SCALE, springs.transform.localScale.y, springs.transform.localScale.z);
		springs.transform.localScale = targetScale;
		
		StartCoroutine(springEmotion(targetScale, oldScale, 0.4f));
	}
	
	IEnumerator springEmotion(Vector3 sScale, Vector3 dScale, float overTime) {
        float startTime = Time.time;
        while(Time.time < startTime + overTime) {
			springs.transform.localScale = Vector3.Lerp(sScale, dScale, (Time.time - startTime)/overTime);
			// Mirrors the charge mapping: width 3.5 gives ratio 0.5, so the sprite starts at 0.565
			// and rises to 2.14 as the width reaches 7.
			float ratio = 1f - springs.transform.localScale.x/dScale.x;
			mario.transform.localPosition = new Vector3(mario.transform.localPosition.x, PLAYER_MAX_Y_POS - ratio * PLAYER_DELTA_Y_POS, mario.transform.localPosition.z);
            yield return null;
        }
		springs.transform.localScale = dScale;
		mario.transform.localPosition = new Vector3(mario.transform.localPosition.x, PLAYER_MAX_Y_POS, mario.transform.localPosition.z);
    }
	
	/// <summary>
	/// The best score is saved only when it is beaten.
	/// </summary>
	private void startGameOverEmotion() {
		scoreText.GetComponent<TextMesh>().text = "" + Params.score;
		
		if(Params.best < Params.score) {
			Params.best = Params.score;
			Params.saveBestScore();
		}
		
		bestText.GetComponent<TextMesh>().text = "" + Params.best;
		
		gameOverObj.SetActive(true);
		Vector3 targetPos = gameOverObj.transform.localPosition;
		// The panel slides from where the scene placed it to x 0 over 0.3 s, keeping its y and z.
		Vector3 oldPos = new Vector3(0, targetPos.y, targetPos.z);
		
		StartCoroutine(gameOverEmotion(targetPos, oldPos, 0.3f));
	}
	
	IEnumerator gameOverEmotion(Vector3 sPos, Vector3 dPos, float overTime) {
        float startTime = Time.time;
        while(Time.time < startTime + overTime) {
			gameOverObj.transform.localPosition = Vector3.Lerp(sPos, dPos, (Time.time - startTime)/overTime);
            yield return null;
        }
		gameOverObj.transform.localPosition = dPos;
    }
}
