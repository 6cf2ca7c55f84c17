/*
 * Runs one goal area: every frame it sets the goal's doors and whether the ball can pass its
 * blocker, and it shows or hides the goal's tutorial text. While a player stands in the trigger,
 * OnTriggerStay reads that player's XInput pad. X claims the goal for the player's team, or joins
 * the team that already holds it. B releases the goal and sends the player back to their own team.
 * The state shared with other scripts is _isClaimed and _teamIndex, the child GoalTrigger's
 * _playerIndex, and the PlayerControls fields _myTeamIndex, _hasClaimed and _myMarker. Start fills
 * the references that Update and OnTriggerStay rely on.
 */
using UnityEngine;
using XInputDotNetPure;

public class TerrainTrigger : MonoBehaviour 
{
    /// <summary>
    /// Filled in Start; read for the game mode, the ready and timer flags, the ball, team colors
    /// and the UI.
    /// </summary>
    public GameManager _gameManager;

    public Collider _myCollider;
    public GoalTrigger _myGoalTrigger;

    /// <summary>
    /// True while a team owns this goal. X sets it and B clears it; SetGoalBlocker and Tutorial
    /// read it every frame.
    /// </summary>
    public bool _isClaimed;
    /// <summary>
    /// Player index of the claiming team's leader, and the index into _teamColors. It is copied
    /// into the child GoalTrigger's _playerIndex each time it changes.
    /// </summary>
    public PlayerIndex _teamIndex;

    /// <summary>
    /// Start does not set this. SetGoalBlocker switches collision between this box and the ball's
    /// sphere collider.
    /// </summary>
    public BoxCollider _myGoalBlocker;

    public GameObject _turorialGO;

    void Start()
    {
        _gameManager = FindObjectOfType<GameManager>();

        _myCollider = GetComponent<BoxCollider>();

        _myGoalTrigger = transform.GetComponentInChildren<GoalTrigger>();

        // Needs a Tutorial component somewhere under this object; without one, .gameObject is
        // taken on null and Start throws.
        _turorialGO = transform.GetComponentInChildren<Tutorial>().gameObject;
    }

    void Update()
    {
        // Runs every frame, so a claim or release made in OnTriggerStay opens or closes the doors
        // on the next Update.
        SetGoalBlocker();

        // The tutorial stays hidden in Normal, Rumble and Bomb, and in every mode once the game
        // has started. In other modes, such as Offense, it shows until _isGameStarted.
        if (_gameManager._myGameMode == GameManager._GameMode.Normal || _gameManager._myGameMode == GameManager._GameMode.Rumble || _gameManager._myGameMode == GameManager._GameMode.Bomb || _gameManager._isGameStarted)
        {
            _turorialGO.SetActive(false);
        }
        else
        {
            _turorialGO.SetActive(true);
        }
    }

    /// <summary>
    /// Looks up the first child Animator on every call and sets its "_isOpened" bool. If there is
    /// no Animator, nothing happens.
    /// </summary>
    public void OpenCloseDoors(bool isOpened)
    {
        if (GetComponentInChildren<Animator>() != null)
        {
            GetComponentInChildren<Animator>().SetBool("_isOpened", isOpened);
        }
    }

    /// <summary>
    /// Opening the goal means open doors plus a ball that ignores the blocker. Outside Rumble, a
    /// goal opens only when the game is ready and the goal is claimed. In Rumble, every goal opens
    /// as soon as the game is ready. Example: Offense, ready, unclaimed: the doors stay shut and
    /// the ball collides with the blocker.
    /// </summary>
    public void SetGoalBlocker()
    {
        if (_gameManager._myGameMode != GameManager._GameMode.Rumble)
        {
            if (_gameManager._isGameReady)
            {
                if (_isClaimed)
                {
                    OpenCloseDoors(true);
                    
                    // Needs a SphereCollider under the ball. Passing true lets the ball move
                    // through the blocker into the goal.
                    Physics.IgnoreCollision(_gameManager._ball.GetComponentInChildren<SphereCollider>(), _myGoalBlocker, true);
                }
                else
                {
                    OpenCloseDoors(false);

                    Physics.IgnoreCollision(_gameManager._ball.GetComponentInChildren<SphereCollider>(), _myGoalBlocker, false);
                }
            }
            else
            {
                // Before the game is ready every goal stays closed, whatever its claim state.
                OpenCloseDoors(false);

                Physics.IgnoreCollision(_gameManager._ball.GetComponentInChildren<SphereCollider>(), _myGoalBlocker, false);
            }
        }
        else if (_gameManager._myGameMode == GameManager._GameMode.Rumble)
        {
            if (_gameManager._isGameReady)
            {
                OpenCloseDoors(true);

                Physics.IgnoreCollision(_gameManager._ball.GetComponentInChildren<SphereCollider>(), _myGoalBlocker, true);
            }
            else
            {
                OpenCloseDoors(false);

                Physics.IgnoreCollision(_gameManager._ball.GetComponentInChildren<SphereCollider>(), _myGoalBlocker, false);
            }
        }
        else if (_gameManager._myGameMode == GameManager._GameMode.Normal)
        {
            OpenCloseDoors(false);

            Physics.IgnoreCollision(_gameManager._ball.GetComponentInChildren<SphereCollider>(), _myGoalBlocker, false);
        }
    }

