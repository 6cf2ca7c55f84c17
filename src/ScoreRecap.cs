/*
 * Fills a four-slot score panel from the GameManager's scores, player objects and per-class
 * scores, and keeps the title, labels, restart and quit elements in a fixed order around the
 * player rows. OnEnable rebuilds the whole panel each time the object is enabled.
 * UpdatePlayerScore refreshes totals and names and moves one player's row to its rank, leaving the
 * per-class columns alone. Both copy the four scores and rank them highest first. Both show a row
 * only for a present player whose player index equals its team index, then put the title and
 * labels first and restart and quit last. When _isLive is false, OnEnable also fills per-class
 * scores, tints the background and locks both buttons for a three-second countdown.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
/// <summary>
/// Script that handles the title, the buttons and the score (also the final one) of the game.
/// </summary>
public class ScoreRecap : MonoBehaviour
{
    /// <summary>
    /// Source of every value shown: _scores, _scoresPerClass and _players are read at indices 0 to
    /// 3, so each needs at least four entries before OnEnable or UpdatePlayerScore runs.
    /// </summary>
    public GameManager _gameManager;
    /// <summary>
    /// When true, OnEnable skips the button countdown, the per-class columns and the background
    /// tint; when false, all three happen.
    /// </summary>
    public bool _isLive;

    /// <summary>
    /// Scores copied in player order, so _scores[i] belongs to row _players[i]; rebuilt on every
    /// OnEnable and UpdatePlayerScore call.
    /// </summary>
    public int[] _scores;
    /// <summary>
    /// The same four scores ordered from highest to lowest, with tied values next to each other.
    /// </summary>
    public int[] _orderedScores;
    /// <summary>
    /// Filled from _orderedScores[0] to [3], so ties give equal values: scores 7,7,3,1 make
    /// firstScore and secondScore both 7.
    /// </summary>
    public int firstScore;      //depending on your place a sibling index (place) will be afficted to the score prehab
    public int secondScore;
    public int thirdScore;
    public int fourthScore;

    /// <summary>
    /// The sibling-index moves below order these together with the player rows, so they are
    /// expected to share a parent with them.
    /// </summary>
    public RectTransform _title;
    public RectTransform _labels;
    public RectTransform _restart;
    public RectTransform _quit;
    /// <summary>
    /// One row per player slot, indexed like GameManager._players; rows are shown or hidden by the
    /// player checks and reordered by UpdatePlayerScore.
    /// </summary>
    public RectTransform [] _players;

    //each text references
    public Text _player1Name;
    public Text _player1Score;
    /// <summary>
    /// Four texts per player, filled from the x, y, z and w of that player's _scoresPerClass entry,
    /// only when _isLive is false.
    /// </summary>
    public Text[] _player1ScoresPerClass;

    public Text _player2Name;
    public Text _player2Score;
    public Text[] _player2ScoresPerClass;

    public Text _player3Name;
    public Text _player3Score;
    public Text[] _player3ScoresPerClass;

    public Text _player4Name;
    public Text _player4Score;
    public Text[] _player4ScoresPerClass;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Coroutine that makes a button unclickable while its label counts 3, 2, 1, one second per
    /// step. It then restores the label, makes the button clickable again and focuses the restart
    /// button.
    /// </summary>
    IEnumerator DisableButton(RectTransform button)
    {
        // The label is captured before any change, so each step writes base text plus one suffix
        // instead of piling suffixes up.
        string baseText = button.GetComponentInChildren<Text>().text;
        button.GetComponent<Button>().interactable = false;

        button.GetComponentInChildren<Text>().text = baseText + " (3...)";
        yield return new WaitForSeconds(1f);
        button.GetComponentInChildren<Text>().text = baseText + " (2..)";
        yield return new WaitForSeconds(1f);
        button.GetComponentInChildren<Text>().text = baseText + " (1.)";
        yield return new WaitForSeconds(1f);
            
        button.GetComponentInChildren<Text>().text = baseText;
        button.GetComponent<Button>().interactable = true;
        // Both countdowns reach this line and each selects restart, so focus ends on restart
        // either way.
        EventSystem.current.SetSelectedGameObject(_restart.gameObject);
    }

    void OnEnable()
    {
        
        if (!_isLive)
        {
            // The string overload passes _restart as the coroutine's button argument; both
            // countdowns run at the same time and OnEnable does not wait for them.
            StartCoroutine("DisableButton", _restart);
            StartCoroutine("DisableButton", _quit);
        }

        // Moving the fixed elements to the end puts the player rows ahead of them. _labels is not
        // in the null check, so it must be assigned whenever the other three are.
        if (_title != null && _quit != null && _restart != null)
        {
            _title.SetAsLastSibling();
            _labels.SetAsLastSibling();
            _quit.SetAsLastSibling();
            _restart.SetAsLastSibling();
        }

        _scores = new int[4] { _gameManager._scores[0], _gameManager._scores[1],
                                    _gameManager._scores[2], _gameManager._scores[3] };
        _orderedScores = new int[4] { _gameManager._scores[0], _gameManager._scores[1],
                                    _gameManager._scores[2], _gameManager._scores[3] };

        // Array.Sort orders ascending and Array.Reverse flips it, giving highest first: scores
        // 3,7,1,7 become 1,3,7,7, then 7,7,3,1.
        Array.Sort(_orderedScores);
        Array.Reverse(_orderedScores);

        firstScore = _orderedScores[0];
        secondScore = _orderedScores[1];
        thirdScore = _orderedScores[2];
        fourthScore = _orderedScores[3];

        // player 1
        if (_gameManager._players[0] != null)
        {
            // Re-enabled first because an earlier pass may have hidden this row; the team check
            // below can hide it again.
            _players[0].gameObject.SetActive(true);
            _player1Score.text = _gameManager._scores[0].ToString();
            if (!_isLive)
            {
                // x, y, z and w go to texts 0 to 3, so each per-class text array needs at least
                // four entries.
                _player1ScoresPerClass[0].text = _gameManager._scoresPerClass[0].x.ToString();
                _player1ScoresPerClass[1].text = _gameManager._scoresPerClass[0].y.ToString();
                _player1ScoresPerClass[2].text = _gameManager._scoresPerClass[0].z.ToString();
                _player1ScoresPerClass[3].text = _gameManager._scoresPerClass[0].w.ToString();
            }
            
            // The name text is optional; without it the row shows only scores.
            if (_player1Name != null)
            {
                _player1Name.text = _gameManager._players[0].name;
            }
            // A present player whose player index differs from its team index has its row hidden,
            // even though its score text was just written.
            if(_gameManager._players[0].GetComponent<PlayerControls>()._myPlayerIndex != _gameManager._players[0].GetComponent<PlayerControls>()._myTeamIndex)
            {
                _players[0].gameObject.SetActive(false);
            }
        }
        else
            _players[0].gameObject.SetActive(false);
        // player 2
        if (_gameManager._players[1] != null)
        {
            _players[1].gameObject.SetActive(true);
            _player2Score.text = _gameManager._scores[1].ToString();
            if (!_isLive)
            {
                _player2ScoresPerClass[0].text = _gameManager._scoresPerClass[1].x.ToString();
                _player2ScoresPerClass[1].text = _gameManager._scoresPerClass[1].y.ToString();
                _player2ScoresPerClass[2].text = _gameManager._scoresPerClass[1].z.ToString();
                _player2ScoresPerClass[3].text = _gameManager._scoresPerClass[1].w.ToString();
            }
            
            if (_player2Name != null)
            {
                _player2Name.text = _gameManager._players[1].name;
            }
            if (_gameManager._players[1].GetComponent<PlayerControls>()._myPlayerIndex != _gameManager._players[1].GetComponent<PlayerControls>()._myTeamIndex)
            {
                _players[1].gameObject.SetActive(false);
            }
        }
        else
            _players[1].gameObject.SetActive(false);
        // player 3
        if (_gameManager._players[2] != null)
        {
            _players[2].gameObject.SetActive(true);
            _player3Score.text = _gameManager._scores[2].ToString();
            if (!_isLive)
            {
                _player3ScoresPerClass[0].text = _gameManager._scoresPerClass[2].x.ToString();
                _player3ScoresPerClass[1].text = _gameManager._scoresPerClass[2].y.ToString();
                _player3ScoresPerClass[2].text = _gameManager._scoresPerClass[2].z.ToString();
                _player3ScoresPerClass[3].text = _gameManager._scoresPerClass[2].w.ToString();
            }
            
            if (_player3Name != null)
            {
                _player3Name.text = _gameManager._players[2].name;
            }
            if (_gameManager._players[2].GetComponent<PlayerControls>()._myPlayerIndex != _gameManager._players[2].GetComponent<PlayerControls>()._myTeamIndex)
            {
                _players[2].gameObject.SetActive(false);
            }
        }
        else
            _players[2].gameObject.SetActive(false);
        // player 4
        if (_gameManager._players[3] != null)
        {
            _players[3].gameObject.SetActive(true);
            _player4Score.text = _gameManager._scores[3].ToString();
            if (!_isLive)
            {
                _player4ScoresPerClass[0].text = _gameManager._scoresPerClass[3].x.ToString();
                _player4ScoresPerClass[1].text = _gameManager._scoresPerClass[3].y.ToString();
                _player4ScoresPerClass[2].text = _gameManager._scoresPerClass[3].z.ToString();
                _player4ScoresPerClass[3].text = _gameManager._scoresPerClass[3].w.ToString();
            }
            
            if (_player4Name != null)
            {
                _player4Name.text = _gameManager._players[3].name;
            }
            if (_gameManager._players[3].GetComponent<PlayerControls>()._myPlayerIndex != _gameManager._players[3].GetComponent<PlayerControls>()._myTeamIndex)
            {
                _players[3].gameObject.SetActive(false);
            }
        }
        else
            _players[3].gameObject.SetActive(false);


        // set the background of the score recap with the color of the text excuse me for that one
        if (!_isLive)
        {
            // The background takes the colour of the first Text found on this object or below it.
            GetComponent<Image>().color = GetComponentInChildren<Text>().color;
        }



        //hierachy order
        if (_title != null && _quit != null && _restart != null)
        {
            // With the player rows between them, the final order is title, labels, rows, restart,
            // quit. Restart is placed relative to quit, so quit must be moved to the end first.
            _title.SetAsFirstSibling();
            _labels.SetSiblingIndex(_title.GetSiblingIndex() + 1);
            _quit.SetAsLastSibling();
            _restart.SetSiblingIndex(_quit.GetSiblingIndex() - 1);
        }

    }

    /// <summary>
    /// Refreshes totals and names for all four rows and moves only the row at playerIndex to its
    /// rank, leaving per-class texts, the background and the buttons unchanged; playerIndex must be
    /// 0 to 3.
    /// </summary>
    public void UpdatePlayerScore(int playerIndex)
    {
        // The fixed elements go to the end first, so the player rows come before them while the
        // rank indices 0 to 3 are applied.
        if (_title != null && _quit != null && _restart != null)
        {
            _title.SetAsLastSibling();
            _labels.SetAsLastSibling();
            _quit.SetAsLastSibling();
            _restart.SetAsLastSibling();
        }

        _scores = new int[4] { _gameManager._scores[0], _gameManager._scores[1],
                                    _gameManager._scores[2], _gameManager._scores[3] };

        _orderedScores = new int[4] { _gameManager._scores[0], _gameManager._scores[1],
                                    _gameManager._scores[2], _gameManager._scores[3] };

        Array.Sort(_orderedScores);
        Array.Reverse(_orderedScores);

        firstScore = _orderedScores[0];
        secondScore = _orderedScores[1];
        thirdScore = _orderedScores[2];
        fourthScore = _orderedScores[3];

        // Checks run from fourth to first and a later match overrides an earlier one, so a tied
        // score takes the best rank it shares. With scores 5,9,5,2 the order is 9,5,5,2; player 0
        // first matches third (index 2), then second, and ends at index 1.
        if (_scores[playerIndex] ==  fourthScore)
            _players[playerIndex].SetSiblingIndex(3);
        if (_scores[playerIndex] == thirdScore)
            _players[playerIndex].SetSiblingIndex(2);
        if (_scores[playerIndex] == secondScore)
            _players[playerIndex].SetSiblingIndex(1);
        if (_scores[playerIndex] == firstScore)
            _players[playerIndex].SetSiblingIndex(0);
        // player 1
        if (_gameManager._players[0] != null)
        {
            // Same visibility, score and name rules as OnEnable, without the per-class columns.
            _players[0].gameObject.SetActive(true);
            _player1Score.text = _gameManager._scores[0].ToString();
           
            if (_player1Name != null)
            {
                _player1Name.text = _gameManager._players[0].name;
            }
            if (_gameManager._players[0].GetComponent<PlayerControls>()._myPlayerIndex != _gameManager._players[0].GetComponent<PlayerControls>()._myTeamIndex)
            {
                _players[0].gameObject.SetActive(false);
            }
        }
        else
            _players[0].gameObject.SetActive(false);
        // player 2
        if (_gameManager._players[1] != null)
        {
            _players[1].gameObject.SetActive(true);
            _player2Score.text = _gameManager._scores[1].ToString();
            
            if (_player2Name != null)
            {
                _player2Name.text = _gameManager._players[1].name;
            }
            if (_gameManager._players[1].GetComponent<PlayerControls>()._myPlayerIndex != _gameManager._players[1].GetComponent<PlayerControls>()._myTeamIndex)
            {
                _players[1].gameObject.SetActive(false);
            }
        }
        else
            _players[1].gameObject.SetActive(false);
        // player 3
        if (_gameManager._players[2] != null)
        {
            _players[2].gameObject.SetActive(true);
            _player3Score.text = _gameManager._scores[2].ToString();
            
            if (_player3Name != null)
            {
                _player3Name.text = _gameManager._players[2].name;
            }
            if (_gameManager._players[2].GetComponent<PlayerControls>()._myPlayerIndex != _gameManager._players[2].GetComponent<PlayerControls>()._myTeamIndex)
            {
                _players[2].gameObject.SetActive(false);
            }
        }
        else
            _players[2].gameObject.SetActive(false);
        // player 4
        if (_gameManager._players[3] != null)
        {
            _players[3].gameObject.SetActive(true);
            _player4Score.text = _gameManager._scores[3].ToString();
            
            if (_player4Name != null)
            {
                _player4Name.text = _gameManager._players[3].name;
            }
            if (_gameManager._players[3].GetComponent<PlayerControls>()._myPlayerIndex != _gameManager._players[3].GetComponent<PlayerControls>()._myTeamIndex)
            {
                _players[3].gameObject.SetActive(false);
            }
        }
        else
            _players[3].gameObject.SetActive(false);


        //hierachy order
        if (_title != null && _quit != null && _restart != null)
        {
            // Puts title and labels back before the rows and restart and quit after them, as at
            // the end of OnEnable.
            _title.SetAsFirstSibling();
            _labels.SetSiblingIndex(_title.GetSiblingIndex() + 1);
            _quit.SetAsLastSibling();
            _restart.SetSiblingIndex(_quit.GetSiblingIndex() - 1);
           
        }
    }
}
