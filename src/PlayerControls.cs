/*
 * Drives one gamepad-controlled character: each physics step it reads an XInput pad, turns the
 * left stick into forces and facing, and turns button edges into class specials, ready toggles,
 * customisation and class changes. GetGamePadKeys moves the current pad snapshot into the input
 * manager's previous-state array before reading a new one, and every button handler compares those
 * two entries. Pressing A calls Special and releasing it calls EndSpecial; between them,
 * string-named coroutines repeat the effect by restarting themselves until stopped by that name.
 * ChangeClass rebuilds the model through GameManager, then ClassParams resets mass, speed force
 * and class index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;

public class PlayerControls : MonoBehaviour
{
    #region MyParams

    /// <summary>
    /// Replaced in Awake by a scene search; supplies the game mode, team colours, player list and
    /// the shared pad state arrays.
    /// </summary>
    public GameManager _gameManager;
    /// <summary>
    /// Toggled by Y only before the match timer starts; while true, Update hides the ready button
    /// sprite.
    /// </summary>
    public bool _isReady;
    public SpriteRenderer _readyButton;
    #endregion

    #region MyGamePadDetector

    /// <summary>
    /// Chooses which pad is read, and cast to int it indexes the team colours, the player list and
    /// both pad state arrays, so it must be in range for all of them.
    /// </summary>
    public PlayerIndex _myPlayerIndex;
    /// <summary>
    /// Copied from the player index in Start and written into BallTouch._touchedBy by the Mage and
    /// Warrior specials.
    /// </summary>
    public PlayerIndex _myTeamIndex;
    /// <summary>
    /// Values 0 to 3 follow the enum order Hunter, Mage, Rogue, Warrior, as ClassParams assigns
    /// them; the shoulder buttons step it with wrap-around.
    /// </summary>
    public int _myClassIndex;
    /// <summary>
    /// Velocity magnitude divided by 10, e.g. 15 units per second gives 1.5; above 0.1 the animator
    /// shows running.
    /// </summary>
    public float _currentSpeed;
    /// <summary>
    /// Set by ClassParams to mass times 100, so every class gets the same acceleration at full
    /// stick: 300 / 3 = 500 / 5 = 100.
    /// </summary>
    public float _mySpeedForce;
    /// <summary>
    /// Enabled by FixedUpdate only while the character is above a height of 0.75.
    /// </summary>
    public ConstantForce _constantForce;

    public Animator _myAnimator;
    public Rigidbody _myRigidBody;

    public GameObject _myModel;
    public SpriteRenderer _myMarker;

    /// <summary>
    /// Reused each step the Hunter aims; starts one unit above the character and points along its
    /// forward.
    /// </summary>
    private Ray ray;
    /// <summary>
    /// Aim line for the Hunter: widened while charging, stretched to the ray hit while A is held,
    /// then hidden and reset to 0.25 wide by EndSpecial.
    /// </summary>
    public LineRenderer _huntTarget;

    /// <summary>
    /// Left stick with a circular dead zone, each axis in -1 to 1; x drives world X and y drives
    /// world Z.
    /// </summary>
    public Vector2 _myControllerAxis;

    #endregion

    #region MyClass

    /// <summary>
    /// Member order matches the class indices 0 to 3 used by ClassParams, the shoulder cycling and
    /// the D-pad picks.
    /// </summary>
    public enum _Class
    {
        Hunter,
        Mage,
        Rogue,
        Warrior,
    };

    public _Class _myClass;

    /// <summary>
    /// Prefab spawned by EndSpecial when a Hunter releases A while aiming.
    /// </summary>
    public GameObject _arrow;
    /// <summary>
    /// Hunter charge level: SpecialHunter raises it by one every 0.35 s while below 5, so from the
    /// reset value 2 it reaches 3, 4 and 5 after about 1.05 s; it scales both the arrow's impulse
    /// and its size.
    /// </summary>
    public float _arrowMass;

    #endregion

    #region MyCustom

    public bool _hasClaimed;
    /// <summary>
    /// Found in OpenCloseCharacterCustomisation, including an inactive child camera, and shown or
    /// hidden with each toggle.
    /// </summary>
    public Camera _charCamera;
    /// <summary>
    /// While true, Update makes the rigidbody kinematic and the D-pad edits looks instead of
    /// picking a class.
    /// </summary>
    public bool _isCustomizing;

    #endregion

    #region MyStuff
    /// <summary>
    /// Blocks both button and stick reading in FixedUpdate; Stuned clears it one second after that
    /// coroutine starts.
    /// </summary>
    public bool _isStun;
    public ParticleSystem _stunedFX;
    /// <summary>
    /// Played at the end of every ClassParams call.
    /// </summary>
    public ParticleSystem _changeClassFX;
    public ParticleSystem _scoringFX;
    public ParticleSystem _brokenHeartFX;
    public ParticleSystem _heartFX;
    #endregion

    /// <summary>
    /// Start reads _gameManager's team colours without a null check, so this lookup needs a
    /// GameManager in the scene.
    /// </summary>
    private void Awake()
    {
        _myRigidBody = GetComponent<Rigidbody>();
        _gameManager = FindObjectOfType<GameManager>();
        _constantForce = GetComponent<ConstantForce>();
    }

    /// <summary>
    /// The marker takes the team colour at the player's index, and the team index starts equal to
    /// the player index.
    /// </summary>
    void Start()
    {
        _myMarker = GetComponentInChildren<SpriteRenderer>();
        _myMarker.color = _gameManager._teamColors[(int)_myPlayerIndex];
        _myControllerAxis = new Vector2(0, 0);

        _huntTarget = GetComponentInChildren<LineRenderer>();
        _myTeamIndex = _myPlayerIndex;
    }

    /// <summary>
    /// Kinematic while customising or in charCustom mode, so stick forces and collisions do not
    /// move the character there; the ready button shows only when the player is not ready and the
    /// mode is not charCustom.
    /// </summary>
    void Update()
    {
        if (_myRigidBody != null)
        {
            if (_isCustomizing || _gameManager._myGameMode == GameManager._GameMode.charCustom)
            {
                _myRigidBody.isKinematic = true;
            }
            else
            {
                _myRigidBody.isKinematic = false;
            }
        }
        if (_isReady || _gameManager._myGameMode == GameManager._GameMode.charCustom)
        {
            _readyButton.gameObject.SetActive(false);
        }
        else
        {
            _readyButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Input runs at the physics rate so the forces it adds match the simulation step; e.g. at y =
    /// 1.2 the constant force is on, at y = 0.5 it is off.
    /// </summary>
    void FixedUpdate()
    {
        if (transform.position.y > 0.75f)
        {
            _constantForce.enabled = true;
        }
        else
        {
            _constantForce.enabled = false;
        }
        if (!_isStun && _gameManager._myGameMode != GameManager._GameMode.charCustom)
        { // Keys
            GetGamePadKeys((int)_myPlayerIndex);
        }
        // Unlike buttons, the stick is still read in charCustom mode; the body is kinematic then,
        // so only the facing changes.
        if (!_isStun)
        { //Axis 
            GetControllerAxis();
        }
    }

    /// <summary>
    /// The copy before the read makes prevState one fixed step older than state; the Pressed and
    /// Released edge checks in the handlers depend on exactly one call per step for this player.
    /// </summary>
    void GetGamePadKeys(int i)
    {
        _gameManager._inputManager._prevState[i] = _gameManager._inputManager._state[i];
        _gameManager._inputManager._state[i] = GamePad.GetState((PlayerIndex)i);

        if (_gameManager._inputManager._state[i].IsConnected)
        {
            // Handlers run only when the pad is connected and the player slot at this index is
            // filled.
            if (_gameManager._players[i] != null)
            {
                if (_gameManager._myGameMode != GameManager._GameMode.charCustom)
                { // A Buttons and co
                    ButtonA(i);
                    ButtonY(i);
                    ButtonStart(i);
                }

                // Class cycling and the D-pad run before the game starts in any class mode, and
                // after the start only in Free mode.
                if (_gameManager._classMode == GameManager._ClassMode.Free || !_gameManager._isGameStarted)
                {
                    ButtonLTrigger(i);
                    ButtonRTrigger(i);
                }
                if (_gameManager._classMode == GameManager._ClassMode.Free || !_gameManager._isGameStarted)
                {
                    ButtonDPadUp(i);
                    ButtonDPadDown(i);
                    ButtonDPadLeft(i);
                    ButtonDPadRight(i);
                }
            }
            else
            {
                Debug.Log("null");
            }
        }
    }

    /// <summary>
    /// The pad is queried twice, once for X and once for Y, both with the circular dead zone.
    /// </summary>
    void GetControllerAxis()
    {
        _myControllerAxis = new Vector2(GamePad.GetState(_myPlayerIndex, GamePadDeadZone.Circular).ThumbSticks.Left.X,
            GamePad.GetState(_myPlayerIndex, GamePadDeadZone.Circular).ThumbSticks.Left.Y);

        // While the Hunter aims, no movement force is added, but the stick still turns the
        // character to steer the shot.
        if (!_myAnimator.GetBool("isSpecialHunter"))
        {
            if (_myRigidBody != null)
            {
                // Forces act along world axes, e.g. a Hunter at full right stick gets 300 along +X
                // each step.
                _myRigidBody.AddForce(Vector3.right * _myControllerAxis.x * _mySpeedForce, ForceMode.Force);
                _myRigidBody.AddForce(Vector3.forward * _myControllerAxis.y * _mySpeedForce, ForceMode.Force);
            }
        }

        // Looking at a point offset from the position by the stick vector faces the stick
        // direction on the ground plane, e.g. stick (0, 1) faces +Z.
        Vector3 vecLook = new Vector3(_myControllerAxis.x, 0, _myControllerAxis.y) + transform.position;
        transform.LookAt(vecLook);


        _currentSpeed = _myRigidBody.velocity.magnitude / 10;
        if (_myAnimator != null)
        {
            _myAnimator.SetFloat("mySpeed", _currentSpeed);
            if (_currentSpeed > 0.1f)
            {
                _myAnimator.SetBool("isRunning", true);
            }
            else
            {
                _myAnimator.SetBool("isRunning", false);
            }
        }

        if (_myRigidBody != null)
        {
            // Rogue skips the clamp, so its dash impulses can push it past 20 on a local axis.
            if (_myClass != _Class.Rogue)
            {
                Vector3 _myLocalVel = transform.InverseTransformDirection(_myRigidBody.velocity);

                // Each local axis is clamped on its own, e.g. local velocity (25, 0, -30) becomes
                // (20, 0, -20).
                _myLocalVel.x = Mathf.Clamp(_myLocalVel.x, -20, 20);
                _myLocalVel.y = Mathf.Clamp(_myLocalVel.y, -20, 20);
                _myLocalVel.z = Mathf.Clamp(_myLocalVel.z, -20, 20);

                _myRigidBody.velocity = transform.TransformDirection(_myLocalVel);
            }
        }
    }

    #region ClassManager

    /// <summary>
    /// The scale reset undoes the Warrior's 1.5 growth, and the body stays kinematic while the
    /// model is destroyed and GameManager creates the new one. ClassParams then branches on
    /// _myClass as it stands after CreateCharacter returns.
    /// </summary>
    public void ChangeClass(int playerIndex, int nextClassIndex)
    {
        transform.localScale = new Vector3(1, 1, 1);
        _myRigidBody.isKinematic = true;
        _isCustomizing = false;
        Destroy(_myModel);
        _gameManager.CreateCharacter(playerIndex, nextClassIndex);
        _myRigidBody.isKinematic = false;
        ClassParams();
    }

    /// <summary>
    /// Stopping all four coroutines by name ends any repeating special of the old class before the
    /// new class is configured.
    /// </summary>
    public void ClassParams()
    {
        StopCoroutine("SpecialHunter");
        StopCoroutine("SpecialMage");
        StopCoroutine("SpecialRogue");
        StopCoroutine("SpecialWarrior");

        // EndSpecial runs for the new class; Hunter is left out, so a class change never fires its
        // arrow.
        if (_myClass != _Class.Hunter)
        {
            EndSpecial();
        }

        if (_myClass == _Class.Hunter)
        {
            _myClassIndex = 0;
            _myRigidBody.mass = 3;
            _mySpeedForce = _myRigidBody.mass * 100;
            _huntTarget = GetComponentInChildren<LineRenderer>();
        }

        if (_myClass == _Class.Mage)
        {
            _myClassIndex = 1;
            _myRigidBody.mass = 2;
            _mySpeedForce = _myRigidBody.mass * 100;
        }

        if (_myClass == _Class.Rogue)
        {
            _myClassIndex = 2;
            _myRigidBody.mass = 5;
            _mySpeedForce = _myRigidBody.mass * 100;
            // The trail is found even when inactive, switched on and coloured with the player's
            // team colour.
            TrailRenderer tr = GetComponentInChildren<TrailRenderer>(true);
            if (tr != null)
            {
                tr.gameObject.SetActive(true);
                tr.startColor = _gameManager._teamColors[(int)_myPlayerIndex];
                tr.endColor = _gameManager._teamColors[(int)_myPlayerIndex];
            }
        }

        if (_myClass == _Class.Warrior)
        {
            _myClassIndex = 3;
            _myRigidBody.mass = 5;
            _mySpeedForce = _myRigidBody.mass * 100;
        }
        _changeClassFX.Play();
    }
    #endregion

    #region MyClassSpecial
    /// <summary>
    /// Runs once on the A press; the Mage, Rogue and Warrior branches fire an immediate effect, and
    /// every branch starts a coroutine that repeats until EndSpecial or ClassParams stops it.
    /// </summary>
    void Special()
    {
        if (_myClass == _Class.Hunter)
        {
            _myAnimator = GetComponentInChildren<Animator>();
            // This flag stops stick movement and lets the held-A code in ButtonA draw the aim
            // line.
            _myAnimator.SetBool("isSpecialHunter", true);

            if (_huntTarget == null)
            {
                _huntTarget = GetComponentInChildren<LineRenderer>();
            }

            StartCoroutine("SpecialHunter");
        }

        if (_myClass == _Class.Mage)
        {
            _myAnimator = GetComponentInChildren<Animator>();
            _myAnimator.SetBool("isSpecialMage", true);

            Vector3 explosionPos = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
            // Bodies within 3 units of a point one unit above the character, except this one, get
            // an explosion force of 5000; a body with several colliders in range is pushed once
            // per collider.
            Collider[] colliders = Physics.OverlapSphere(explosionPos, 3);
            foreach (Collider hit in colliders)
            {
                Rigidbody rb = hit.GetComponentInParent<Rigidbody>();
                if (rb != null && rb != _myRigidBody)
                {
                    rb.AddExplosionForce(5000, explosionPos, 3, 0);
                    if (hit.GetComponentInParent<BallTouch>() != null)
                    {
                        // A hit ball is credited to this team and the pad rumbles.
                        hit.GetComponentInParent<BallTouch>()._touchedBy = _myTeamIndex;
                        StartCoroutine("Vibration", (int)_myPlayerIndex);
                    }
                 }
            }

            // The effect is searched on the current model, including inactive children, and tinted
            // with the team colour.
            ParticleSystem tempPs = _myModel.GetComponentInChildren<ParticleSystem>(true);
            ParticleSystem.MainModule tempMainps = tempPs.main;
            tempMainps.startColor = new ParticleSystem.MinMaxGradient(_gameManager._teamColors[(int)_myPlayerIndex]);
            tempPs.gameObject.SetActive(true);
            tempPs.Play();
            GetComponentInChildren<AudioSource>().Play();
            StartCoroutine("SpecialMage");
        }

        if (_myClass == _Class.Rogue)
        {
            // An impulse of 50 forward; at the Rogue's mass of 5 that adds 10 units per second.
            _myRigidBody.AddForce(transform.forward * 50, ForceMode.Impulse);
            GetComponentInChildren<AudioSource>().Play();
            StartCoroutine("SpecialRogue");
        }

        if (_myClass == _Class.Warrior)
        {
            // Balls within 3 units are credited to this team; the BallTouch is read from the
            // rigidbody's own object.
            Collider[] colliders = Physics.OverlapSphere(transform.position, 3);
            foreach (Collider hit in colliders)
            {
                Rigidbody rb = hit.GetComponentInParent<Rigidbody>();
                if (rb != null)
                {
                    if (rb.tag == "Ball")
                    {
                        rb.GetComponent<BallTouch>()._touchedBy = _myTeamIndex;
                    }
                }
                else
                {
                    continue;
                }
            }

            ParticleSystem tempPs = _myModel.GetComponentInChildren<ParticleSystem>(true);
            ParticleSystem.MainModule tempMainps = tempPs.main;
            tempMainps.startColor = new ParticleSystem.MinMaxGradient(_gameManager._teamColors[(int)_myPlayerIndex]);
            tempPs.gameObject.SetActive(true);
            tempPs.Play();

            _myAnimator = GetComponentInChildren<Animator>();
            _myAnimator.SetBool("isSpecialWarrior", true);
            // Mass 10 and scale 1.5 last until EndSpecial restores 5 and 1.
            _myRigidBody.mass = 10;
            transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            GetComponentInChildren<AudioSource>().Play();
            StartCoroutine("SpecialWarrior");
        }
    }

    /// <summary>
    /// Called on A release and by ClassParams; each branch undoes what its special set, and the
    /// Hunter branch fires the arrow first if the aim flag is still set.
    /// </summary>
    public void EndSpecial()
    {
        if (_myClass == _Class.Hunter)
        {
            if (_myAnimator.GetBool("isSpecialHunter"))
            {
                GetComponentInChildren<AudioSource>().Play();
                // The arrow spawns one unit above the character with the rotation of this player's
                // list entry and ignores collisions with that entry's capsule and box colliders.
                GameObject tempArrow = Instantiate(_arrow, new Vector3(transform.position.x, transform.position.y + 1, transform.position.z), _gameManager._players[(int)_myPlayerIndex].transform.rotation);
                tempArrow.GetComponent<Arrow>()._myPlayerIndex = _myPlayerIndex;
                Physics.IgnoreCollision(tempArrow.GetComponent<BoxCollider>(), _gameManager._players[(int)_myPlayerIndex].GetComponent<CapsuleCollider>());
                Physics.IgnoreCollision(tempArrow.GetComponent<BoxCollider>(), _gameManager._players[(int)_myPlayerIndex].GetComponent<BoxCollider>());
                // Impulse is 50 times the charge, e.g. 250 at charge 5, and the scale is half the
                // charge, e.g. 2.5; the arrow is destroyed after one second.
                tempArrow.GetComponent<Rigidbody>().AddForce(transform.forward * 50 * _arrowMass, ForceMode.Impulse);
                tempArrow.GetComponent<Arrow>().transform.localScale = new Vector3(_arrowMass / 2, _arrowMass / 2, _arrowMass / 2);
                tempArrow.GetComponentInChildren<TrailRenderer>().startColor = _gameManager._teamColors[(int)_myPlayerIndex];
                tempArrow.GetComponentInChildren<TrailRenderer>().endColor = _gameManager._teamColors[(int)_myPlayerIndex];
                Destroy(tempArrow, 1);
            }
            _myAnimator = GetComponentInChildren<Animator>();
            _myAnimator.SetBool("isSpecialHunter", false);
            StopCoroutine("SpecialHunter");
            // Resets the charge to 2 so the next aim starts from the same level.
            _arrowMass = 2;
            _huntTarget.enabled = false;
            _huntTarget.startWidth = 0.25f;
            _huntTarget.endWidth = 0.25f;
        }

        if (_myClass == _Class.Mage)
        {
            _myAnimator = GetComponentInChildren<Animator>();
            GetComponentInChildren<AudioSource>().Stop();
            _myAnimator.SetBool("isSpecialMage", false);
            StopCoroutine("SpecialMage");
        }

        if (_myClass == _Class.Rogue)
        {
            StopCoroutine("SpecialRogue");
        }

        if (_myClass == _Class.Warrior)
        {
            _myAnimator = GetComponentInChildren<Animator>();
            GetComponentInChildren<AudioSource>().Stop();
            _myAnimator.SetBool("isSpecialWarrior", false);
            _myRigidBody.mass = 5;
            transform.localScale = new Vector3(1, 1, 1);
            ParticleSystem tempPs = _myModel.GetComponentInChildren<ParticleSystem>(true);
            tempPs.Stop();
            tempPs.gameObject.SetActive(false);

            StopCoroutine("SpecialWarrior");
        }
    }

    /// <summary>
    /// Every 0.35 s it raises the charge and starts a fresh copy of itself, so one StopCoroutine by
    /// name ends the chain. The line grows 0.25 per tick: from 0.25 it goes to 0.5, 0.75 and 1.0,
    /// then stops growing.
    /// </summary>
    IEnumerator SpecialHunter()
    {
        yield return new WaitForSeconds(0.35f);

        if (_arrowMass < 5.0f)
        {
            _arrowMass++;
        }
        StartCoroutine("SpecialHunter");
        if (_huntTarget.startWidth < 1.0f)
        {
            _huntTarget.startWidth = Mathf.MoveTowards(_huntTarget.startWidth, _huntTarget.startWidth + 0.25f, 0.35f);
            _huntTarget.endWidth = Mathf.MoveTowards(_huntTarget.endWidth, _huntTarget.endWidth + 0.25f, 0.35f);
        }
    }

    /// <summary>
    /// Repeats the Mage blast, effect and sound every 0.5 s while A stays held.
    /// </summary>
    IEnumerator SpecialMage()
    {
        yield return new WaitForSeconds(0.5f);

        _myAnimator = GetComponentInChildren<Animator>();
        _myAnimator.SetBool("isSpecialMage", true);
        Vector3 explosionPos = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
        Collider[] colliders = Physics.OverlapSphere(explosionPos, 3);
        foreach (Collider hit in colliders)
        {
            Rigidbody rb = hit.GetComponentInParent<Rigidbody>();
            if (rb != null && rb != _myRigidBody)
            {
                rb.AddExplosionForce(5000, explosionPos, 3, 0);
                if (hit.GetComponentInParent<BallTouch>() != null)
                {
                    hit.GetComponentInParent<BallTouch>()._touchedBy = _myTeamIndex;
                    StartCoroutine("Vibration", (int)_myPlayerIndex);
                }
            }
        }

        ParticleSystem tempPs = _myModel.GetComponentInChildren<ParticleSystem>(true);
        ParticleSystem.MainModule tempMainps = tempPs.main;
        tempMainps.startColor = new ParticleSystem.MinMaxGradient(_gameManager._teamColors[(int)_myPlayerIndex]);
        tempPs.gameObject.SetActive(true);
        tempPs.Play();
        GetComponentInChildren<AudioSource>().Play();
        StartCoroutine("SpecialMage");
    }

    /// <summary>
    /// Dashes forward every 0.25 s, so holding A gives about four dashes a second.
    /// </summary>
    IEnumerator SpecialRogue()
    {
        yield return new WaitForSeconds(0.25f);

        _myRigidBody.AddForce(transform.forward * 50, ForceMode.Impulse);
        GetComponentInChildren<AudioSource>().Play();
        StartCoroutine("SpecialRogue");
    }

    /// <summary>
    /// Every 0.5 s it plays the sound and credits this team with any ball within 3 units.
    /// </summary>
    IEnumerator SpecialWarrior()
    {
        yield return new WaitForSeconds(0.5f);

        GetComponentInChildren<AudioSource>().Play();
        if (_myClass == _Class.Warrior)
        {
            Collider[] colliders = Physics.OverlapSphere(transform.position, 3);
            foreach (Collider hit in colliders)
            {
                Rigidbody rb = hit.GetComponentInParent<Rigidbody>();
                if (rb != null)
                {
                    if (rb.tag == "Ball")
                    {
                        rb.GetComponent<BallTouch>()._touchedBy = _myTeamIndex;
                    }
                }
                else continue;
            }
        }
        StartCoroutine("SpecialWarrior");
    }

    /// <summary>
    /// The flag and the camera flip together; with no camera found, neither changes.
    /// </summary>
    void OpenCloseCharacterCustomisation()
    {
        _charCamera = GetComponentInChildren<Camera>(true);
        if (_charCamera != null)
        {
            _isCustomizing = !_isCustomizing;
            _charCamera.gameObject.SetActive(!_charCamera.gameObject.activeInHierarchy);
        }
    }

    void OnCollisionStay(Collision collision)
    {
    }

    /// <summary>
    /// Clears the stun one second after starting.
    /// </summary>
    public IEnumerator Stuned()
    {
        yield return new WaitForSeconds(1f);
        _isStun = false;
    }
    #endregion

    #region MyMarker
    /// <summary>
    /// An A press starts the special, a release ends it, and every step the button is held refines
    /// it, including the press step, which runs right after Special.
    /// </summary>
    void ButtonA(int i)
    {
        ButtonState prevA = _gameManager._inputManager._prevState[(int)_myPlayerIndex].Buttons.A;
        ButtonState currA = _gameManager._inputManager._state[(int)_myPlayerIndex].Buttons.A;
        if (_gameManager._inputManager.Pressed(currA, prevA))
        {
            Special();
        }

        // The held state is read straight from the pad rather than from the stored snapshots.
        if (GamePad.GetState(_myPlayerIndex).Buttons.A == ButtonState.Pressed)
        {
            if (_myClass == _Class.Warrior && _myAnimator.GetBool("isSpecialWarrior"))
            {
                // Every other body within 10 units gets 25 units per second of velocity toward the
                // Warrior each held step, whatever its mass.
                Collider[] colliders = Physics.OverlapSphere(transform.position, 10);
                foreach (Collider hit in colliders)
                {
                    Rigidbody rb = hit.GetComponentInParent<Rigidbody>();
                    if (rb != null && rb != _myRigidBody)
                    {
                        Vector3 dir = transform.position - rb.transform.position;
                        rb.AddForce(dir.normalized * 25, ForceMode.VelocityChange);
                        if (rb.GetComponentInParent<BallTouch>() != null)
                        {
                            StartCoroutine("Vibration", (int)_myPlayerIndex);
                        }
                    }
                }
            }
            if (_myClass == _Class.Hunter && _myAnimator.GetBool("isSpecialHunter"))
            {
                // The ray starts one unit above the character along its forward; hits on its own
                // transform leave the line unchanged.
                ray = new Ray(new Vector3(transform.position.x, transform.position.y + 1, transform.position.z), transform.forward);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform != transform)
                    {
                        _huntTarget.enabled = true;
                        Debug.DrawLine(new Vector3(transform.position.x, transform.position.y + 1, transform.position.z), hit.point, Color.red, 0.1f);
                        // Point 1 takes the hit distance as its z, so the drawn line's length
                        // matches the ray.
                        _huntTarget.SetPosition(1, new Vector3(0, transform.position.y + 1, Vector3.Distance(new Vector3(transform.position.x, transform.position.y + 1, transform.position.z), hit.point)));
                        _huntTarget.startColor = _gameManager._teamColors[(int)_myPlayerIndex];
                        _huntTarget.endColor = _gameManager._teamColors[(int)_myPlayerIndex];
                    }
                }
            }
        }

        if (_gameManager._inputManager.Released(currA, prevA))
        {
            EndSpecial();
            if (_huntTarget != null)
            {
                // After release, point 1 returns to the character's position.
                _huntTarget.SetPosition(1, new Vector3(transform.position.x, transform.position.y, transform.position.z));
            }
        }
    }

    /// <summary>
    /// Ready toggles only outside charCustom mode and before the match timer starts.
    /// </summary>
    void ButtonY(int i)
    {
        ButtonState prevY = _gameManager._inputManager._prevState[(int)_myPlayerIndex].Buttons.Y;
        ButtonState currY = _gameManager._inputManager._state[(int)_myPlayerIndex].Buttons.Y;
        if (_gameManager._inputManager.Pressed(currY, prevY))
        {
            if (_gameManager._myGameMode != GameManager._GameMode.charCustom && !_gameManager._isTimerStarted)
            {
                _isReady = !_isReady;
            }
        }

        if (_gameManager._inputManager.Released(currY, prevY))
        {
        }
    }

    /// <summary>
    /// Each Start press flips customisation on or off.
    /// </summary>
    void ButtonStart(int i)
    {
        ButtonState prevSt = _gameManager._inputManager._prevState[(int)_myPlayerIndex].Buttons.Start;
        ButtonState currSt = _gameManager._inputManager._state[(int)_myPlayerIndex].Buttons.Start;
        if (_gameManager._inputManager.Pressed(currSt, prevSt))
        {
            OpenCloseCharacterCustomisation();
        }

        if (_gameManager._inputManager.Released(currSt, prevSt))
        {
        }
    }
    #endregion

    #region MyControllerButtons

    /// <summary>
    /// Steps the class index down with wrap-around, e.g. Hunter 0 goes to Warrior 3.
    /// </summary>
    void ButtonLTrigger(int i)
    {
        ButtonState prevLs = _gameManager._inputManager._prevState[i].Buttons.LeftShoulder;
        ButtonState currLs = _gameManager._inputManager._state[i].Buttons.LeftShoulder;

        if (_gameManager._inputManager.Pressed(currLs, prevLs))
        {
            int tempIndex = _myClassIndex;
            tempIndex--;
            if (tempIndex < 0)
            {
                tempIndex = 3;
            }
            ChangeClass(i, tempIndex);
        }

        if (_gameManager._inputManager.Released(currLs, prevLs))
        {
            // The animator is fetched again on release because ChangeClass replaced the model.
            _myAnimator = GetComponentInChildren<Animator>();
        }
    }

    /// <summary>
    /// Steps the class index up with wrap-around, e.g. Warrior 3 goes to Hunter 0.
    /// </summary>
    public void ButtonRTrigger(int i)
    {
        ButtonState prevRs = _gameManager._inputManager._prevState[i].Buttons.RightShoulder;
        ButtonState currRs = _gameManager._inputManager._state[i].Buttons.RightShoulder;

        if (_gameManager._inputManager.Pressed(currRs, prevRs))
        {
            int tempIndex = _myClassIndex;
            tempIndex++;
            if (tempIndex > 3)
            {
                tempIndex = 0;
            }
            ChangeClass(i, tempIndex);
        }

        if (_gameManager._inputManager.Released(currRs, prevRs))
        {
            _myAnimator = GetComponentInChildren<Animator>();
        }
    }

    void ButtonDPadUp(int i)
    {
        ButtonState prevDPadUp = _gameManager._inputManager._prevState[i].DPad.Up;
        ButtonState currDPadUp = _gameManager._inputManager._state[i].DPad.Up;

        if (_gameManager._inputManager.Pressed(currDPadUp, prevDPadUp))
        {
            // While customising, the D-pad changes looks; otherwise, in Free mode, it picks a
            // class directly: up Hunter, right Mage, left Rogue, down Warrior.
            if (_isCustomizing)
            {
                GetComponentInChildren<CharacterCustomisation>().ChangeHead();
            }
            else if (_gameManager._classMode == GameManager._ClassMode.Free)
            {
                ChangeClass(i, 0);
            }
        }

        if (_gameManager._inputManager.Released(currDPadUp, prevDPadUp))
        {
        }
    }

    void ButtonDPadDown(int i)
    {
        ButtonState prevDPadDown = _gameManager._inputManager._prevState[i].DPad.Down;
        ButtonState currDPadDown = _gameManager._inputManager._state[i].DPad.Down;

        if (_gameManager._inputManager.Pressed(currDPadDown, prevDPadDown))
        {
            if (_isCustomizing)
            {
                GetComponentInChildren<CharacterCustomisation>().ChangeMaterial();
            }
            else if (_gameManager._classMode == GameManager._ClassMode.Free)
            {
                ChangeClass(i, 3);
            }
        }

        if (_gameManager._inputManager.Released(currDPadDown, prevDPadDown))
        {
        }
    }

    void ButtonDPadLeft(int i)
    {
        ButtonState prevDPadLeft = _gameManager._inputManager._prevState[i].DPad.Left;
        ButtonState currDPadLeft = _gameManager._inputManager._state[i].DPad.Left;

        if (_gameManager._inputManager.Pressed(currDPadLeft, prevDPadLeft))
        {
            if (_isCustomizing)
            {
                GetComponentInChildren<CharacterCustomisation>().ChangeRHWeapon();
            }
            else if (_gameManager._classMode == GameManager._ClassMode.Free)
            {
                ChangeClass(i, 2);
            }
        }

        if (_gameManager._inputManager.Released(currDPadLeft, prevDPadLeft))
        {
        }
    }

    void ButtonDPadRight(int i)
    {
        ButtonState prevDPadRight = _gameManager._inputManager._prevState[i].DPad.Right;
        ButtonState currDPadRight = _gameManager._inputManager._state[i].DPad.Right;

        if (_gameManager._inputManager.Pressed(currDPadRight, prevDPadRight))
        {
            if (_isCustomizing)
            {
                GetComponentInChildren<CharacterCustomisation>().ChangeLHWeapon();
            }
            else if (_gameManager._classMode == GameManager._ClassMode.Free)
            {
                ChangeClass(i, 1);
            }
        }

        if (_gameManager._inputManager.Released(currDPadRight, prevDPadRight))
        {
        }
    }

    /// <summary>
    /// Runs only after the game starts: both motors at full strength for 0.1 s, on the pad at
    /// _myPlayerIndex.
    /// </summary>
    IEnumerator Vibration(int playerIndex)
    {
        if (_gameManager._isGameStarted)
        {
            GamePad.SetVibration(_myPlayerIndex, 1, 1);
            yield return new WaitForSeconds(0.1f);
            GamePad.SetVibration(_myPlayerIndex, 0, 0);
        }
    }

    #endregion
}