    void OnTriggerEnter(Collider collider)
    {

    }

    void OldOnTriggerStay(Collider collider)
    {
        if (collider.GetComponent<PlayerControls>() != null)
        {
            if (collider.GetComponent<PlayerControls>()._gameManager._myGameMode == GameManager._GameMode.Offense || collider.GetComponent<PlayerControls>()._gameManager._myGameMode == GameManager._GameMode.Defense)
            {
                PlayerControls tempPlayerControls = collider.GetComponent<PlayerControls>();

                if (GamePad.GetState(collider.GetComponent<PlayerControls>()._myPlayerIndex).Buttons.Y == ButtonState.Pressed)
                {
                    if (collider.tag == "Player")
                    {
                        if (!_isClaimed && collider.GetComponent<PlayerControls>()._myPlayerIndex == collider.GetComponent<PlayerControls>()._myTeamIndex)
                        {
                            _teamIndex = tempPlayerControls._myPlayerIndex;
                            transform.GetComponentInChildren<GoalTrigger>()._playerIndex = _teamIndex;
                            MeshRenderer[] tempMeshRenderers = GetComponentsInChildren<MeshRenderer>();
                            foreach (MeshRenderer meshRenderer in tempMeshRenderers)
                            {
                                if (meshRenderer.tag == "Flag")
                                {
                                    meshRenderer.material.color = collider.GetComponent<PlayerControls>()._gameManager._teamColors[(int)collider.GetComponent<PlayerControls>()._myPlayerIndex];
                                }
                            }

                            tempPlayerControls._hasClaimed = true;
                            _isClaimed = true;
                        }

                        if (_isClaimed && !tempPlayerControls._hasClaimed)
                        {
                            tempPlayerControls._myTeamIndex = _teamIndex;
                            tempPlayerControls._myMarker.color = _gameManager._teamColors[(int)_teamIndex];
                            tempPlayerControls._hasClaimed = true;
                        }
                    }

                    tempPlayerControls._isReady = true;
                }
            }
        }
    }

