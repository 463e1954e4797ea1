// Stand-in for the Unity player and the game's two scenes: lays out level 0 (home) and level 1 (the game)
// in code, with blank placeholders for the art, and turns typed commands into mouse and key input.
using System;
using System.Linq;
using UnityEngine;

public static class Program {
	/// <summary>
	/// With a parent, the object leaves Engine.scene and is reached only through that parent. A
	/// collider is added only for a positive width, so a width of 0 means nothing to click or land
	/// on.
	/// </summary>
	static GameObject put(string name, float x, float y, GameObject parent = null, float width = 0, float height = 0, string tag = "Untagged") {
		var o = new GameObject(name) { tag = tag };
		o.transform.localPosition = new Vector3(x, y, 0);
		if (parent != null) {
			o.transform.parent = parent.transform;
		}
		if (width > 0) {
			o.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
		}
		return o;
	}

	/// <summary>
	/// The sound icon is a child of soundBt at (0, 0), so it sits at soundBt's world position (-20,
	/// 0).
	/// </summary>
	static void home() {
		put("camera", 0, 0).AddComponent<Camera>();
		var o = put("home", 0, 0);
		o.AddComponent<AudioSource>().clip = "click";
		var home = o.AddComponent<HomeController>();
		home.playBt = put("playBt", 0, 20, null, 30, 10);
		home.soundBt = put("soundBt", -20, 0, null, 10, 10);
		home.rateBt = put("rateBt", 0, 0, null, 10, 10);
		home.moreBt = put("moreBt", 20, 0, null, 10, 10);
		home.soundIcon = put("soundIcon", 0, 0, home.soundBt);
		home.soundIcon.AddComponent<SpriteRenderer>();
		home.soundOn = new Sprite { name = "soundOn" };
		home.soundOff = new Sprite { name = "soundOff" };
	}

	static GameObject pipe(float x, float y) {
		var pipe = put("pipe", x, y);
		// The pipe root has no collider. The player lands on this child, whose top is 1 above the
		// pipe's y.
		put("ContactCollider", 0, 0, pipe, 12, 2, "PipeContact").AddComponent<PipeController>();
		return pipe;
	}

	static void game() {
		var camera = put("camera", 0, 0);
		camera.AddComponent<Camera>();
		var o = put("game", 0, 0);
		o.AddComponent<AudioSource>().clip = "click";
		var game = o.AddComponent<GameController>();
		game.camera = camera;
		game.scoreText = put("scoreText", 0, 60, camera);
		game.scoreText.AddComponent<TextMesh>();
		game.firstPipe = pipe(-60, -20);
		game.pipePrefab = pipe(0, 0);
		// Out of the scene, the prefab gets no Start or Update, and find misses it.
		Engine.scene.Remove(game.pipePrefab);
		// Tiles 265.5 apart and 266 wide overlap by 0.5, and each top is at -95 + 5 = -90.
		game.backgounds = new[] { 0f, 265.5f, 531f }.Select(x => put("background", x, -95, null, 266, 10, "Background")).ToArray();

		// From rest, a hold of 0 s jumps about 6 along x, one of 0.75 s about 133.
		var player = game.player = put("player", -60, -13, null, 8, 10);
		// The player's bottom starts at -13 - 5 = -18 and the first pipe's top is at -20 + 1 =
		// -19, so it drops 1 onto that pipe. Gravity takes 9.81 × 25 / 60 ≈ 4.09 off the vertical
		// speed each frame.
		var body = player.AddComponent<Rigidbody2D>();
		body.mass = 1;
		body.gravityScale = 25;
		foreach (var clip in new[] { "jump", "stand", "failed" }) {
			player.AddComponent<AudioSource>().clip = clip;
		}
		var controller = player.AddComponent<PlayerController>();
		controller.springs = put("springs", 0, -3, player);
		controller.springs.transform.localScale = new Vector3(7, 1, 1);
		controller.mario = put("mario", 0, 2.14f, player);
		controller.dizziness = put("dizziness", 0, 5, player);
		controller.dizziness.SetActive(false);

		// While hidden, the panel also hides its buttons from find, so click reports them as not
		// on screen until the panel is shown.
		var panel = controller.gameOverObj = put("gameOver", 200, 0, camera);
		controller.scoreText = put("score", 0, 20, panel);
		controller.scoreText.AddComponent<TextMesh>();
		controller.bestText = put("best", 0, 10, panel);
		controller.bestText.AddComponent<TextMesh>();
		game.playBt = put("playBt", -20, -20, panel, 10, 10, "GameOverBt");
		game.homeBt = put("homeBt", 0, -20, panel, 10, 10, "GameOverBt");
		game.rateBt = put("rateBt", 20, -20, panel, 10, 10, "GameOverBt");
		panel.SetActive(false);
	}

