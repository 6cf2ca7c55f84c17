/*
 * Awards goal points when a ball enters this trigger, with a separate rule set for each game mode
 * held by the GameManager. A ball is recognised by its collider's parent being tagged "Ball", and
 * the scorer is the player index stored in the BallTouch component above that collider. Each
 * scoring branch updates the shared score arrays, score texts, live and final recaps, per-class
 * tallies and effects, then may rotate player classes and resets the ball. ChangePlayerClass reads
 * the collider saved in _theCollider, so it only works after OnTriggerEnter has stored it. The
 * LightUpGoal coroutine tints the goal light for one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;

public class GoalTrigger : MonoBehaviour
{
    /// <summary>
    /// Looked up in Start, so any value assigned in the Inspector is replaced.
    /// </summary>
    public GameManager _gameManager;
    /// <summary>
    /// Player slot that owns this goal; Offense, Defense and Regular compare it with the ball's
    /// last toucher and with that toucher's team index.
    /// </summary>
    public PlayerIndex _playerIndex;
    /// <summary>
    /// Collider from the latest trigger entry; ChangePlayerClass reads the toucher from it, so it
    /// must be set before that call.
    /// </summary>
    public Collider _theCollider;
    /// <summary>
    /// When true, each trigger entry that reaches the end of OnTriggerEnter plays the particle
    /// systems on this object and its children.
    /// </summary>
    public bool _celebration;
    // Start is called before the first frame update
    void Start()
    {
        _gameManager = FindObjectOfType<GameManager>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void Celebration(int playerIndex)
    {

    }
    /// <summary>
    /// Does nothing to scores unless the game is started; the game mode is tested one branch after
    /// another, and each branch only scores for a ball entry.
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        // Stored before any mode check so the class helpers further down can find the scorer.
        _theCollider = collider;
        if (_gameManager._isGameStarted)
        {
            // Rumble and RoundRumble credit the last toucher on any ball entry, without checking
            // whether the goal is claimed.
            if (_gameManager._myGameMode == GameManager._GameMode.Rumble || _gameManager._myGameMode == GameManager._GameMode.RoundRumble)
            {
                // The ball's colliders sit on children of the object tagged Ball; the null check
                // keeps a collider with no parent from throwing on the tag read.
                if (collider.transform.parent != null && collider.transform.parent.tag == "Ball")
                {
                    // BallTouch is looked up from the collider's parents on each use; its
                    // _touchedBy enum value, cast to int, indexes the score, player and text
                    // arrays.
                    _gameManager._scores[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy]++;
                    _gameManager._players[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].GetComponent<PlayerControls>()._scoringFX.Play();
                    // The per-class tally is taken before any class change below, so the point is
                    // booked under the class the scorer had when scoring.
                    AddScorePerClass((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);
                    // Text is the player object's name, a colon and the new score, for example
                    // "Blue : 4".
                    _gameManager._uiManager._scoreTexts[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].text = _gameManager._players[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].name + " : " + _gameManager._scores[(int)collider.GetComponentInParent<BallTouch>()._touchedBy];
                    // Started by method name with the scorer index, so the goal light takes that
                    // player's team colour for one second.
                    StartCoroutine("LightUpGoal", (int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);
                    _gameManager._audioManager.PlaySound(_gameManager._audioManager._goalSound);
                    _gameManager._uiManager._liveScoreRecap.UpdatePlayerScore((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);
                    _gameManager._uiManager._scoreRecap.UpdatePlayerScore((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);


                    // Automatic advances only the scorer's class and AllAutomatic advances every
                    // player's; any other class mode leaves classes unchanged.
                    if (_gameManager._classMode == GameManager._ClassMode.Automatic)
                    {
                        ChangePlayerClass();
                    }

                    if (_gameManager._classMode == GameManager._ClassMode.AllAutomatic)
                    {
                        ChangeAllPlayersClasses();
                    }

                    // The reset comes after every read of the ball's BallTouch in this branch.
                    _gameManager.ResetBall();
                }
            }
            // Offense scores only on a claimed goal, and the points go to this goal's owner, not
            // to the toucher.
            if (_gameManager._myGameMode == GameManager._GameMode.Offense)
            {
                if (collider.transform.parent != null && collider.transform.parent.tag == "Ball")
                {
                    // The claim flag comes from the TerrainTrigger on this object or a parent; an
                    // unclaimed goal ignores the ball but still falls through to the celebration.
                    if (GetComponentInParent<TerrainTrigger>()._isClaimed)
                    {
                        // Own-side case: the toucher is the owner, or the toucher's team index
                        // equals the owner's slot.
                        if (_playerIndex == _theCollider.GetComponentInParent<BallTouch>()._touchedBy || _playerIndex == _gameManager._players[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].GetComponent<PlayerControls>()._myTeamIndex)
                        {
                            // Own-side goal gives the owner 3 points, e.g. 2 becomes 5; any other
                            // toucher gives the owner 1 point and a broken-heart effect instead.
                            _gameManager._scores[(int)_playerIndex] += 3;
                            _gameManager._players[(int)_playerIndex].GetComponent<PlayerControls>()._heartFX.Play();

                        }
                        else
                        {
                            _gameManager._scores[(int)_playerIndex]++;
                            _gameManager._players[(int)_playerIndex].GetComponent<PlayerControls>()._brokenHeartFX.Play();
                        }
                        // Tally goes to the owner, under the owner's current class.
                        AddScorePerClass((int)_playerIndex);
                        _gameManager._uiManager._scoreTexts[(int)_playerIndex].text = _gameManager._players[(int)_playerIndex].name + " : " + _gameManager._scores[(int)_playerIndex];
                        _gameManager._audioManager.PlaySound(_gameManager._audioManager._goalSound);
                        _gameManager._uiManager._liveScoreRecap.UpdatePlayerScore((int)_playerIndex);
                        _gameManager._uiManager._scoreRecap.UpdatePlayerScore((int)_playerIndex);

                        if (_gameManager._classMode == GameManager._ClassMode.Automatic)
                        {
                            ChangePlayerClass();
                        }

                        if (_gameManager._classMode == GameManager._ClassMode.AllAutomatic)
                        {
                            ChangeAllPlayersClasses();
                        }

                        _gameManager.ResetBall();
                    }
                }
                else
                {
                    // A non-ball entry leaves the method here, so the celebration block is
                    // skipped.
                    return;
                }
            }

            // Defense treats scores as lives, shown as "name's Lives : n", and only claimed goals
            // count.
            if (_gameManager._myGameMode == GameManager._GameMode.Defense)
            {
                if (collider.transform.parent != null && collider.transform.parent.tag == "Ball")
                {
                    if (GetComponentInParent<TerrainTrigger>()._isClaimed)
                    {
                        if (_playerIndex == _theCollider.GetComponentInParent<BallTouch>()._touchedBy || _playerIndex == _gameManager._players[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].GetComponent<PlayerControls>()._myTeamIndex)
                        {
                            // An own-side goal costs the owner a life only while at 5 or fewer,
                            // e.g. 3 becomes 2; at 6 or more nothing changes.
                            if (_gameManager._scores[(int)_playerIndex] <= 5)
                            {
                                _gameManager._scores[(int)_playerIndex]--;
                                _gameManager._players[(int)_playerIndex].GetComponent<PlayerControls>()._brokenHeartFX.Play();
                            }


                        }
                        else
                        {
                            // A goal by anyone else always costs the owner a life, and the toucher
                            // gains one only below 5, so 4 becomes 5 but 5 stays 5.
                            _gameManager._scores[(int)_playerIndex]--;
                            _gameManager._players[(int)_playerIndex].GetComponent<PlayerControls>()._brokenHeartFX.Play();

                            if (_gameManager._scores[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy] < 5)
                            {
                                _gameManager._scores[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy]++;
                                _gameManager._players[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].GetComponent<PlayerControls>()._heartFX.Play();
                            }

                        }
                        // Tally goes to the toucher in both cases.
                        AddScorePerClass((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);
                        // Both the owner's and the toucher's texts and recaps are refreshed, since
                        // either score may have changed.
                        _gameManager._uiManager._scoreTexts[(int)_playerIndex].text = _gameManager._players[(int)_playerIndex].name + "'s Lives : " + _gameManager._scores[(int)_playerIndex];
                        _gameManager._uiManager._scoreTexts[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].text = _gameManager._players[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].name + "'s Lives : " + _gameManager._scores[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy];
                        _gameManager._audioManager.PlaySound(_gameManager._audioManager._goalSound);
                        _gameManager._uiManager._liveScoreRecap.UpdatePlayerScore((int)_playerIndex);
                        _gameManager._uiManager._scoreRecap.UpdatePlayerScore((int)_playerIndex);
                        _gameManager._uiManager._liveScoreRecap.UpdatePlayerScore((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);
                        _gameManager._uiManager._scoreRecap.UpdatePlayerScore((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);

                        if (_gameManager._classMode == GameManager._ClassMode.Automatic)
                        {
                            ChangePlayerClass();
                        }

                        if (_gameManager._classMode == GameManager._ClassMode.AllAutomatic)
                        {
                            ChangeAllPlayersClasses();
                        }

                        _gameManager.ResetBall();
                    }
                }
                else
                {
                    // A non-ball entry leaves the method here, skipping the celebration.
                    return;
                }
            }

            // Bomb on a claimed goal raises every entry of the score array by one, whether or not
            // that slot has a player.
            if (_gameManager._myGameMode == GameManager._GameMode.Bomb)
            {
                if (collider.transform.parent != null && collider.transform.parent.tag == "Ball")
                {
                    if (GetComponentInParent<TerrainTrigger>()._isClaimed)
                    {
                        for (int i = 0; i < _gameManager._scores.Length; i++)
                        {
                            _gameManager._scores[i]++;
                            // Every slot's text switches to the "Score : n" format.
                            _gameManager._uiManager._scoreTexts[i].text = "Score : " + _gameManager._scores[i];
                        }
                        // Only the toucher gets the heart effect and the recap updates.
                        _gameManager._players[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].GetComponent<PlayerControls>()._heartFX.Play();
                        _gameManager._uiManager._liveScoreRecap.UpdatePlayerScore((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);
                        _gameManager._uiManager._scoreRecap.UpdatePlayerScore((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);
                        AddScorePerClass((int)collider.GetComponentInParent<BallTouch>()._touchedBy);
                        _gameManager._audioManager.PlaySound(_gameManager._audioManager._goalSound);
                        // The timer restarts at 15 and its text is redrawn at once.
                        _gameManager._timer = 15;
                        _gameManager._uiManager._timerText.text = "" + _gameManager._timer;

                        if (_gameManager._classMode == GameManager._ClassMode.Automatic)
                        {
                            ChangePlayerClass();
                        }

                        if (_gameManager._classMode == GameManager._ClassMode.AllAutomatic)
                        {
                            ChangeAllPlayersClasses();
                        }

                        _gameManager.ResetBall();
                        // After the ball reset, the TerrainManager found in the scene picks a new
                        // random goal.
                        FindObjectOfType<TerrainManager>().ActiveRandomGoal();
                    }

                }
            }
            // RandomRumble scores like Rumble but requires a claimed goal and picks a new random
            // goal afterwards.
            if (_gameManager._myGameMode == GameManager._GameMode.RandomRumble)
            {
                if (collider.transform.parent != null && collider.transform.parent.tag == "Ball")
                {
                    if (GetComponentInParent<TerrainTrigger>()._isClaimed)
                    {
                        _gameManager._scores[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy]++;
                        _gameManager._players[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].GetComponent<PlayerControls>()._scoringFX.Play();
                        _gameManager._uiManager._scoreTexts[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].text = _gameManager._players[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].name + " : " + _gameManager._scores[(int)collider.GetComponentInParent<BallTouch>()._touchedBy];
                        _gameManager._uiManager._liveScoreRecap.UpdatePlayerScore((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);
                        _gameManager._uiManager._scoreRecap.UpdatePlayerScore((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);
                        AddScorePerClass((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);
                        StartCoroutine("LightUpGoal", (int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);
                        _gameManager._audioManager.PlaySound(_gameManager._audioManager._goalSound);

                        if (_gameManager._classMode == GameManager._ClassMode.Automatic)
                        {
                            ChangePlayerClass();
                        }

                        if (_gameManager._classMode == GameManager._ClassMode.AllAutomatic)
                        {
                            ChangeAllPlayersClasses();
                        }

                        _gameManager.ResetBall();
                        FindObjectOfType<TerrainManager>().ActiveRandomGoal();

                    }
                }
            }

            // Regular, on a claimed goal: an own-side goal hands one point to each present player
            // outside the owner's team; otherwise the toucher gains one.
            if (_gameManager._myGameMode == GameManager._GameMode.Regular)
            {
                if (collider.transform.parent != null && collider.transform.parent.tag == "Ball")
                {
                    if (GetComponentInParent<TerrainTrigger>()._isClaimed)
                    {
                        if (_playerIndex == _theCollider.GetComponentInParent<BallTouch>()._touchedBy || _playerIndex == _gameManager._players[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].GetComponent<PlayerControls>()._myTeamIndex)
                        {
                            for (int i = 0; i < _gameManager._scores.Length; i++)
                            {
                                // Empty slots are skipped, and players whose team index equals
                                // this goal's owner slot get nothing.
                                if (_gameManager._players[i] != null && _playerIndex != _gameManager._players[i].GetComponent<PlayerControls>()._myTeamIndex)
                                {
                                    _gameManager._scores[i]++;
                                    _gameManager._uiManager._scoreTexts[i].text = "Score : " + _gameManager._scores[i];
                                    _gameManager._uiManager._liveScoreRecap.UpdatePlayerScore(i);
                                    _gameManager._uiManager._scoreRecap.UpdatePlayerScore(i);
                                }
                            }
                            // The broken-heart effect marks the toucher who scored against their
                            // own side.
                            _gameManager._players[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].GetComponent<PlayerControls>()._brokenHeartFX.Play();
                        }
                        else
                        {
                            // The toucher scored in someone else's goal: one point, "Score : n"
                            // text and the scoring effect.
                            _gameManager._scores[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy]++;
                            _gameManager._uiManager._scoreTexts[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].text = "Score : " + _gameManager._scores[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy];
                            _gameManager._uiManager._liveScoreRecap.UpdatePlayerScore((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);
                            _gameManager._uiManager._scoreRecap.UpdatePlayerScore((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);

                            _gameManager._players[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].GetComponent<PlayerControls>()._scoringFX.Play();
                        }
                        _gameManager._audioManager.PlaySound(_gameManager._audioManager._goalSound);
                        // Tally goes to the toucher whichever case applied.
                        AddScorePerClass((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy);

                        if (_gameManager._classMode == GameManager._ClassMode.Automatic)
                        {
                            ChangePlayerClass();
                        }

                        if (_gameManager._classMode == GameManager._ClassMode.AllAutomatic)
                        {
                            ChangeAllPlayersClasses();
                        }

                        _gameManager.ResetBall();
                    }
                }
                else
                {
                    // A non-ball entry returns here, skipping the celebration.
                    return;
                }
            }
        }



        // Reached when the game is not started, for any entry in Rumble, RoundRumble, Bomb and
        // RandomRumble, and for ball entries in the other modes.
        if (_celebration)
        {
            // This check only confirms that at least one particle system exists before all of them
            // are played.
            if (GetComponentInChildren<ParticleSystem>() != null)
            {
                var any = GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particle in any)
                {
                    particle.Play();
                }
            }
        }
    }


    /// <summary>
    /// Advances the last toucher's class by one and wraps after 3, e.g. 1 goes to 2 and 3 goes to
    /// 0.
    /// </summary>
    private void ChangePlayerClass()
    {
        int classIndex = _gameManager._players[((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy)].GetComponent<PlayerControls>()._myClassIndex;

        classIndex++;

        if (classIndex > 3)
        {
            classIndex = 0;
        }


        // ChangeClass receives the player slot and the new class index.
        _gameManager._players[(int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy].GetComponent<PlayerControls>().ChangeClass((int)_theCollider.GetComponentInParent<BallTouch>()._touchedBy, classIndex);

    }
    /// <summary>
    /// Applies the same wrap-around step to each slot holding a player with PlayerControls, passing
    /// that player's own _myPlayerIndex.
    /// </summary>
    private void ChangeAllPlayersClasses()
    {
        for (int i = 0; i < _gameManager._players.Length; i++)
        {
            if (_gameManager._players[i] != null)
            {
                PlayerControls thePlayer = _gameManager._players[i].GetComponent<PlayerControls>();
                if (thePlayer != null)
                {
                    int classIndex = thePlayer._myClassIndex;

                    classIndex++;

                    if (classIndex > 3)
                    {
                        classIndex = 0;
                    }

                    thePlayer.ChangeClass((int)thePlayer._myPlayerIndex, classIndex);
                }

            }

        }

    }
    /// <summary>
    /// Adds one to the scorer's per-class tally: classes 0 to 3 map to components x, y, z and w,
    /// and any other class index adds nothing.
    /// </summary>
    private void AddScorePerClass(int playerIndex)
    {
        switch (_gameManager._players[playerIndex].GetComponent<PlayerControls>()._myClassIndex)
        {
            case 0:
                _gameManager._scoresPerClass[playerIndex].x++;
                break;
            case 1:
                _gameManager._scoresPerClass[playerIndex].y++;
                break;
            case 2:
                _gameManager._scoresPerClass[playerIndex].z++;
                break;
            case 3:
                _gameManager._scoresPerClass[playerIndex].w++;
                break;

        }
    }

    /// <summary>
    /// Finds the first Light under this trigger's parent, sets it to the player's team colour,
    /// waits one second, then restores the terrain's base goal colour.
    /// </summary>
    public IEnumerator LightUpGoal(int playerIndex)
    {
        transform.parent.GetComponentInChildren<Light>().color = _gameManager._teamColors[playerIndex];
        yield return new WaitForSeconds(1f);
        transform.parent.GetComponentInChildren<Light>().color = _gameManager._terrainManager._baseGoalColor;
    }

}
