/*
 * Drives the game through Program's commands and the stub engine, then checks the printed lines,
 * the saved preferences, object positions and Params.score. Most game tests call play to park
 * pipes 1 to 9 far ahead, then use jumpTo to place one pipe where a short jump lands, so each
 * score depends only on the pipe chosen. Output is cleared before lines that must match exactly.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Each test starts the host on a fresh home screen with fresh preferences; the tests share static state, so they run one at a time.
public class GameTests {
	/// <summary>
	/// This collects everything the engine prints, and each printed line ends in a newline that the
	/// assertions match.
	/// </summary>
	StringWriter output = new StringWriter();

	public GameTests() {
		File.Delete(PlayerPrefs.file);
		System.Console.SetOut(output);
		Program.start();
	}

	static Transform find(string name) { return Program.find(name).transform; }

	static GameObject pipe(int index) {
		// Objects with no ContactCollider child give null and are skipped, and First throws if no
		// pipe reports the index.
		return Engine.scene.First(o => o.transform.Find("ContactCollider")?.gameObject.GetComponent<PipeController>().getIndex() == index);
	}

	// Clicks playBt (on the home screen or the game-over panel) and puts the pipes 1 to 9 far ahead,
	// so that nothing but the pipe that a test puts is in reach.
	static void play() {
		Program.command("click playBt");
		for (int i = 1; i < 10; i++) {
			pipe(i).transform.localPosition = new Vector3(1000 + 30 * i, -20, 0);
		}
	}

	static void jumpTo(int index) {
		// The pipe goes 30 to the right of the player, at the first pipe's height. The tests rely
		// on a 0.25 s hold landing there.
		pipe(index).transform.localPosition = new Vector3(find("player").localPosition.x + 30, -20, 0);
		Program.jump(0.25f);
	}

	[Fact]
	public void homePlayLoadsTheGameWithTheScoreReset() {
		// A score left over from before shows that loading the game sets it back to 0.
		Params.score = 5;
		Program.command("click playBt");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(0, Params.score);
	}

	[Fact]
	public void homeSoundIsSavedShownAndSilencesTheClick() {
		Program.command("click soundBt");
		Assert.Equal(0, PlayerPrefs.GetInt("com.zaldano.mrjump.sound"));
		Assert.EndsWith("soundIcon: soundOff\n", output.ToString());
		output.GetStringBuilder().Clear();
		// Both of these clicks come while the sound is off, so neither plays the click.
		Program.command("click rateBt");
		Program.command("click soundBt");
		Assert.DoesNotContain("sound: click", output.ToString());
		Assert.Contains("soundIcon: soundOn", output.ToString());
		Assert.Equal(1, PlayerPrefs.GetInt("com.zaldano.mrjump.sound"));
	}

	[Fact]
	public void rateAndMoreOpenTheMarket() {
		Program.command("click rateBt");
		Program.command("click moreBt");
		Assert.Contains("open: market://search?q=pub:Example%20Studio\n", output.ToString());
		play();
		// With no pipe in reach, the hold ends in a fall and the game-over panel, whose rateBt is
		// clicked next.
		Program.command("hold 0.25");
		output.GetStringBuilder().Clear();
		Program.command("click rateBt");
		Assert.Equal("sound: click\nopen: market://details?id=com.zaldano.mrjump\n", output.ToString());
	}

	[Fact]
	public void escapeQuitsFromHomeAndGoesHomeFromTheGame() {
		Program.command("click playBt");
		Program.command("escape");
		Assert.Equal(0, Application.loadedLevel);
		Assert.False(Engine.quit);
		Program.command("escape");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void theGameLaysOutPipesAndScrollsWithThePlayer() {
		Program.command("click playBt");
		for (int i = 1; i < 10; i++) {
			Vector3 before = pipe(i - 1).transform.localPosition, at = pipe(i).transform.localPosition;
			Assert.InRange(at.x - before.x, 22, 70);
			Assert.InRange(at.y - before.y, -35, 25);
		}
		var player = find("player");
		var firstPipe = pipe(0).transform;
		player.localPosition.x = firstPipe.localPosition.x + 114;
		Engine.Frame();
		Assert.Equal(114, find("camera").localPosition.x, 3);
		// Pipe 0 has moved on to lie past pipe 9.
		Assert.InRange(firstPipe.localPosition.x - pipe(9).transform.localPosition.x, 22, 70);
		player.localPosition.x = 0;
		Engine.Frame();
		Assert.Equal(114, find("camera").localPosition.x, 3);
		player.localPosition.x = 270;
		Engine.Frame();
		var backgrounds = Engine.scene.Where(o => o.tag == "Background").Select(o => o.transform.localPosition.x).ToList();
		// At player x 270, the tile at 0 moves to 531 + 265.5 = 796.5, past the last tile.
		Assert.Equal(new[] { 796.5f, 265.5f, 531f }, backgrounds);
	}

	[Fact]
	public void holdingCompressesTheSpringAndALongerHoldJumpsFaster() {
		play();
		var springs = find("springs");
		var mario = find("mario");
		Input.mouse = true;
		Engine.Frame();
		Engine.Frame();
		Assert.InRange(springs.localScale.x, 6, 6.9f);
		Assert.InRange(mario.localPosition.y, 1.5f, 2.1f);
		Input.mouse = false;
		Engine.Frame();
		var body = find("player").rigidbody2D;
		var shortJump = body.velocity;
		// The jump leaves at a fixed slope of 3 up for each 1 forward.
		Assert.Equal(3, shortJump.y / shortJump.x, 3);
		Assert.Contains("sound: jump", output.ToString());
		Program.command("wait 1");
		Input.mouse = true;
		Program.command("wait 0.2");
		Input.mouse = false;
		Engine.Frame();
		Assert.True(body.velocity.x > shortJump.x);
	}

	[Fact]
	public void landingScoresOneForTheNextPipeAndTwiceTheCountPastSeveral() {
		play();
		jumpTo(1);
		Assert.Equal(1, Params.score);
		// A 0 s hop lands on the same pipe and scores nothing.
		Program.jump(0);
		Assert.Equal(1, Params.score);
		jumpTo(3);
		// Landing on pipe 3 passes two pipes, giving 1 + 2 × 2 = 5, and the score text grows to
		// scale 2 for a second.
		Assert.Equal(5, Params.score);
		Assert.Equal(2, find("scoreText").localScale.x);
		Program.command("wait 1");
		Assert.Equal(1, find("scoreText").localScale.x);
		jumpTo(9);
		// Going from pipe 3 to pipe 9 passes six, giving 5 + 2 × 6 = 17. After pipe 9 the next is
		// pipe 0, which scores 1.
		Assert.Equal(17, Params.score);
		jumpTo(0);
		Assert.Equal(18, Params.score);
		Assert.EndsWith("sound: stand\nscoreText: 18\n", output.ToString());
	}

	[Fact]
	public void aFallShowsTheGameOverPanelAndSavesOnlyABeatenBest() {
		play();
		jumpTo(1);
		Program.command("hold 0.25");
		Assert.NotNull(Program.find("dizziness"));
		Assert.Equal(0, find("gameOver").localPosition.x);
		Assert.Contains("score: 1\nbest: 1\ngameOver: shown\n", output.ToString());
		Assert.Equal(1, PlayerPrefs.GetInt("com.zaldano.mrjump.best"));
		play();
		// The file is deleted after the new level has started. So the best of 1 still shown did
		// not come from the file, and the missing key shows that a score of 0 saved nothing.
		File.Delete(PlayerPrefs.file);
		Program.command("hold 0.25");
		Assert.Contains("score: 0\nbest: 1\n", output.ToString());
		Assert.False(PlayerPrefs.HasKey("com.zaldano.mrjump.best"));
	}

	[Fact]
	public void gameOverButtonsPlayAgainAndGoHome() {
		play();
		jumpTo(1);
		Program.command("hold 0.25");
		// Pressing on playBt and releasing on homeBt triggers neither, so the panel stays.
		Program.command("click playBt homeBt");
		Assert.NotNull(Program.find("gameOver"));
		play();
		Assert.Equal(0, Params.score);
		Assert.Null(Program.find("gameOver"));
		Program.command("hold 0.25");
		Program.command("click homeBt");
		Assert.Equal(0, Application.loadedLevel);
	}
}
