/*
 * Drives the example game end to end through Game: each test builds a Game, feeds it text commands
 * with Run, advances time with Wait, then checks scene objects, stored preferences and the
 * captured console log. The constructor gives every test instance its own PLAYERPREFS_FILE path
 * and redirects Console output into a StringWriter, which LastLine and LastBanner read back.
 * Dispose removes that file afterwards. Playing and Finish wrap the usual sequences of starting
 * track 0 past its countdown and of reaching the finish line.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's scene and clock are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scene through its own commands.
/// </summary>
public class GameTests : IDisposable
{
	/// <summary>
	/// A new Guid per test instance keeps preference files apart. Tests that write this file before
	/// constructing a Game use it to seed the stored preferences.
	/// </summary>
	readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
	readonly StringWriter output = new StringWriter();

	public GameTests()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
		// This must happen before any Game is built, because the banner test expects the very
		// first lines printed to be banner events.
		Console.SetOut(output);
	}

	/// <summary>
	/// File.Delete does not throw when the file was never created, so tests that never touch
	/// preferences need no guard.
	/// </summary>
	public void Dispose() { File.Delete(prefs); }

	/// <summary>
	/// The 3.2 seconds covers the countdown. Right after "track 0" the time scale is 0, and after
	/// this wait it is 1 with all four countdown sounds played.
	/// </summary>
	static Game Playing()
	{
		Game game = new Game();
		game.Run("track 0");
		game.Wait(3.2f);
		return game;
	}

	/// <summary>
	/// The wait covers the countdown after a start, restart or next, plus the extra driving time.
	/// That extra time is what makes a run slower than the stored best. The final 1.6 seconds lets
	/// the finished menu appear.
	/// </summary>
	static void Finish(Game game, float seconds)
	{
		game.Wait(3.2f + seconds);
		game.Run("hit Finish");
		game.Wait(1.6f);
	}

	/// <summary>
	/// Turns each track button under levelList into "label|best time|open or locked". For example,
	/// track 0 with a stored 12345 gives "0|12:34|open".
	/// </summary>
	static string[] Tracks(Game game) => game.trackMenu.levelList.transform.Cast<Transform>().Select(b => b.Find("Text").GetComponent<Text>().text + "|" +
		b.Find("Time").GetComponent<Text>().text + "|" + (b.GetComponent<TrackButtonScript>().locked ? "locked" : "open")).ToArray();

	/// <summary>
	/// Positions come out of matrix products, so exact equality would fail on rounding; 0.01 units
	/// is the tolerance.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);

	/// <summary>
	/// Last throws InvalidOperationException if no banner line was printed, so this also asserts
	/// that one exists.
	/// </summary>
	string LastBanner() => output.ToString().Split('\n').Last(l => l.StartsWith("banner: "));

	/// <summary>
	/// Trimming first drops the trailing newline, so the last element is the last printed line
	/// rather than an empty string.
	/// </summary>
	string LastLine() => output.ToString().Trim().Split('\n').Last();

	[Fact]
	public void StartClearsThePreferencesOfAnotherVersionAndShowsTheTrackList()
	{
		// The stored Version 2 differs from the 1 asserted below. So the best time saved under
		// "000" is expected to be discarded, leaving track 0 without a time.
		File.WriteAllLines(prefs, new[] { "Version=2", "000=5000" });
		Game game = new Game();
		Assert.True(game.trackMenu.gameObject.activeSelf);
		// Locked tracks show an empty label as well as no time.
		Assert.Equal(new[] { "0||open", "||locked", "||locked", "||locked" }, Tracks(game));
		Assert.Equal(1, PlayerPrefs.GetInt("Version", -1));
	}

	[Fact]
	public void TrackListShowsBestTimesAndOpensATrackWhenOneOfTheTwoBeforeHasATime()
	{
		File.WriteAllLines(prefs, new[] { "Version=1", "000=12345" });
		// Track 0's 12345 reads as 12:34, the thousands being seconds and the next two digits
		// hundredths. Tracks 1 and 2 each have timed track 0 within the two before them. Track 3
		// has only the untimed tracks 1 and 2, so it stays locked.
		Assert.Equal(new[] { "0|12:34|open", "1||open", "2||open", "||locked" }, Tracks(new Game()));
	}

	[Fact]
	public void ChoosingATrackBuildsItPutsTheBallOnTheRoadAndCountsDownToPlay()
	{
		Game game = new Game();
		// Track 3 is locked in fresh preferences, so choosing it leaves the menu up.
		game.Run("track 3");
		Assert.True(game.trackMenu.gameObject.activeSelf);
		game.Run("track 0");
		Assert.False(game.trackMenu.gameObject.activeSelf);
		Assert.Equal(10, game.level.transform.childCount);
		Near(new Vector3(0, 1.1f, 15), game.Ball.transform.position);
		// The shadow is expected exactly five units above the ball.
		Near(new Vector3(0, 6.1f, 15), GameObject.Find("Shadow").transform.position);
		Assert.Equal(0f, Time.timeScale);
		game.Wait(3.2f);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(game.countdownText.gameObject.activeSelf);
		string sounds = string.Join(",", output.ToString().Split('\n').Where(l => l.StartsWith("sound: countdown")));
		Assert.Equal("sound: countdown at volume 1.00,sound: countdown at volume 1.00,sound: countdown at volume 1.00,sound: countdownfin at volume 1.00", sounds);
		// A track button pressed during play is refused, and the state is logged.
		game.trackMenu.levelList.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
		Assert.Contains("wrong state for level:PLAYING", output.ToString());
	}

	[Fact]
	public void SteeringTurnsAHundredDegreesASecondSlowerAboveAHundredRpmDownToThreeTenths()
	{
		Game game = Playing();
		game.Run("left on");
		game.Wait(0.5f);
		game.Run("left off");
		// Half a second of "left" turning 50 degrees gives the base rate of 100 degrees a second.
		Assert.Equal(-50f, game.Heading, 0);
		// The expected turns fit a factor of 100/rpm above 100 rpm, floored at 0.3. At 200 rpm it
		// turns 50 degrees; at 1000 rpm it would turn 10 but is held at 30.
		float[] turned = new[] { "0", "200", "1000" }.Select(rpm =>
		{
			float before = game.Heading;
			game.Run("rpm " + rpm);
			game.Run("hold d");
			game.Wait(1f);
			game.Run("release d");
			return game.Heading - before;
		}).ToArray();
		// Rounding absorbs the part of a frame by which the one-second hold over- or undershoots.
		Assert.Equal(new[] { 100f, 50f, 30f }, turned.Select(t => (float)Math.Round(t)));
	}

	[Fact]
	public void PauseAndResumeByButtonAndEscape()
	{
		Game game = Playing();
		game.Run("click pause");
		string time = game.timeText.text;
		game.Wait(1f);
		Assert.True(game.pauseMenu.gameObject.activeSelf);
		// The time text must not advance while paused.
		Assert.Equal(time, game.timeText.text);
		game.Run("click resume");
		Assert.False(game.pauseMenu.gameObject.activeSelf);
		Assert.NotEqual(time, game.timeText.text);
		game.Run("key escape");
		Assert.True(game.pauseMenu.gameObject.activeSelf);
		// Escape toggles, so a second press resumes. The time scale must be back at 1 afterwards.
		game.Run("key escape");
		Assert.False(game.pauseMenu.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void OffTheRoadTheGameIsOverAfterASecondThenRestartAndExit()
	{
		Game game = Playing();
		// Raising the ball above the start point for 1.5 seconds must not end the game.
		game.Run("move 0 10 25");
		game.Wait(1.5f);
		Assert.False(game.gameOverMenu.gameObject.activeSelf);
		game.Run("move 100 1.1 0");
		// Off the road, the menu must be absent at 0.9 seconds and present by 1.2. This pins the
		// delay to about one second.
		game.Wait(0.9f);
		Assert.False(game.gameOverMenu.gameObject.activeSelf);
		game.Wait(0.3f);
		Assert.True(game.gameOverMenu.gameObject.activeSelf);
		game.Run("click restart");
		Near(new Vector3(0, 1.1f, 15), game.Ball.transform.position);
		Assert.True(game.countdownText.gameObject.activeSelf);
		game.Run("click exit");
		// During the restart countdown no exit button is on screen, so the command is refused.
		// Exiting instead goes through pause after the countdown ends.
		Assert.Equal("no such button on screen", LastLine());
		game.Wait(3.2f);
		game.Run("click pause");
		game.Run("click exit");
		Assert.True(game.trackMenu.gameObject.activeSelf);
		Assert.Equal(0, game.level.transform.childCount);
		Assert.Null(game.Ball);
	}

	[Fact]
	public void FinishSavesANewBestShowsTheGapOfASlowerTimeAndOffersNextOnlyWhenThereIsANextTrack()
	{
		Game game = new Game();
		game.Run("track 0");
		Finish(game, 0f);
		Assert.True(game.finishedMenu.gameObject.activeSelf);
		Assert.Equal("New Highscore!", game.highScoreText.text);
		int best = PlayerPrefs.GetInt("000", -1);
		// The best is shown as seconds:hundredths, the same format the track list uses.
		Assert.Equal(string.Format("{0}:{1:00}", best / 1000, best / 10 % 100), game.scoreText.text);
		game.Run("click restart");
		// Driving 64 frames longer than the best shows the gap "+1:06".
		Finish(game, 64 * Game.FrameTime);
		Assert.Equal("+1:06", game.highScoreText.text);
		game.Run("click restart");
		// Repeating the best time prints only "+" and leaves the stored best unchanged.
		Finish(game, 0f);
		Assert.Equal("+", game.highScoreText.text);
		Assert.Equal(best, PlayerPrefs.GetInt("000", -1));
		// Next is offered on tracks 0 to 2. After track 3, the last, its button is hidden.
		for (int track = 1; track <= 3; track++)
		{
			Assert.True(game.finishedMenu.transform.Find("NextButton").gameObject.activeSelf);
			game.Run("click next");
			Finish(game, 0f);
		}
		Assert.True(PlayerPrefs.GetInt("003", -1) > 0);
		Assert.False(game.finishedMenu.transform.Find("NextButton").gameObject.activeSelf);
	}

	[Fact]
	public void MusicToggleSwitchesTheMusicAndIsRemembered()
	{
		Game game = new Game();
		game.Run("click music");
		Assert.Equal("sound stopped: music", LastLine());
		// A new Game reads the remembered setting: the first child of the toggle is hidden and the
		// second shown.
		game = new Game();
		Assert.False(game.musicToggle.transform.GetChild(0).gameObject.activeSelf);
		Assert.True(game.musicToggle.transform.GetChild(1).gameObject.activeSelf);
		game.Run("click music");
		Assert.Equal("sound: music", LastLine());
		Assert.True(game.musicToggle.transform.GetChild(0).gameObject.activeSelf);
	}

	[Fact]
	public void BannerIsHiddenInPlayAndShownWhenPlayStops()
	{
		Game game = new Game();
		// The banner is made, requested and hidden as soon as the Game starts. It is shown only
		// when play stops.
		Assert.StartsWith("banner: created at the Bottom\nbanner: ad requested\nbanner: hidden", output.ToString());
		game.Run("track 0");
		game.Wait(3.2f);
		Assert.Equal("banner: hidden", LastBanner());
		game.Run("click pause");
		Assert.Equal("banner: shown", LastBanner());
		game.Run("click resume");
		Assert.Equal("banner: hidden", LastBanner());
		game.Run("hit Finish");
		game.Wait(1.6f);
		Assert.Equal("banner: shown", LastBanner());
	}

	[Fact]
	public void LevelReadsNumbersAndPlacesObjectsAlongTheFramesRightAxis()
	{
		Game game = new Game();
		// Each placed object is expected at the following child's position, moved along that
		// child's right axis by its number. The bare second "m" is expected at -3, the same as the
		// first.
		game.level.InitLevel("|/-3m|m|12C|");
		Transform[] parts = game.level.transform.Cast<Transform>().ToArray();
		Near(parts[3].position + parts[3].rotation * Vector3.right * -3, parts[2].position);
		Near(parts[5].position + parts[5].rotation * Vector3.right * -3, parts[4].position);
		Near(parts[7].position + parts[7].rotation * Vector3.right * 12, parts[6].position);
	}

	[Fact]
	public void EachPieceBeginsWhereTheLastEnds()
	{
		Game game = new Game();
		game.level.InitLevel("|/x|");
		Transform[] pieces = game.level.transform.Cast<Transform>().ToArray();
		for (int i = 0; i < 3; i++)
		{
			// Taking 21 vertices per row, index 20*21+10 is row 20, column 10, the middle of the
			// far edge. The next piece must start exactly there.
			Vector3 farEdge = pieces[i].GetComponent<MeshFilter>().mesh.vertices[20 * 21 + 10];
			Near(pieces[i].position + pieces[i].rotation * farEdge, pieces[i + 1].position);
		}
		// "/" is expected to bend the road 22.5 degrees and "x" 90 degrees.
		Assert.Equal(22.5f, Mathf.Acos(Vector3.Dot(pieces[1].forward, pieces[2].forward)) * Mathf.Rad2Deg, 2);
		Assert.Equal(90f, Mathf.Acos(Vector3.Dot(pieces[2].forward, pieces[3].forward)) * Mathf.Rad2Deg, 2);
		game.level.InitLevel("d||");
		Transform last = game.level.transform.Cast<Transform>().Last();
		// minimumY is expected 10 below the point ten units past the last piece's position along
		// its forward direction.
		Assert.Equal((last.position + last.forward * 10).y - 10, game.level.minimumY, 3);
	}

	[Fact]
	public void BoostAndCheckeredMarkOnlyTheLastPiece()
	{
		Game game = new Game();
		game.level.InitLevel("^|^|c|");
		Transform[] pieces = game.level.transform.Cast<Transform>().ToArray();
		// Only the first piece is boosted and carries the arrow texture. The second is checkered,
		// and the third stays plain.
		Assert.Equal(new[] { RoadScript.Type.Boost, RoadScript.Type.None, RoadScript.Type.None }, pieces.Select(p => p.GetComponent<RoadScript>().flags));
		Assert.Equal(new[] { game.level.arrowUp, game.level.checkered, null }, pieces.Select(p => p.renderer.material.mainTexture));
	}

	[Fact]
	public void TheHoleIsCutOutOfItsPiece()
	{
		Game game = new Game();
		game.level.InitLevel("o");
		RaycastHit hit;
		// A ray at x 0.7 falls through the hole, while one at x 4 hits road five units down.
		Assert.False(Physics.Raycast(new Vector3(0.7f, 5, 5), Vector3.down, out hit));
		Assert.True(Physics.Raycast(new Vector3(4, 5, 5), Vector3.down, out hit));
		Assert.Equal(5f, hit.distance, 3);
	}

	[Fact]
	public void BallDrivesTowardItsRpmCapRaisedForThreeSecondsBySpeedCubesAndBrakesAtTheFinish()
	{
		Game game = Playing();
		WheelCollider wheel = game.Ball.wheel;
		float[] torque = new[] { "150", "250" }.Select(rpm =>
		{
			game.Run("rpm " + rpm);
			game.Wait(0.1f);
			return wheel.motorTorque;
		}).ToArray();
		// A torque of 50 below the cap and 0 above it places the cap between 150 and 250 rpm.
		Assert.Equal(new[] { 50f, 0f }, torque);
		game.Run("hit speedcube");
		game.Wait(0.1f);
		// After the speed cube, 250 rpm is under the cap again. The cube is gone and its sound
		// plays at 0.5.
		Assert.Equal(50f, wheel.motorTorque);
		Assert.Empty(GameObject.FindGameObjectsWithTag("speedcube"));
		Assert.Equal("sound: speed at volume 0.50", LastLine());
		game.Wait(3f);
		// Three seconds later the raise has lapsed, and torque is 0 again at 250 rpm.
		Assert.Equal(0f, wheel.motorTorque);
		game.Run("rpm 150");
		game.Run("hit Finish");
		game.Wait(0.1f);
		Assert.Equal(0f, wheel.motorTorque);
		// At the finish the motor stops even below the cap, and the brake is applied at 300.
		Assert.Equal(300f, wheel.brakeTorque);
	}

	[Fact]
	public void LandingPlaysBySpeedAndSpawnsParticlesFromThePool()
	{
		Game game = Playing();
		for (int landing = 0; landing < 2; landing++)
		{
			game.Run("move 0 10 25");
			game.Wait(0.1f);
			game.Run("hit road 7");
			game.Run("move 0 1.1 25");
			game.Wait(0.1f);
			// The landing after a road hit reported with 7 is expected at volume 0.70.
			Assert.Equal("sound: landing at volume 0.70", LastLine());
			GameObject particles = GameObject.Find("HitParticles(Clone)");
			Assert.Same(game.level.transform, particles.transform.parent);
			// Deactivating the particles returns them to the pool. The second landing must reuse
			// them, so only one clone exists.
			particles.SetActive(false);
		}
		Assert.Single(game.level.transform.Cast<Transform>(), t => t.name == "HitParticles(Clone)");
	}

	[Fact]
	public void MineKnocksTheBallAwayFlashesTheScreenAndHidesOnlyAfterItsSound()
	{
		Game game = Playing();
		GameObject mine = GameObject.FindGameObjectsWithTag("mine")[0];
		Image flash = GameObject.Find("DisplayFlash").GetComponent<Image>();
		game.Run("hit mine");
		// The ball's velocity becomes five units along the direction away from the mine. The stub
		// Rigidbody adds the impulse straight to its velocity.
		Near((game.Ball.transform.position - mine.transform.position).normalized * 5, game.Ball.rigidbody.velocity);
		game.Wait(Game.FrameTime);
		Assert.Equal(1f, flash.color.a, 1);
		game.Wait(0.9f);
		// The mine stays visible while its sound plays and is hidden between 0.9 and 1.1 seconds,
		// when the flash has faded out.
		Assert.True(mine.activeSelf);
		game.Wait(0.2f);
		Assert.False(mine.activeSelf);
		Assert.Equal(0f, flash.color.a);
	}

	[Fact]
	public void MenuFlashesItsButtonsOneAfterAnother()
	{
		Game game = Playing();
		game.Run("click pause");
		Func<string[]> last = () => game.pauseMenu.anibuts.Select(b => b.GetComponent<Animator>().triggers.Last()).ToArray();
		// The first button flashes at once, the second within 0.1 seconds and the third by 0.22.
		// The others stay disabled until their turn.
		Assert.Equal(new[] { "flashButton", "disable", "disable" }, last());
		game.Wait(0.1f);
		Assert.Equal(new[] { "flashButton", "flashButton", "disable" }, last());
		game.Wait(0.12f);
		Assert.Equal(new[] { "flashButton", "flashButton", "flashButton" }, last());
	}

	[Fact]
	public void MovingPlaneSwingsAlongItsRightAxisEveryTwoSeconds()
	{
		Game game = Playing();
		game.level.InitLevel("/2A0P3M");
		Transform plane = GameObject.FindGameObjectsWithTag("mplane")[0].transform;
		Vector3 start = plane.position, right = plane.rotation * Vector3.right;
		game.Wait(0.5f);
		// The plane reaches +2 along its right axis at 0.5 seconds and -2 at 1.5, which is a
		// two-second swing.
		Near(start + right * 2, plane.position);
		game.Wait(1f);
		Near(start - right * 2, plane.position);
	}

	[Fact]
	public void CameraChasesTheBallFromFiveUnitsLookingAtIt()
	{
		Game game = Playing();
		game.Run("move 0 1.1 45");
		game.Wait(3f);
		Transform camera = GameObject.Find("Main Camera").transform;
		Vector3 toBall = game.Ball.transform.position - camera.position;
		Assert.Equal(5f, toBall.magnitude, 1);
		// A dot product above 0.9 means the camera looks within about 26 degrees of the ball.
		Assert.True(Vector3.Dot(camera.forward, toBall.normalized) > 0.9f);
	}

	[Fact]
	public void MatrixToQuaternionTakesEachBranch()
	{
		// Besides a general rotation, 160 degrees about x, y and z each makes a different diagonal
		// element largest, exercising each branch. Rotated vectors are compared instead of
		// quaternions, since q and -q give the same rotation.
		foreach (Vector3 euler in new[] { new Vector3(30, 40, 50), new Vector3(160, 0, 0), new Vector3(0, 160, 0), new Vector3(0, 0, 160) })
		{
			Quaternion rotation = Quaternion.Euler(euler);
			Quaternion q = MathUtils.MatrixToQuaternion(Matrix4x4.TRS(Vector3.one, rotation, Vector3.one));
			Near(rotation * new Vector3(1, 2, 3), q * new Vector3(1, 2, 3));
		}
	}

	[Fact]
	public void DropTesterFollowsItsTarget()
	{
		Game game = new Game();
		game.state.dropTester.toFollow = GameObject.Find("Main Camera");
		game.Wait(Game.FrameTime);
		// One frame is enough for the drop tester to reach its target's position.
		Near(game.state.dropTester.toFollow.transform.position, game.state.dropTester.transform.position);
	}
}
