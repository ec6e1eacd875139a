// The host program, doing the Unity editor's part: it builds in code the scene that the editor would load,
// runs the frame loop at 60 frames a second of game time, and takes typed commands as the player's input,
// printing what the screen would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Game
{
	public const float FrameTime = 1f / 60f;

	/// <summary>
	/// The GameState method that each button's onClick calls, by the button's name.
	/// </summary>
	static readonly Dictionary<string, Action<GameState>> clicks = new Dictionary<string, Action<GameState>>
	{
		{ "PauseButton", s => s.pauseButton() },
		{ "ResumeButton", s => s.resumeButton() },
		{ "RestartButton", s => s.restartButton() },
		{ "ExitButton", s => s.ExitButton() },
		{ "NextButton", s => s.NextButton() },
		{ "MusicButton", s => s.ToggleMusic() },
	};

	public GameState state;
	public LevelGenerator level;
	public MenuScript playCanvas, pauseMenu, gameOverMenu, finishedMenu;
	public TrackMenuScript trackMenu;
	public Text timeText, countdownText, scoreText, highScoreText;
	public Button musicToggle;
	Transform canvas;

	/// <summary>
	/// Builds the scene and runs its first frame, which brings up the track list.
	/// </summary>
	public Game()
	{
		Host.Reset();
		GameObject camera = Make("Main Camera", null, typeof(CameraController), typeof(SoundManager));
		camera.transform.position = new Vector3(0, 3, 10);
		SoundManager sounds = camera.GetComponent<SoundManager>();
		sounds.music = new AudioClip("music", 120f);
		sounds.sounds = new[] { new AudioClip("countdown", 0.5f), new AudioClip("countdownfin", 1f) };
		GameObject light = Make("Directional Light", null);
		light.transform.rotation = Quaternion.Euler(50, -30, 0);

		// Prefab assets lie under an inactive object, so they get no messages and Find does not see them.
		GameObject prefabs = Make("Prefabs", null);
		prefabs.SetActive(false);
		Transform assets = prefabs.transform;
		level = Make("Level", null, typeof(LevelGenerator)).GetComponent<LevelGenerator>();
		level.light = light;
		level.checkered = new Texture { name = "checkered" };
		level.arrowUp = new Texture { name = "arrowUp" };
		level.Road = Make("Road", assets, typeof(MeshFilter), typeof(MeshCollider), typeof(Renderer), typeof(RoadScript));
		level.Road.tag = "road";
		level.finishLine = Make("FinishLine", assets, typeof(Collider));
		level.finishLine.tag = "Finish";
		level.barrel = Make("Barrel", assets);
		for (int i = 0; i < 3; i++)
			Make("Part", level.barrel.transform, typeof(Rigidbody), typeof(Collider)).transform.localPosition = new Vector3(0, i, 0);
		level.mine = Make("Mine", assets, typeof(Mine), typeof(AudioSource), typeof(Collider));
		level.mine.tag = "mine";
		level.mine.GetComponent<AudioSource>().clip = new AudioClip("explosion", 1f);
		Make("RedSphere", level.mine.transform, typeof(Animator));
		level.speedcube = Make("SpeedCube", assets, typeof(Collider));
		level.speedcube.tag = "speedcube";
		level.movingPlane = Make("MovingPlane", assets, typeof(MovingPlane), typeof(Collider));
		level.movingPlane.tag = "mplane";

		GameObject ballPrefab = Make("Ball", assets, typeof(Ball), typeof(Rigidbody));
		Ball ball = ballPrefab.GetComponent<Ball>();
		ball.jumpSound = new AudioClip("jump", 0.5f);
		ball.hitSound = new AudioClip("landing", 0.5f);
		ball.ambient = new AudioClip("rolling", 2f);
		ball.collectSpeedSound = new AudioClip("speed", 0.5f);
		ball.collisionSound = new AudioClip("collision", 0.5f);
		ball.hitParticle = Make("HitParticles", assets, typeof(ParticleSystem));
		ball.collectSpeedParticle = Make("SpeedParticles", assets, typeof(ParticleSystem));
		ball.collisionParticle = Make("CollisionParticles", assets, typeof(ParticleSystem));
		Make("Wheel", ballPrefab.transform, typeof(WheelCollider)).GetComponent<WheelCollider>().radius = 1f;
		Make("SkidParticles", ballPrefab.transform, typeof(ParticleSystem));
		Make("center", ballPrefab.transform);
		ShadowProjector shadow = Make("Shadow", null, typeof(ShadowProjector)).GetComponent<ShadowProjector>();
		DropTester dropTester = Make("DropTester", null, typeof(DropTester)).GetComponent<DropTester>();

		canvas = UI("Canvas", null).transform;
		UI("DisplayFlash", canvas, typeof(Image));
		timeText = UI("TimeText", canvas, typeof(Text)).GetComponent<Text>();
		Text debugText = UI("DebugText", canvas, typeof(Text)).GetComponent<Text>();
		countdownText = UI("CountdownText", canvas, typeof(Text), typeof(Animator)).GetComponent<Text>();
		musicToggle = Button("MusicButton", canvas);
		UI("On", musicToggle.transform);
		UI("Off", musicToggle.transform);
		playCanvas = Menu<MenuScript>("PlayCanvas", "PauseButton", "LeftButton", "RightButton");
		pauseMenu = Menu<MenuScript>("PauseMenu", "ResumeButton", "RestartButton", "ExitButton");
		gameOverMenu = Menu<MenuScript>("GameOverMenu", "RestartButton", "ExitButton");
		finishedMenu = Menu<MenuScript>("FinishedMenu", "NextButton", "RestartButton", "ExitButton");
		scoreText = UI("ScoreText", finishedMenu.transform, typeof(Text)).GetComponent<Text>();
		highScoreText = UI("HighScoreText", finishedMenu.transform, typeof(Text)).GetComponent<Text>();
		trackMenu = Menu<TrackMenuScript>("TrackMenu", "TitleButton");
		trackMenu.levelList = UI("LevelList", UI("TrackSelector", trackMenu.transform, typeof(Animator)).transform);
		trackMenu.levelButton = UI("LevelButton", assets, typeof(Button), typeof(TrackButtonScript));
		trackMenu.levelButton.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 40);
		UI("Locked", trackMenu.levelButton.transform);
		UI("Text", trackMenu.levelButton.transform, typeof(Text));
		UI("Time", trackMenu.levelButton.transform, typeof(Text));

		// Last, so that the menus' Start has run before GameState's.
		state = Make("GameState", null, typeof(GameState)).GetComponent<GameState>();
		state.levelgen = level;
		state.BallPrefab = ballPrefab;
		state.mainCamera = camera;
		state.shadow = shadow;
		state.timeText = timeText;
		state.debugText = debugText;
		state.pauseMenu = pauseMenu;
		state.gameOverMenu = gameOverMenu;
		state.finishedMenu = finishedMenu;
		state.trackMenu = trackMenu;
		state.playCanvas = playCanvas;
		state.countdownText = countdownText;
		state.musicToggle = musicToggle;
		state.scoreText = scoreText;
		state.highScoreText = highScoreText;
		state.dropTester = dropTester;
		Wait(FrameTime);
	}

	static GameObject Make(string name, Transform parent, params Type[] types)
	{
		GameObject go = new GameObject(name, types);
		go.transform.parent = parent;
		return go;
	}

	static GameObject UI(string name, Transform parent, params Type[] types) => Make(name, parent, types.Append(typeof(RectTransform)).ToArray());

	Button Button(string name, Transform parent)
	{
		Button button = UI(name, parent, typeof(Button), typeof(Animator)).GetComponent<Button>();
		Action<GameState> click;
		if (clicks.TryGetValue(name, out click))
			button.onClick.AddListener(() => click(state));
		return button;
	}

	T Menu<T>(string name, params string[] buttons) where T : MenuScript
	{
		T menu = UI(name, canvas, typeof(T), typeof(Animator)).GetComponent<T>();
		menu.anibuts = buttons.Select(b => Button(b, menu.transform).gameObject).ToArray();
		return menu;
	}

	public Ball Ball => GameObject.Find("Ball(Clone)")?.GetComponent<Ball>();

	/// <summary>
	/// The ball's heading in degrees, turning right from the track's start direction.
	/// </summary>
	public float Heading => Mathf.Atan2(Ball.transform.forward.x, Ball.transform.forward.z) * Mathf.Rad2Deg;

	public void Wait(float seconds)
	{
		for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--)
			Host.Frame(FrameTime);
	}

	/// <summary>
	/// Runs one typed command; false ends the program.
	/// </summary>
	public bool Run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string arg = words.Length > 1 ? words[1] : "";
		switch (words.Length > 0 ? words[0] : "")
		{
			case "quit":
				return false;
			case "":
				break;
			case "wait":
				Wait(Number(arg));
				break;
			case "track":
				Click(trackMenu.levelList.transform.GetChild(int.Parse(arg)).gameObject);
				break;
			case "click":
				Click(GameObject.Find(char.ToUpper(arg[0]) + arg.Substring(1) + "Button"));
				break;
			case "key":
				Host.Press(arg);
				Wait(FrameTime);
				break;
			case "hold":
			case "release":
				Host.Hold(arg, words[0] == "hold");
				break;
			case "left":
				state.LeftButton(arg == "on");
				break;
			case "right":
				state.rightButton(arg == "on");
				break;
			case "rpm":
				Ball.wheel.rpm = Number(arg);
				break;
			case "move":
				Ball.transform.position = new Vector3(Number(arg), Number(words[2]), Number(words[3]));
				break;
			case "hit":
				Hit(arg, words.Length > 2 ? Number(words[2]) : 0f);
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
		return true;
	}

	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	/// <summary>
	/// A click happens within a frame, so the frame runs after it.
	/// </summary>
	void Click(GameObject button)
	{
		if (button == null || !button.activeInHierarchy)
		{
			Console.WriteLine("no such button on screen");
			return;
		}
		button.GetComponent<Button>().onClick.Invoke();
		Wait(FrameTime);
	}

	/// <summary>
	/// Reports what the physics engine would: the ball touching the nearest active object with that tag,
	/// as a trigger, or for road and moving planes as a collision at that speed along the object's up.
	/// </summary>
	void Hit(string tag, float speed)
	{
		Ball ball = Ball;
		GameObject target = GameObject.FindGameObjectsWithTag(tag).OrderBy(o => (o.transform.position - ball.transform.position).magnitude).FirstOrDefault();
		if (target == null)
			Console.WriteLine("nothing tagged " + tag);
		else if (tag == "road" || tag == "mplane")
		{
			Vector3 normal = target.transform.up;
			ContactPoint contact = new ContactPoint { point = ball.transform.position - normal, normal = normal };
			ball.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = target, relativeVelocity = normal * speed, contacts = new[] { contact } });
		}
		else
			ball.gameObject.SendMessage("OnTriggerEnter", target.GetComponent<Collider>());
	}

	public void Show()
	{
		MenuScript[] menus = { trackMenu, playCanvas, pauseMenu, gameOverMenu, finishedMenu };
		// The play canvas stays active when it fades out.
		IEnumerable<MenuScript> visible = menus.Where(m => m.gameObject.activeSelf && (m != playCanvas || m.GetComponent<Animator>().GetBool("fadein")));
		Console.WriteLine("menus: " + string.Join(", ", visible.Select(m => m.name)));
		bool finished = finishedMenu.gameObject.activeSelf;
		Console.WriteLine("time: {0}  countdown: {1}  score: {2}  high score: {3}", timeText.text, countdownText.gameObject.activeSelf ? countdownText.text : "",
			finished ? scoreText.text : "", finished ? highScoreText.text : "");
		for (int i = 0; trackMenu.gameObject.activeSelf && i < trackMenu.levelList.transform.childCount; i++)
		{
			Transform button = trackMenu.levelList.transform.GetChild(i);
			Console.WriteLine("track {0}: label '{1}' time '{2}'{3}", i, button.Find("Text").GetComponent<Text>().text,
				button.Find("Time").GetComponent<Text>().text, button.GetComponent<TrackButtonScript>().locked ? " locked" : "");
		}
		Console.WriteLine("music: " + (musicToggle.transform.GetChild(0).gameObject.activeSelf ? "on" : "off"));
		Ball ball = Ball;
		if (ball == null)
			return;
		Console.WriteLine("ball: at {0} heading {1:0} rpm {2} motor torque {3} skid {4} flash {5:0.00} dead {6:0.00}", ball.transform.position,
			Heading, ball.wheel.rpm, ball.wheel.motorTorque,
			ball.transform.Find("SkidParticles").GetComponent<ParticleSystem>().emissionRate,
			GameObject.Find("DisplayFlash").GetComponent<Image>().color.a, ball.deadCounter);
	}

	public static void Main()
	{
		Game game = new Game();
		game.Show();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			try
			{
				if (!game.Run(line))
					break;
			}
			catch (Exception e) // a mistyped command, such as a track that is not listed
			{
				Console.WriteLine(e.Message);
			}
		}
	}
}
