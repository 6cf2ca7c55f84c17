/*
 * Spawns one player object per connected XInput pad in four fixed slots and destroys it when the
 * pad disconnects. Start allocates four-slot arrays, replaces the GameManager's player array, then
 * runs Init for every connected pad; Update polls all four pads each frame and runs Init again
 * when a connected pad has no player yet. Pressed and Released report button edges from a current
 * and previous state.
 */
using UnityEngine;
using XInputDotNetPure;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class InputManager : MonoBehaviour
{
    private GameManager _gameManager;
    public bool[] _connectedControllers;
    public GameObject _playersPrefab;
    /// <summary>
    /// Marks slots that already have a spawned player; it is cleared on disconnect so that a
    /// reconnect spawns again.
    /// </summary>
    public bool[] _playerIndexSet;
    public GamePadState[] _state;
    public GamePadState[] _prevState;
    private void Awake()
    {
    }
    // Start is called before the first frame update
    void Start()
    {
        _gameManager = FindObjectOfType<GameManager>();
        _connectedControllers = new bool[4];
        _playerIndexSet = new bool[4];
        _state = new GamePadState[4];
        _prevState = new GamePadState[4];

   

        // Sized to match the four pad slots that Init writes into.
        _gameManager._players = new GameObject[4];
        Init();
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < _connectedControllers.Length; ++i)
        {
            if (GamePad.GetState((PlayerIndex)i).IsConnected)
            {
                _connectedControllers[i] = true;
                if (!_playerIndexSet[i])
                {
                    Init();
                }
            }
            else
            {
                _connectedControllers[i] = false;
                _playerIndexSet[i] = false;
                // The array entry is left in place; after Destroy, Unity's equality treats it as
                // null.
                if (_gameManager._players[i] != null)
                {
                    Destroy(_gameManager._players[i]);
                }
            }
        }


        // Pad one's Back button loads scene index 1 on every frame it reads Pressed.
        if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
        {
            SceneManager.LoadScene(1);
        }
    }
    private void Init()
    {
        for (int i = 0; i < _connectedControllers.Length; ++i)
        {
            if (GamePad.GetState((PlayerIndex)i).IsConnected)
            {
                if (!_playerIndexSet[i])
                {
                    // Spawns at the GameManager spawn point with the same slot index, so each used
                    // slot needs its own spawn point.
                    GameObject player = Instantiate(_playersPrefab.gameObject, _gameManager._playerSpawns[i].transform.position, _gameManager._playerSpawns[i].transform.rotation);
                    player.GetComponent<PlayerControls>()._myPlayerIndex = (PlayerIndex)i;
                    // Slots 0 to 3 are named Blue, Red, Green and Yellow; GoalTrigger shows these
                    // names in score texts.
                    if (i == 0)
                    {
                        player.name = "Blue";

                    }
                    if (i == 1)
                    {
                        player.name = "Red";
                    }
                    if (i == 2)
                    {
                        player.name = "Green";
                    }
                    if (i == 3)
                    {
                        player.name = "Yellow";
                    }

                    _gameManager._players[i] = player.gameObject;

                    _gameManager.CreateCharacter(i, i);

                    _playerIndexSet[i] = true;
                }
            }
        }
        // Called after every Init pass, even when no player was spawned.
        _gameManager.EnableMovements();
    
    }

    /// <summary>
    /// True only on the frame the button goes from Released to Pressed.
    /// </summary>
    public bool Pressed(ButtonState state, ButtonState prevState)
    {
        if (prevState == ButtonState.Released && state == ButtonState.Pressed)
        {
            return true;
        }
        else
        {
            return false;

        }
    }
    /// <summary>
    /// True only on the frame the button goes from Pressed to Released.
    /// </summary>
    public bool Released(ButtonState state, ButtonState prevState)
    {
        if (prevState == ButtonState.Pressed && state == ButtonState.Released)
        {
            return true;
        }
        else
        {
            return false;

        }
    }

}