    /// <summary>
    /// Called on each physics step while a collider stays inside. Because the pad is tested for
    /// "pressed" rather than "just pressed", holding a button repeats the action every step. The
    /// _isClaimed and _hasClaimed checks keep a held X from doing anything twice.
    /// </summary>
    void OnTriggerStay(Collider collider)
    {
        if (collider.GetComponent<PlayerControls>() != null)
        {
            // X acts only outside Normal mode and before the match timer starts, so teams are
            // fixed once play begins.
            if (GamePad.GetState(collider.GetComponent<PlayerControls>()._myPlayerIndex).Buttons.X == ButtonState.Pressed && _gameManager._myGameMode != GameManager._GameMode.Normal && !_gameManager._isTimerStarted)
            {
                PlayerControls tempPlayerControls = collider.GetComponent<PlayerControls>();

                if (_gameManager._myGameMode == GameManager._GameMode.Offense || _gameManager._myGameMode == GameManager._GameMode.Defense || _gameManager._myGameMode == GameManager._GameMode.Regular)
                {
                    if (collider.tag == "Player")
                    {
                        // Only a player still leading their own team (team index equals player
                        // index) and holding no goal yet can claim. A player who joined another
                        // team must press B first.
                        if (!_isClaimed && !tempPlayerControls._hasClaimed && collider.GetComponent<PlayerControls>()._myPlayerIndex == collider.GetComponent<PlayerControls>()._myTeamIndex)
                        {
                            // The claimer's own index becomes the team index and the GoalTrigger's
                            // owner, and every renderer tagged "Flag" takes that player's team
                            // color.
                            _teamIndex = tempPlayerControls._myPlayerIndex;
                            transform.GetComponentInChildren<GoalTrigger>()._playerIndex = _teamIndex;
                            MeshRenderer[] tempMeshRenderers = GetComponentsInChildren<MeshRenderer>();
                            foreach (MeshRenderer meshRenderer in tempMeshRenderers)
                            {
                                if (meshRenderer.tag == "Flag")
                                {
                                    meshRenderer.material.color = collider.GetComponent<PlayerControls>()._gameManager._teamColors[(int)collider.GetComponent<PlayerControls>()._myPlayerIndex];
                                }
                            }
                            // Skinned flags can carry several materials, and each one is tinted,
                            // not only the first.
                            SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
                            foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
                            {
                                if (skinnedMeshRenderer.tag == "Flag")
                                {
                                    for (int i = 0; i < skinnedMeshRenderer.materials.Length; i++)
                                    {
                                        skinnedMeshRenderer.materials[i].color = collider.GetComponent<PlayerControls>()._gameManager._teamColors[(int)collider.GetComponent<PlayerControls>()._myPlayerIndex];
                                    }
                                }
                            }
                            // Passing true includes inactive objects, so lights switched off by an
                            // earlier release are found and switched on again.
                            Light[] tempLights = transform.GetComponentsInChildren<Light>(true);
                            foreach (Light light in tempLights)
                            {
                                light.enabled = true;
                                light.color = collider.GetComponent<PlayerControls>()._gameManager._teamColors[(int)collider.GetComponent<PlayerControls>()._myPlayerIndex];
                            }
                            tempPlayerControls._hasClaimed = true;
                            _isClaimed = true;
                            // Refreshes the live recap entry for the claimer so the new team shows
                            // there.
                            _gameManager._uiManager._liveScoreRecap.UpdatePlayerScore((int)tempPlayerControls._myPlayerIndex);
                        }

                        // Runs in the same step as the claim block. The claimer has just set
                        // _hasClaimed and skips it. Any other player who presses X on a claimed
                        // goal joins that team: they take its index and its marker color.
                        if (_isClaimed && !tempPlayerControls._hasClaimed)
                        {
                            tempPlayerControls._myTeamIndex = _teamIndex;
                            tempPlayerControls._myMarker.color = _gameManager._teamColors[(int)_teamIndex];
                            tempPlayerControls._hasClaimed = true;
                            _gameManager._uiManager._liveScoreRecap.UpdatePlayerScore((int)tempPlayerControls._myPlayerIndex);
                        }
                    }
                }
            }

            // B has the same gates as X: a mode other than Normal and a timer that has not
            // started.
            if (GamePad.GetState(collider.GetComponent<PlayerControls>()._myPlayerIndex).Buttons.B == ButtonState.Pressed && _gameManager._myGameMode != GameManager._GameMode.Normal && !_gameManager._isTimerStarted)
            {
                PlayerControls tempPlayerControls = collider.GetComponent<PlayerControls>();

                if (_gameManager._myGameMode == GameManager._GameMode.Offense || _gameManager._myGameMode == GameManager._GameMode.Defense || _gameManager._myGameMode == GameManager._GameMode.Regular)
                {
                    if (collider.tag == "Player")
                    {
                        // On a claimed goal, pressing B resets the goal itself. It becomes
                        // unowned, its flags turn white and its lights go back to the terrain's
                        // base goal color.
                        if (_isClaimed)
                        {
                            collider.GetComponent<PlayerControls>()._myTeamIndex = collider.GetComponent<PlayerControls>()._myPlayerIndex;
                            // The index is overwritten with the presser's index even though the
                            // goal becomes unclaimed. Tutorial reads _teamIndex only while
                            // _isClaimed is true.
                            _teamIndex = tempPlayerControls._myPlayerIndex;
                            transform.GetComponentInChildren<GoalTrigger>()._playerIndex = _teamIndex;

                            MeshRenderer[] tempMeshRenderers = GetComponentsInChildren<MeshRenderer>();
                            foreach (MeshRenderer meshRenderer in tempMeshRenderers)
                            {
                                if (meshRenderer.tag == "Flag")
                                {
                                    meshRenderer.material.color = Color.white;
                                }
                            }

                            SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
                            foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
                            {
                                if (skinnedMeshRenderer.tag == "Flag")
                                {
                                    for (int i = 0; i < skinnedMeshRenderer.materials.Length; i++)
                                    {
                                        skinnedMeshRenderer.materials[i].color = Color.white;
                                    }
                                }
                            }

                            Light[] tempLights = transform.GetComponentsInChildren<Light>(true);
                            foreach (Light light in tempLights)
                            {
                                // Lights tagged "Flag" stay on but are recolored; all other lights
                                // are switched off, and X's include-inactive lookup brings them
                                // back later.
                                if(light.tag != "Flag")
                                {
                                    light.enabled = false;
                                }
                                light.color = _gameManager._terrainManager._baseGoalColor;
                            }
                            tempPlayerControls._hasClaimed = false;
                            _isClaimed = false;
                            _gameManager._uiManager._liveScoreRecap.UpdatePlayerScore((int)tempPlayerControls._myPlayerIndex);
                        }

                        // Runs whether or not the goal was claimed. The presser returns to their
                        // own team and color and gets _hasClaimed cleared, so they can claim or
                        // join again. Example: player 2 has joined player 0's goal and presses B
                        // inside it. Player 2 is back on team 2 with their own marker color.
                        tempPlayerControls._myTeamIndex = tempPlayerControls._myPlayerIndex;
                        tempPlayerControls._myMarker.color = _gameManager._teamColors[(int)tempPlayerControls._myPlayerIndex];
                        tempPlayerControls._hasClaimed = false;
                        _gameManager._uiManager._liveScoreRecap.UpdatePlayerScore((int)tempPlayerControls._myPlayerIndex);
                    }
                }
            }
        }
    }
}