	public static void start() {
		Engine.levels = new Action[] { home, game };
		// LoadLevel only records the request. The first frame builds home at its end, and the
		// second runs Start and Update.
		Application.LoadLevel(0);
		run(2 / 60f);
	}

	public static GameObject find(string name) { return Engine.objects().FirstOrDefault(o => o.name == name); }

	static void run(float seconds) {
		// Only whole frames run: 0.5 s runs 30, 1/60 s runs 1, and 0 runs none.
		for (int i = 0; i < Math.Round(seconds * 60); i++) {
			Engine.Frame();
		}
	}

	static void press(GameObject o, bool held) {
		Vector3 at = o.transform.position, eye = Camera.main.transform.position;
		// The mouse position is the offset from the camera, which the stub's ScreenToWorldPoint
		// adds back, so the click lands on the object itself.
		Input.mousePosition = new Vector3(at.x - eye.x, at.y - eye.y, 0);
		Input.mouse = held;
		Engine.Frame();
	}

	// Holds the button where no button is, releases it, and runs on until the player is at rest.
	public static void jump(float seconds) {
		Input.mousePosition = new Vector3(0, 1000, 0);
		Input.mouse = true;
		// At least one held frame runs, so a hold of 0 still gives a button-down and then a
		// button-up.
		run(Math.Max(seconds, 1 / 60f));
		Input.mouse = false;
		Engine.Frame();
		var body = find("player")?.GetComponent<Rigidbody2D>();
		// The wait is at most 600 frames (10 s), and with no player it ends at once.
		for (int i = 0; body != null && i < 600 && (body.velocity.x != 0 || body.velocity.y != 0); i++) {
			Engine.Frame();
		}
	}

	public static void command(string line) {
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return;
		}
		if (words[0] == "click" && words.Length > 1) {
			var name = words.Length > 2 ? words[2] : words[1];
			// Both objects are looked up before either frame, so an object that the press shows
			// cannot be the release target.
			GameObject pressed = find(words[1]), released = find(name);
			if (pressed == null || released == null) {
				Console.WriteLine((pressed == null ? words[1] : name) + " is not on screen");
				return;
			}
			press(pressed, true);
			press(released, false);
			run(0.5f);
		} else if (words[0] == "hold" && words.Length > 1) {
			jump(float.Parse(words[1]));
			run(0.5f);
		} else if (words[0] == "wait" && words.Length > 1) {
			run(float.Parse(words[1]));
		} else if (words[0] == "escape") {
			// Input.roll clears the key after the first frame, so only that frame sees Escape.
			Input.key = KeyCode.Escape;
			run(0.5f);
		} else if (words[0] == "look") {
			foreach (var o in Engine.scene.Where(o => o.activeSelf)) {
				Console.WriteLine(o.name + " " + o.transform.localPosition.x.ToString("0.#") + " " + o.transform.localPosition.y.ToString("0.#"));
			}
		} else {
			Console.WriteLine("commands: click NAME [OTHER], hold SECONDS, wait SECONDS, escape, look");
		}
	}

	static void Main() {
		start();
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			command(line);
		}
	}
}
