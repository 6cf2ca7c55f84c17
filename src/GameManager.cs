/*
 * Runs a match from menu to results. Players ready up, a three-step countdown plays, then a game
 * timer counts down once per second until time runs out or a Defense team loses all its lives.
 * Update handles readiness checks, music pitch and the Defense end check each frame. The countdown
 * and game timer are coroutines that restart themselves by name every second and share
 * _startTimer, _timer and _isGameStarted. Character setup spawns a class prefab, attaches it to a
 * player and reads the class from the object's name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    #region Enums
    public enum _GameMode
    {
        Menu,
        Transit,
        Rumble,
        RoundRumble,
        Regular,
        Offense,
        Defense,
        Bomb,
        RandomRumble,
        Normal,
        charCustom
    }
    public _GameMode _myGameMode;

    public enum _ClassMode
    {
        Free,
        Locked,
        Automatic,
        AllAutomatic
    }
    public _ClassMode _classMode;
    #endregion

    #region Components
    public InputManager _inputManager;
    public UIManager _uiManager;
    public AudioManager _audioManager;
    public TerrainManager _terrainManager;
    #endregion

    #region Variables
    /* Game Settings */
    public float _timer;
    /// <summary>
    /// Counts the pre-game countdown down from 3; StartTimer also uses it as a sprite index.
    /// </summary>
    public float _startTimer;
    public bool _isGameReady;
    public bool _isTimerStarted;
    public bool _isGameStarted;

    /* Objects */
    public GameObject _ball;
    public GameObject[] _players;
    public GameObject[] _playerSpawns;
    public Color[] _teamColors;
    public Transform[] _classes;

    /// <summary>
    /// One slot per team: points in most modes, remaining lives in Defense, where each team starts
    /// with 5.
    /// </summary>
    public int[] _scores;
    public Vector4[] _scoresPerClass;
    #endregion

    // Use this for initialization
    void Start ()
    {
        _inputManager = GetComponent<InputManager>();

        _uiManager._scoreRecap.gameObject.SetActive(false);

        // Fixed at four slots, because GameOver and SetGameMode index 0 to 3 directly.
        _scores = new int[4];
        _scoresPerClass = new Vector4[4];
        
        for(int i = 0; i < _uiManager._scoreTexts.Length; i++)
        {
            // Each score panel's background takes the matching team color, so _teamColors needs at
            // least as many entries as _scoreTexts.
            _uiManager._scoreTexts[i].transform.parent.GetComponent<Image>().color = _teamColors[i];
        }

        _isGameStarted = false;
        _uiManager._mainMenu.gameObject.SetActive(true);
        _uiManager.SetTimeFromText();

        // Cached here for the release paths; ResetBall searches for the tag again instead.
        _ball = GameObject.FindGameObjectWithTag("Ball");
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Runs first, so a Defense team at zero lives already counts as stopped for the rest of
        // this Update.
        GameOver();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.LoadScene(0);
        }

        if(_isGameReady && !_isTimerStarted)
        {
            StartCoroutine("StartTimerCoroutine");
            // Shows the countdown panel once every player is ready and the countdown has not
            // begun.
            _uiManager._startTimerPanel.gameObject.SetActive(true);
        }

        if (_isGameStarted)
        {
            if (_myGameMode != _GameMode.Bomb)
            {
                // With a whole-number start, such as Bomb's 15, GameModeTimer's one-second
                // decrements let the exact checks against 30 and 5 hold for that whole second. The
                // isPlaying guard keeps the cue from restarting on every frame of it.
                if (_timer <= 30)
                {
                    if (_timer == 30 && !_audioManager._soundSource.isPlaying)
                    {
                        _audioManager.PlaySound(_audioManager._timeLeftSound);
                    }

                    // Music plays at 1.1 pitch in the last 30 seconds, or the last 5 in Bomb mode,
                    // and at 1.0 otherwise.
                    _audioManager._musicSource.pitch = 1.1f;
                }

                else
                {
                    _audioManager._musicSource.pitch = 1.0f;
                }

                if (_timer <= 5)
                {
                    if (_timer == 5 && !_audioManager._soundSource.isPlaying)
                    {
                        _audioManager.PlaySound(_audioManager._bombEndChronoSound);
                    }
                }
            }

            if (_myGameMode == _GameMode.Bomb)
            {
                if (_timer <= 5)
                {
                    if (_timer == 5 && !_audioManager._soundSource.isPlaying)
                    {
                        _audioManager.PlaySound(_audioManager._bombEndChronoSound);
                    }

                    _audioManager._musicSource.pitch = 1.1f;
                }

                else
                {
                    _audioManager._musicSource.pitch = 1.0f;
                }
            }
        }

        else
        {
            _audioManager._musicSource.pitch = 1.0f;
        }

        if (!_isGameReady)
        {
            // Stops at the first present player who is not ready, leaving false. The flag becomes
            // true only when every present player is ready, and it stays false if no player slot
            // is filled.
            for(int i = 0; i < _players.Length; i++)
            {
                if(_players[i] != null)
                {
                    if (!_players[i].GetComponent<PlayerControls>()._isReady)
                    {
                        _isGameReady = false;
                        return;
                    }

                    _isGameReady = true;
                }
            }
        }
    }

    #region Character Selection
    public void CreateCharacter(int playerIndex, int classIndex)
    {
        Instantiate(_classes[classIndex].gameObject, _players[playerIndex].transform.position, _players[playerIndex].transform.rotation);

        LinkCharacterToPlayer(playerIndex);
    }

    public void LinkCharacterToPlayer(int playerIndex)
    {
        // Assumes the just-spawned prefab is the only object tagged Model. Retagging it to Class
        // keeps the next spawn's search from finding it again.
        GameObject currentClass = GameObject.FindGameObjectWithTag("Model");

        currentClass.transform.SetParent(_players[playerIndex].transform);
        currentClass.tag = "Class";

        SetClass(playerIndex);
    }

    public void SetClass(int playerIndex)
    {
        // Visits every object tagged "Class"; only the one under this player sets its class,
        // model and animator, since other players' models carry the tag too.
        GameObject[] classTag = GameObject.FindGameObjectsWithTag("Class");

        foreach(GameObject go in classTag)
        {
            if (go.transform.parent != _players[playerIndex].transform)
            {
                continue;
            }

            // The checks run in order, so a name holding several class words ends with the last
            // match, with Warrior checked last.
            if (go.name.Contains("Hunter"))
            {
                _players[playerIndex].GetComponent<PlayerControls>()._myClass = PlayerControls._Class.Hunter;
            }

            if (go.name.Contains("Mage"))
            {
                _players[playerIndex].GetComponent<PlayerControls>()._myClass = PlayerControls._Class.Mage;
            }

            if (go.name.Contains("Rogue"))
            {
                _players[playerIndex].GetComponent<PlayerControls>()._myClass = PlayerControls._Class.Rogue;
            }

            if (go.name.Contains("Warrior"))
            {
                _players[playerIndex].GetComponent<PlayerControls>()._myClass = PlayerControls._Class.Warrior;
            }

            _players[playerIndex].GetComponent<PlayerControls>()._myModel = go;

            // The animator is the first one found anywhere under the player, not necessarily on
            // this model.
            _players[playerIndex].GetComponent<PlayerControls>()._myAnimator = _players[playerIndex].GetComponentInChildren<Animator>();
        }
    }

    public void ChangeClassParam()
    {

    }
    #endregion

    #region Timer && Game Start
    public void SetGameMode(string gameMode)
    {
        // Enum.Parse throws when the string names no _GameMode member, before any reset runs.
        _GameMode m = (GameManager._GameMode)System.Enum.Parse(typeof(_GameMode), gameMode);

        _myGameMode = m;

        ResetPlayerPositions();
        ResetPlayersTeams();
        ResetPlayerReady();

        // Defense starts each of the four teams at 5 lives. Defense, Offense, Bomb and
        // RandomRumble all begin with every goal off.
        if(_myGameMode == _GameMode.Defense)
        {
            GetComponent<TerrainManager>().DeactivateAllGoals();

            for (int i = 0; i < 4; i++)
            {
                _scores[i] = 5;
                _uiManager._scoreTexts[i].text = "Lives : " + _scores[i].ToString();
            }
        }

        if (_myGameMode == _GameMode.Offense)
        {
            GetComponent<TerrainManager>().DeactivateAllGoals();
        }

        if (_myGameMode == _GameMode.Bomb)
        {
            GetComponent<TerrainManager>().DeactivateAllGoals();
        }

        if (_myGameMode == _GameMode.RandomRumble)
        {
            GetComponent<TerrainManager>().DeactivateAllGoals();
        }
    }

    public void StartTimerCoroutine()
    {
        // Setting this first stops Update from requesting the countdown again.
        _isTimerStarted = true;

        ResetScores();
        ResetBall();

        // The countdown shows sprites 3, 2 and 1 for one second each and starts the game on
        // reaching 0, so _startTimerSprites needs at least four entries.
        _startTimer = 3;

        StartCoroutine("StartTimer");

        _audioManager.PlaySound(_audioManager._startGameSound);
        _audioManager.StopMusic();

        _uiManager.SetTimeFromText();

        if (_myGameMode == _GameMode.Bomb)
        {
            // Bomb rounds last 15 seconds; other modes take their duration through
            // SetTimeFromText.
            _timer = 15f;
            _uiManager._timerText.text = _timer.ToString();
        }

        else
        {
            _uiManager.SetTimeFromText();
        }
    }

    public IEnumerator StartTimer()
    {
        _uiManager._startTimerSprite.sprite = _uiManager._startTimerSprites[(int)_startTimer];

        yield return new WaitForSeconds(1.0f);

        _startTimer--;

        // At zero, Bomb and RandomRumble get one random goal, the game timer takes over and the
        // ball is freed. Otherwise a fresh copy of this coroutine runs the next second. Trace: 3
        // shows sprite 3, then 2, then 1, then 0 starts the game.
        if (_startTimer == 0 && !_isGameStarted)
        {
            if (_myGameMode == _GameMode.Bomb || _myGameMode == _GameMode.RandomRumble)
            {
                GetComponent<TerrainManager>().ActiveRandomGoal();
            }

            _isGameStarted = true;
            StopCoroutine("StartTimer");
            StartCoroutine("GameModeTimer");
            _uiManager._startTimerText.text = null;
            ReleaseBallImmediatly();

            _audioManager.PlayMusic();

            _uiManager._startTimerPanel.gameObject.SetActive(false);
        }

        else
        {
            StartCoroutine("StartTimer");
        }
    }

    public IEnumerator GameModeTimer()
    {
        // The value is shown before the wait, so each second displays as it begins. A timer at 15
        // shows 15, drops to 14 after the wait, and the next copy shows 14.
        _uiManager._timerText.text = _timer.ToString();

        yield return new WaitForSeconds(1.0f);

        _timer--;

        // Continues until time reaches zero or something else clears _isGameStarted, such as
        // GameOver in Defense.
        if (_timer > 0 && _isGameStarted)
        {
            StartCoroutine("GameModeTimer");
        }

        else
        {
            // End of game: the clock shows 0, the menu and score recap appear, the mode returns to
            // Menu, and readiness is cleared so every player must ready up again.
            _timer = 0;
            _uiManager._timerText.text = _timer.ToString();
            _audioManager.PlaySound(_audioManager._endOfGameSound);
            StopCoroutine("GameModeTimer");
            _isGameStarted = false;
            _uiManager._mainMenu.gameObject.SetActive(true);
            _uiManager._scoreRecap.gameObject.SetActive(true);
            _uiManager._igMenu.gameObject.SetActive(false);
            _audioManager.StopMusic();

            _myGameMode = _GameMode.Menu;
            _isGameReady = false;
            _isTimerStarted = false;
            ResetPlayerReady();
            _terrainManager.ResetGoals();

            for (int i = 0; i < _players.Length; i++)
            {
                if (_players[i] != null)
                {
                    // Every present player's special is ended.
                    _players[i].GetComponent<PlayerControls>().EndSpecial();
                }
            }
        }
    }
    #endregion

    #region Objects && Players
    public void EnableMovements()
    {
        foreach(GameObject go in _players)
        {
            if(go != null)
            {
                go.GetComponent<Rigidbody>().isKinematic = false;
                // Unfreezing also reapplies each player's class parameters.
                go.GetComponent<PlayerControls>().ClassParams();
            } 
        }
    }

    public void LockMovements()
    {
        foreach (GameObject go in _players)
        {
            if (go != null)
            {
                go.GetComponent<Rigidbody>().isKinematic = true;
            }
        }
    }

    public void ResetBall()
    {
        GameObject ball = GameObject.FindGameObjectWithTag("Ball");

        ball.GetComponent<Rigidbody>().isKinematic = true;
        ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
        // The ball is frozen at the center, 5 units up, with no velocity.
        ball.transform.position = new Vector3(0, 5, 0);

        // Mid-game, the match clock pauses while the ball resets. ReleaseBall frees the ball after
        // one second and restarts GameModeTimer.
        if(_isGameStarted)
        {
            StopCoroutine("GameModeTimer");
            StartCoroutine("ReleaseBall");
        }
    }

    IEnumerator ReleaseBall()
    {
        if(_isGameStarted)
        {
            yield return new WaitForSeconds(1.0f);

            _ball.GetComponent<Rigidbody>().isKinematic = false;
            StartCoroutine("GameModeTimer");
        }
    }

    public void ReleaseBallImmediatly()
    {
        _ball.GetComponent<Rigidbody>().isKinematic = false;
    }
    #endregion

    #region Resetings
    public void ResetPlayerPositions()
    {
        for(int i= 0; i< _players.Length; i++)
        {
            if(_players[i] != null)
            {
                // Spawn points match players by index, so _playerSpawns needs an entry for each
                // player slot.
                _players[i].transform.position = _playerSpawns[i].transform.position;
                _players[i].transform.rotation = _playerSpawns[i].transform.rotation;
            }
        }   
    }
    
    public void ResetPlayersTeams()
    {
        for(int i = 0; i < _players.Length; i++)
        {
            if(_players[i] != null)
            {
                _players[i].GetComponent<PlayerControls>()._myMarker.color = _teamColors[i];
                // Each player becomes its own team, with team index equal to player index, and any
                // claim is cleared.
                _players[i].GetComponent<PlayerControls>()._myTeamIndex = _players[i].GetComponent<PlayerControls>()._myPlayerIndex;
                _players[i].GetComponent<PlayerControls>()._hasClaimed = false;
            }          
        }
    }

    public void ResetPlayerReady()
    {
        for (int i = 0; i < _players.Length; i++)
        {
            if (_players[i] != null)
            {
                _players[i].GetComponent<PlayerControls>()._isReady = false;
            }
        }
    }

    public void ResetScores()
    {
        // Non-Defense modes zero the scores and show the "Score" label; Defense refills 5 lives
        // per team.
        if (_myGameMode != _GameMode.Defense)
        {
            for (int i = 0; i < _scores.Length; i++)
            {
                _scores[i] = 0;
                _uiManager._scoreTexts[i].text = "Score";
            }  
        }

        else
        {
            for (int i = 0; i < _scores.Length; i++)
            {
                _scores[i] = 5;
                _uiManager._scoreTexts[i].text = "Lives : " + _scores[i].ToString();
            }
        }

        for (int i = 0; i < _scores.Length; i++)
        {
            // Per-class tallies are cleared in every mode.
            _scoresPerClass[i] = Vector4.zero;
        }
    }

    public void GameOver()
    {
        for(int i = 0; i < 4; i++)
        {
            // Any Defense team at zero lives ends the match, because clearing _isGameStarted makes
            // GameModeTimer's next tick take its end branch.
            if(_scores[i] == 0 && _myGameMode == _GameMode.Defense)
            {
                _startTimer = 0;
                _isGameStarted = false;
            }
        }
    }
    #endregion

    #region Others
    public void QuitGame()
    {
        Application.Quit();
    }

    public void ChangePlayerNames(int playerIndex)
    {
        if(_players[playerIndex] != null)
        {
            // The player's GameObject is renamed to the text of the matching name field.
            _players[playerIndex].gameObject.name = _uiManager._inputPlayerNames[playerIndex].text;
        }
    }
    #endregion
}
