/*
 * Runs the game's main flow as a state machine: title animation, track selection, level start,
 * countdown, play, pause, game over and finish. Menu buttons and the track menu's trackSelected
 * event call MoveToState, which runs the exit actions of the current state and then the entry
 * actions of the new one. Update advances timers and checks for transitions each frame, and
 * FixedUpdate steers the ball while PLAYING. Time.timeScale is zero outside play, so the countdown
 * and the camera spin run on unscaled time. Best times and the music setting persist in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class GameState : MonoBehaviour
{

    public LevelGenerator levelgen;
    public GameObject BallPrefab;
    public GameObject mainCamera;
    public ShadowProjector shadow;
    public Text timeText;
    public Text debugText;
    public MenuScript pauseMenu;
    public MenuScript gameOverMenu;
    public MenuScript finishedMenu;
    public TrackMenuScript trackMenu;
    public MenuScript playCanvas;
    public Text countdownText;
    public Button musicToggle;
    public Text scoreText;
    public Text highScoreText;
    public DropTester dropTester;

    private CameraController cameraController;


    private SoundManager sounds;
    private bool development = false;
    /// <summary>
    /// Seconds since the last MoveToState, reset on every transition; FINISHING waits on it before
    /// showing the finish menu.
    /// </summary>
    private float stateDeltaTime = 0.0f;
    /// <summary>
    /// Elapsed race time in seconds, built from scaled frame time while PLAYING and turned into the
    /// score on FINISH.
    /// </summary>
    private float time = 0.0f;
    private float fpstime = 0.0f;
    private float fpscnt = 0.0f;
    /// <summary>
    /// Seconds left in the start countdown; starts at 3.1 so the first whole-second crossing shows
    /// 3.
    /// </summary>
    private float countdown = 0.0f;

    enum State
    {
        INIT,
        SELECT_TRACK,
        STARTLEVEL,
        COUNTDOWN,
        PLAYING,
        PAUSED,
        GAMEOVER,
        FINISHING,
        FINISH
    }

    State gamestate = State.INIT;

    GameObject player;
    Ball ball;

    /// <summary>
    /// Touch-button steering flags, ORed with the a/d keys in FixedUpdate and cleared on every
    /// level start.
    /// </summary>
    bool goLeft;
    bool goRight;
    float turnTime;

    string levelName;
    int levelNumber;
    private BannerView bannerView;
    private AdRequest request;

    /// <summary>
    /// Starts or stops music, saves the choice as "musicOn" (1 or 0), and shows the button's first
    /// child when on and its second when off.
    /// </summary>
    void UpdateMusicButton(bool play)
    {
        if (play)
        {
            sounds.PlayMusic();
        }
        else
        {
            sounds.StopMusic();
        }
        PlayerPrefs.SetInt("musicOn", play ? 1 : 0);
        musicToggle.transform.GetChild(0).gameObject.SetActive(play);
        musicToggle.transform.GetChild(1).gameObject.SetActive(!play);
    }


    public void ToggleMusic()
    {
        UpdateMusicButton(!sounds.IsMusicPlaying());
    }

    public void LeftButton(bool e)
    {
        goLeft = e;
    }

    public void rightButton(bool e)
    {
        goRight = e;
    }

    public void pauseButton()
    {
        if (gamestate == State.PLAYING)
            MoveToState(State.PAUSED);
    }

    public void resumeButton()
    {
        MoveToState(State.PLAYING);
    }

    public void restartButton()
    {
        MoveToState(State.STARTLEVEL);
    }

    public void ExitButton()
    {
        MoveToState(State.SELECT_TRACK);
    }

    /// <summary>
    /// Advances to the next numbered track; the finish menu shows this button only when that
    /// track's resource exists.
    /// </summary>
    public void NextButton()
    {
        levelNumber++;
        levelName = LevelName(0, levelNumber);
        MoveToState(State.STARTLEVEL);
    }

    void Awake()
    {
        sounds = mainCamera.GetComponent<SoundManager>();
    }

    /// <summary>
    /// Builds a resource and PlayerPrefs key from a world digit and a two-digit level, e.g. w=0,
    /// l=7 gives "0" + "07" = "007".
    /// </summary>
    String LevelName(int w, int l)
    {
        return "" + w + String.Format("{0:00}", l);
    }

    /// <summary>
    /// Formats milliseconds as seconds and hundredths, e.g. 12345 gives secs 12 and (1234 % 100) =
    /// 34, so "12:34". Zero or negative input, including the -1 "no score" default, gives an empty
    /// string.
    /// </summary>
    String ScoreString(int v)
    {
        if (v > 0)
        {
            int secs = v / 1000;
            int msecs = (v / 10) % 100;
            return String.Format("{0}:{1:00}", secs, msecs);
        }
        else
        {
            return String.Empty;
        }
    }

    /// <summary>
    /// Collects the best-time label for each track from 000 upward, at most 24, stopping at the
    /// first index with no level resource, so the menu gets one entry per consecutive existing
    /// track.
    /// </summary>
    void InitTracks()
    {
        List<String> t = new List<String>();
        for (int i = 0; i < 24; i++)
        {
            String s = LevelName(0, i);
            TextAsset level = Resources.Load("levels/" + s) as TextAsset;
            if (level == null)
                break;
            t.Add(ScoreString(PlayerPrefs.GetInt(s, -1)));
        }
        trackMenu.Init(t.ToArray());
    }




    // Use this for initialization
    void Start()
    {

        // Any stored data without Version 1 is wiped, so older saved scores and settings are
        // discarded before use.
        if (PlayerPrefs.GetInt("Version", -1) != 1)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("Version", 1);
        }

        pauseMenu.SetPosition(playCanvas);
        gameOverMenu.SetPosition(playCanvas);
        finishedMenu.SetPosition(playCanvas);
        trackMenu.SetPosition(playCanvas);

        bannerView = new BannerView("YOUR_AD_UNIT_ID", AdSize.Banner, AdPosition.Bottom);

        // Create an empty ad request.
        request = new AdRequest.Builder().Build();

        // The banner is loaded up front but kept hidden; it is shown only after leaving PLAYING or
        // FINISHING and hidden again on track select or play.
        bannerView.LoadAd(request);
        bannerView.Hide();

        gamestate = State.INIT;

        // Track picks are honoured only in SELECT_TRACK; at other times they are logged and
        // ignored, so the menu cannot restart a level mid-game.
        trackMenu.trackSelected += x =>
        {
            if (gamestate == State.SELECT_TRACK)
            {
                levelName = LevelName(0, x);
                levelNumber = x;
                MoveToState(State.STARTLEVEL);
            }
            else
            {
                Debug.Log("wrong state for level:" + gamestate);
            }
        };


        InitTracks();
        // Frozen physics until play begins; the INIT state then spins the camera until the title
        // animation ends.
        Time.timeScale = 0;
        trackMenu.disable();
        UpdateMusicButton(PlayerPrefs.GetInt("musicOn", 1) != 0);
        if (development)
        {
            MoveToState(State.SELECT_TRACK);
        }
        else
        {
            debugText.gameObject.SetActive(false);
            trackMenu.TitleAnimation();
        }
    }

    bool LevelAvailable(String level)
    {
        TextAsset lvl = Resources.Load("levels/" + level) as TextAsset;
        if (lvl == null)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Returns false before changing anything if the level resource is missing. Otherwise it builds
    /// the level, replaces any previous ball with a new one at (0,1,15), and points the camera
    /// (reset to (0,3,10)) and the shadow at it.
    /// </summary>
    bool LoadLevel()
    {
        // Read levels
        TextAsset lvl = Resources.Load("levels/" + levelName) as TextAsset;
        if (lvl == null)
        {
            return false;
        }
        levelgen.InitLevel(lvl.text);

        if (player)
            GameObject.Destroy(player);
        // create new ball
        player = GameObject.Instantiate(BallPrefab, new Vector3(0, 1, 15), Quaternion.identity) as GameObject;
        ball = player.GetComponent<Ball>();
        ball.level = levelgen.gameObject;
        ball.Init();
        // attach camera atte new ball
        cameraController = mainCamera.GetComponent(typeof(CameraController)) as CameraController;
        mainCamera.transform.position = new Vector3(0, 3, 10);
        cameraController.toFollow = player.transform;
        cameraController.player = player.GetComponent<Ball>();
        cameraController.follow = true;
        // and the shadow
        shadow.toFollow = player;

        return true;
    }

    /// <summary>
    /// The first switch handles leaving the old state and the second handles entering the new one.
    /// Entry actions may call MoveToState again, so one call can chain several transitions before
    /// returning.
    /// </summary>
    void MoveToState(State newstate)
    {
        switch (gamestate)
        {

            case State.SELECT_TRACK:
                trackMenu.gameObject.SetActive(false);
                break;

            case State.STARTLEVEL:
                break;

            // Leaving play (pause, game over or finishing) fades out the HUD, freezes time and
            // shows the banner.
            case State.PLAYING:
                playCanvas.Fadeout();
                Time.timeScale = 0.0f;
                if (bannerView != null) bannerView.Show();
                break;

            case State.FINISHING:
                Time.timeScale = 0.0f;
                if (bannerView != null) bannerView.Show();
                break;

            case State.GAMEOVER:
                gameOverMenu.disable();
                Time.timeScale = 0.0f;
                break;

            case State.PAUSED:
                pauseMenu.disable();
                break;

            case State.FINISH:
                finishedMenu.disable();
                break;

            // The camera follows in FixedUpdate from here on, which only runs once timeScale is
            // raised in PLAYING.
            case State.COUNTDOWN:
                cameraController.fixedUpdate = true;
                countdownText.gameObject.SetActive(false);
                break;

        }

        gamestate = newstate;
        stateDeltaTime = 0.0f;
        switch (gamestate)
        {

            case State.SELECT_TRACK:
                InitTracks();
                if (bannerView != null) bannerView.Hide();
                levelgen.clear();
                if (player)
                {
                    GameObject.Destroy(player);
                    player = null;
                }
                trackMenu.Show();
                break;

            // STARTLEVEL is transient: it resets input and timers, loads the level and moves
            // straight to COUNTDOWN, or back to SELECT_TRACK if loading fails. Update never sees
            // it as the current state.
            case State.STARTLEVEL:
                // build new world
                goLeft = false;
                goRight = false;
                turnTime = 0.0f;
                time = 0.0f;
                fpstime = 0.0f;
                fpscnt = 0.0f;

                if (!LoadLevel())
                {
                    MoveToState(State.SELECT_TRACK);
                    break;
                }

                cameraController.fixedUpdate = false;
                // Places the camera fully at its target before the countdown so it does not swing
                // in from the old position.
                cameraController.UpdateTransform(1.0f);
                MoveToState(State.COUNTDOWN);

                break;

            case State.FINISHING:
                Time.timeScale = 1.0f;
                break;

            case State.PLAYING:
                if (bannerView != null) bannerView.Hide();
                Time.timeScale = 1.0f;
                playCanvas.gameObject.SetActive(true);
                break;

            case State.GAMEOVER:
                gameOverMenu.Activate();
                Time.timeScale = 1.0f;
                cameraController.follow = false;
                break;

            case State.PAUSED:
                pauseMenu.Activate();
                break;

            case State.FINISH:
                // Scores are stored in milliseconds under the level name. The Int32.MaxValue
                // default makes the first finish always a new best. Otherwise the text shows how
                // far behind the best this run was, e.g. 13000 against 12345 gives "+0:65".
                int oldhighscore = PlayerPrefs.GetInt(levelName, System.Int32.MaxValue);
                int newScore = Mathf.RoundToInt(time * 1000.0f);

                scoreText.text = ScoreString(newScore);
                if (newScore < oldhighscore)
                {
                    highScoreText.text = "New Highscore!";
                    PlayerPrefs.SetInt(levelName, newScore);
                }
                else
                {
                    highScoreText.text = "+" + ScoreString(newScore - oldhighscore);
                }

                finishedMenu.transform.Find("NextButton").gameObject.SetActive(LevelAvailable(LevelName(0, levelNumber + 1)));
                finishedMenu.Activate();
                break;

            case State.COUNTDOWN:
                timeText.text = String.Empty;
                cameraController.fixedUpdate = false;
                countdownText.gameObject.SetActive(true);
                // 3.1 means Mathf.CeilToInt gives 4 at first, so the flash and sound fire as it
                // drops to 3, 2 and 1.
                countdown = 3.1f;
                playCanvas.FadeIn();


                if (development)
                {
                    MoveToState(State.PLAYING);
                }
                break;

        }
    }

    // Update is called once per frame
    void Update()
    {

        // Uses scaled time, so it only advances in states where timeScale is nonzero, such as
        // FINISHING.
        stateDeltaTime += Time.deltaTime;

        switch (gamestate)
        {

            case State.FINISHING:
                // Timescale is 1 in FINISHING, so the ball keeps rolling for about 1.5 seconds
                // before the result screen.
                if (stateDeltaTime > 1.5)
                {
                    MoveToState(State.FINISH);
                }
                break;

            // Counts down on unscaled time because timeScale is not raised until PLAYING. The
            // flash and tick fire only when the whole-second value falls and is still positive;
            // reaching zero instead plays the final sound and starts play.
            case State.COUNTDOWN:
                int oldc = Mathf.CeilToInt(countdown);
                countdown -= Time.unscaledDeltaTime;
                int newc = Mathf.CeilToInt(countdown);
                if (newc > 0 && newc < oldc)
                {
                    countdownText.gameObject.GetComponent<Animator>().SetTrigger("fastflash");
                    sounds.play(SoundManager.Sound.countdown);
                }
                countdownText.text = Mathf.CeilToInt(countdown).ToString();
                if (countdown <= 0.0f)
                {
                    MoveToState(State.PLAYING);
                    sounds.play(SoundManager.Sound.countdownfin);
                }
                break;

            case State.INIT:
                // Slowly tilts the camera at one degree per real second behind the title and track
                // menu.
                mainCamera.transform.rotation *= Quaternion.Euler(new Vector3(1.0f * Time.unscaledDeltaTime, 0.0f, 0.0f));
                if (trackMenu.isIdle())
                {
                    MoveToState(State.SELECT_TRACK);
                }
                break;

            case State.SELECT_TRACK:
                mainCamera.transform.rotation *= Quaternion.Euler(new Vector3(1.0f * Time.unscaledDeltaTime, 0.0f, 0.0f));
                break;


            case State.PAUSED:
                if (Input.GetKeyDown("escape"))
                {
                    MoveToState(State.PLAYING);
                }
                break;

            case State.PLAYING:


                time += Time.deltaTime;
                timeText.text = String.Format("{0:0.00}", time);
                fpscnt++;

                // In development mode, about once per second of race time, shows the frames
                // counted since the last update and the wheel rpm.
                if (time - fpstime > 1.0f && development)
                {
                    debugText.text = String.Format("{0:0}\n" + ball.wheel.rpm, fpscnt);
                    fpscnt = 0;
                    fpstime = time;
                }


                if (Input.GetKeyDown("escape"))
                {
                    MoveToState(State.PAUSED);
                }
                else if (development && Input.GetKeyDown("g"))
                {
                    // jump to end
                    MoveToState(State.FINISH);
                }
                else if (ball.deadCounter > 1.0f)
                {
                    // You are dead count counter is used to make it possible to
                    // roll off track and make last turn
                    MoveToState(State.GAMEOVER);
                }
                else if (ball.finished)
                {
                    MoveToState(State.FINISHING);
                }

                break;


        }
    }

    // update physics

    void FixedUpdate()
    {
        switch (gamestate)
        {

            case State.FINISHING:

                break;

            case State.PLAYING:

                bool left = (Input.GetKey("a") || goLeft);
                bool right = (Input.GetKey("d") || goRight);

                // Only a road tile carrying the Boost flag drives the wheel with torque 100; any
                // other tile, or none, sets the torque to zero.
                RoadScript.Type cf = RoadScript.Type.None;
                if (ball.road != null)
                {
                    cf = ball.road.flags;
                }
                if (ball.wheel)
                {
                    if ((cf & RoadScript.Type.Boost) != 0)
                    {
                        ball.wheel.motorTorque = 100.0f;
                    }
                    else
                    {
                        ball.wheel.motorTorque = 0.0f;
                    }

                }

                // Turn rate shrinks as wheel rpm grows: 100 / rpm is clamped to 0.3–1.0. For
                // example, rpm 200 gives 0.5, rpm 50 gives 2 and is clamped to 1, and rpm 500
                // gives 0.2 and is clamped to 0.3. Zero rpm gives infinity, which clamps to 1.
                float speedLimit = 0.0f;
                if (ball.wheel != null)
                {
                    // avoid to high rpm (otherwise the simulation get unstable)
                    speedLimit = 100.0f / ball.wheel.rpm;
                }
                if (speedLimit < 0.3f)
                {
                    speedLimit = 0.3f;
                }
                if (speedLimit > 1.0f)
                {
                    speedLimit = 1.0f;
                }
                if (left)
                {
                    // Turns the ball about its own up axis at up to 100 degrees per second scaled
                    // by speedLimit; holding both keys cancels out.
                    player.transform.Rotate(player.transform.up, -100.0f * Time.fixedDeltaTime * speedLimit);
                }
                if (right)
                {
                    player.transform.Rotate(player.transform.up, 100.0f * Time.fixedDeltaTime * speedLimit);
                }
                break;

        }
    }
}
