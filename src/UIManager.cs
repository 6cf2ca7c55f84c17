/*
 * Connects menu widgets and the in-game HUD to GameManager. It writes the timer, game mode and
 * class mode, and cycles option labels. For game modes and times the label text itself holds the
 * current choice until it is applied. For maps the next label is worked out from
 * _terrainManager._terrainIndex, and for class modes the setting is written at once. It also runs
 * the short scoring banner as a coroutine, opens and closes panels, and checks every frame whether
 * a controller is connected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using XInputDotNetPure;

public class UIManager : MonoBehaviour
{
    public GameManager _gameManager;
    public InputManager _inputManager;

    public EventSystem _eventSystem;

    public RectTransform _controllerRequired;

    public RectTransform _mainMenu;
    public RectTransform _igMenu;

    public InputField[] _inputPlayerNames;

    public Slider _timerSlider;
    public Text _timerSetText;
    public Slider _scoreSlider;

    public Dropdown _gameModeDropdown;

    public RectTransform _startTimerPanel;

    public Image _startTimerSprite;
    public Sprite[] _startTimerSprites;

    public Text _timerText;
    public Text _startTimerText;
    public Text[] _scoreTexts;

    public Text _scoringPlayer;

    public ScoreRecap _scoreRecap;
    public ScoreRecap _liveScoreRecap;

    public RectTransform _tooltip;

    void Start()
    {
        _mainMenu.gameObject.SetActive(true);
    }

    /// <summary>
    /// Scans the connection flags in order. The first connected controller hides the overlay and
    /// ends the scan; each disconnected one before it shows the overlay. So the overlay is visible
    /// only when none is connected. An empty array leaves it as it was.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < _inputManager._connectedControllers.Length; i++)
        {
            if(_inputManager._connectedControllers[i] == true)
            {
                _controllerRequired.gameObject.SetActive(false);
                return;
            }
            else
            {
                _controllerRequired.gameObject.SetActive(true);
            }
        }
        
    }

    /// <summary>
    /// Has to be started through StartCoroutine. It shows the banner for one second and plays the
    /// goal sound. In Defense the score value counts remaining lives, so the text changes to "HAS n
    /// LIVES LEFT".
    /// </summary>
    public IEnumerator DisplayScoringPlayer(int playerIndex)
    {
        _scoringPlayer.transform.parent.gameObject.SetActive(true);
        if (_gameManager._myGameMode == GameManager._GameMode.Defense)
        {
            _scoringPlayer.text = _gameManager._players[playerIndex].name + " HAS " + _gameManager._scores[playerIndex] + " LIVES LEFT !";
        }
        else
        {
            _scoringPlayer.text = _gameManager._players[playerIndex].name + " SCORES " + _gameManager._scores[playerIndex] + " !";
        }
        // GetComponentInParent checks the Text's own object first, but a Text is not an Image, so
        // the tint lands on the parent banner Image.
        _scoringPlayer.GetComponentInParent<Image>().color = _gameManager._teamColors[playerIndex];
        _gameManager._audioManager.PlaySound(_gameManager._audioManager._goalSound);
        yield return new WaitForSeconds(1f);
        _scoringPlayer.transform.parent.gameObject.SetActive(false);
        StopCoroutine("DisplayScoringPlayer");
    }

    public void SetTimeFromSlider()
    {
        // Each slider step is 30 seconds; a value of 4 gives a 120-second timer.
        _gameManager._timer = _timerSlider.value * 30f;
        _timerText.text = _gameManager._timer.ToString();
    }

    public void SetTimeFromText()
    {
        // int.Parse throws FormatException on non-numeric text, an empty field included.
        _gameManager._timer = int.Parse(_timerSetText.text);
        _timerText.text = _gameManager._timer.ToString();
    }

    public void SetAnyTimeTextFromSlider(Text text)
    {
        // Reads _timer, not the slider, so it shows the right value only after SetTimeFromSlider
        // has run.
        text.text = "Time: " + _gameManager._timer.ToString() + " seconds";
    }

    public void SetGameModeFromDropdown(Dropdown gameModeDropdown)
    {
        _gameManager.SetGameMode(gameModeDropdown.captionText.text);
    }

    public void SetGameModeFromString(Text text)
    {
        _gameManager.SetGameMode(text.text);
    }

    /// <summary>
    /// Normal has no case here, so the text keeps its previous value.
    /// </summary>
    public void SetTextFromGameMode(Text text)
    {
        switch (_gameManager._myGameMode)
        {
            case GameManager._GameMode.Bomb:
                text.text = "Bomb";
                break;
            case GameManager._GameMode.Defense:
                text.text = "Defense";
                break;
            case GameManager._GameMode.Offense:
                text.text = "Offense";
                break;
            case GameManager._GameMode.Regular:
                text.text = "Regular";
                break;
            case GameManager._GameMode.Rumble:
                text.text = "Rumble";
                break;
        }
    }

    /// <summary>
    /// Cycles the label Rumble→Regular→Offense→Defense→Bomb→Rumble and leaves any other text
    /// unchanged. Only the label changes; SetGameModeFromString applies it.
    /// </summary>
    public void NextGameModeText(Text gameModeText)
    {
        switch (gameModeText.text)
        {
            case "Rumble":
                gameModeText.text = "Regular";
                break;
            case "Regular":
                gameModeText.text = "Offense";
                break;
            case "Offense":
                gameModeText.text = "Defense";
                break;
            case "Defense":
                gameModeText.text = "Bomb";
                break;
            case "Bomb":
                gameModeText.text = "Rumble";
                break;
        }
    }

    public void PreviousGameModeText(Text gameModeText)
    {
        switch (gameModeText.text)
        {
            case "Rumble":
                gameModeText.text = "Bomb";
                break;
            case "Bomb":
                gameModeText.text = "Defense";
                break;
            case "Defense":
                gameModeText.text = "Offense";
                break;
            case "Offense":
                gameModeText.text = "Regular";
                break;
            case "Regular":
                gameModeText.text = "Rumble";
                break;
        }
    }

    /// <summary>
    /// Maps terrain indices 0–9 to names. Any other index leaves the text unchanged.
    /// </summary>
    public void SetMapText(Text text)
    {
        switch (_gameManager._terrainManager._terrainIndex)
        {
            case 0:
                text.text = "Castle";
                break;
            case 1:
                text.text = "Village";
                break;
            case 2:
                text.text = "Forest";
                break;
            case 3:
                text.text = "Graveyard";
                break;
            case 5:
                text.text = "Pirate";
                break;
            case 4:
                text.text = "Witch";
                break;
            case 6:
                text.text = "Beach";
                break;
            case 7:
                text.text = "Ice";
                break;
            case 8:
                text.text = "Volcano";
                break;
            case 9:
                text.text = "Temple";
                break;
        }
    }

    /// <summary>
    /// Works from the current _terrainIndex, not from the text: index 3 gives "Witch", and index 7
    /// wraps to "Castle". Indices 8 and 9 have no case here, so the text stays unchanged.
    /// </summary>
    public void NextMapText(Text text)
    {
        switch (_gameManager._terrainManager._terrainIndex)
        {
            case 0:
                text.text = "Village";
                break;
            case 1:
                text.text = "Forest";
                break;
            case 2:
                text.text = "Graveyard";
                break;
            case 3:
                text.text = "Witch";
                break;
            case 4:
                text.text = "Pirate";
                break;
            case 5:
                text.text = "Beach";
                break;
            case 6:
                text.text = "Ice";
                break;
            case 7:
                text.text = "Castle";
                break;
        }
    }

    /// <summary>
    /// Index 0 wraps back to "Ice". Indices 8 and 9 leave the text unchanged.
    /// </summary>
    public void PreviousMapText(Text text)
    {
        switch (_gameManager._terrainManager._terrainIndex)
        {
            case 0:
                text.text = "Ice";
                break;
            case 1:
                text.text = "Castle";
                break;
            case 2:
                text.text = "Village";
                break;
            case 3:
                text.text = "Forest";
                break;
            case 4:
                text.text = "Graveyard";
                break;
            case 5:
                text.text = "Witch";
                break;
            case 6:
                text.text = "Pirate";
                break;
            case 7:
                text.text = "Beach";
                break;
        }
    }

    /// <summary>
    /// Steps down by 30 only when the value is above 30, so 60 becomes 30 and 30 stays 30. Parsing
    /// throws on non-numeric text.
    /// </summary>
    public void PrevioustTimeText(Text text)
    {
        int time = int.Parse(text.text);
        if (time > 30)
        {
            time -= 30;
        }
        text.text = time.ToString();
    }

    /// <summary>
    /// Steps up by 30 while the value is below 600, so 570 becomes 600 and 600 stays 600.
    /// </summary>
    public void NextTimeText(Text text)
    {
        int time = int.Parse(text.text);
        if (time < 600)
        {
            time += 30;
        }

        text.text = time.ToString();
    }

    /// <summary>
    /// Cycles Free→Locked→Automatic→All Automatic→Free. Unlike the game-mode cycle, it writes
    /// _classMode straight away.
    /// </summary>
    public void NextClassModeText(Text gameModeText)
    {
        switch (gameModeText.text)
        {
            case "Free":
                gameModeText.text = "Locked";
                _gameManager._classMode = GameManager._ClassMode.Locked;
                break;
            case "Locked":
                gameModeText.text = "Automatic";
                _gameManager._classMode = GameManager._ClassMode.Automatic;
                break;
            case "Automatic":
                gameModeText.text = "All Automatic";
                _gameManager._classMode = GameManager._ClassMode.AllAutomatic;
                break;
            case "All Automatic":
                gameModeText.text = "Free";
                _gameManager._classMode = GameManager._ClassMode.Free;
                break;
        }
    }

    public void PreviousClassModeText(Text gameModeText)
    {
        switch (gameModeText.text)
        {
            case "Free":
                gameModeText.text = "All Automatic";
                _gameManager._classMode = GameManager._ClassMode.AllAutomatic;
                break;
            case "All Automatic":
                gameModeText.text = "Automatic";
                _gameManager._classMode = GameManager._ClassMode.Automatic;
                break;
            case "Automatic":
                gameModeText.text = "Locked";
                _gameManager._classMode = GameManager._ClassMode.Locked;
                break;
            case "Locked":
                gameModeText.text = "Free";
                _gameManager._classMode = GameManager._ClassMode.Free;
                break;
        }
    }

    /// <summary>
    /// Uses EventSystem.current, not the _eventSystem field.
    /// </summary>
    public void SetUIFocus(RectTransform ui)
    {
        EventSystem.current.SetSelectedGameObject(ui.gameObject);
    }

    public void OpenClosePanel(RectTransform panel)
    {
        // Toggles on activeSelf, the object's own flag, so a panel with an inactive parent is
        // still switched by its own state.
        panel.gameObject.SetActive(panel.gameObject.activeSelf == false);
    }

    public void OpenPanel(RectTransform panel)
    {
        panel.gameObject.SetActive(true);
    }

    public void ClosePanel(RectTransform panel)
    {
        panel.gameObject.SetActive(false);
    }
}
