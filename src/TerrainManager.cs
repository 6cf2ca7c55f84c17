using UnityEngine;

/// <summary>
/// Class that handles terrains and their parts (goals, lights...)
/// </summary>
public class TerrainManager : MonoBehaviour
{
    public GameManager _gameManager; // reference to the GM
    public Color _baseGoalColor;    // default goal color (white)
    public int _terrainIndex;   // parameter set as current terrain (index)
    public int _maxTerrainIndex;    // the amount of terrains available

    public GameObject[] _terrains; // array containing all the map in game

    public GameObject[] _flags;     // base array used to get the flags on each map
    // references to all arrays containing the flags on each map
    public GameObject[] _castleFlags; 
    public GameObject[] _forestFlags;
    public GameObject[] _villageFlags;
    public GameObject[] _graveyardFlags;
    public GameObject[] _pirateFlag;
    public GameObject[] _witchFlags;
    public GameObject[] _beachFlags;
    public GameObject[] _iceFlags;
    public GameObject[] _volcanoFlags;
    public GameObject[] _templeFlags;

    void Start()
    {
        // This overwrites any _gameManager set in the Inspector, so GameManager must be on the
        // same GameObject.
        _gameManager = GetComponent<GameManager>(); // get the GM component

        foreach (GameObject terrain in _terrains)
        {
            terrain.gameObject.SetActive(false);    // disable all the terrains in scene
        }
        // _terrainIndex must be within _terrains, and only this terrain stays active.
        _terrains[_terrainIndex].gameObject.SetActive(true); // activate the one at _terrainIndex (0 by default)

        SetFlags(); // set the flags array depending on current terrain
        SetMusic(); // set the music (theme) depending on current terrain
        // SetFlags must run first because DeactivateAllGoals goes through _flags.
        DeactivateAllGoals();   // deactivate all goals for the first one to appear
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    // change the arena in game
    public void ChangeArena()
    {
        _terrains[_terrainIndex].gameObject.SetActive(false);   // disable the current map
        _terrainIndex++;    // increment index to switch to next map
        // _maxTerrainIndex is used as the wrap limit, so it must not be larger than
        // _terrains.Length.
        if (_terrainIndex >= _maxTerrainIndex)  // keep index in array range
        {
            _terrainIndex = 0;
        }
        _terrains[_terrainIndex].gameObject.SetActive(true);    // enable next map

        SetFlags(); // set the flags array depending on current terrain
        SetMusic(); // set the music (theme) depending on current terrain
    }

    // change to next arena
    public void NextArena()
    {
        _terrains[_terrainIndex].gameObject.SetActive(false);   // disable the current map
        _terrainIndex++;    // increment index to switch to next map
        if (_terrainIndex >= _maxTerrainIndex)  // keep index in array range
        {
            _terrainIndex = 0;
        }
        _terrains[_terrainIndex].gameObject.SetActive(true);    // enable next map

        SetFlags(); // set the flags array depending on current terrain
        SetMusic(); // set the music (theme) depending on current terrain
    }

    // change to previous arena
    public void PreviousArena()
    {
        _terrains[_terrainIndex].gameObject.SetActive(false);   // disable the current map
        _terrainIndex--;    // decrement index to switch to previous map
        if (_terrainIndex < 0)  // keep index in array range
        {
            // Going back from 0 wraps to the last terrain. With a _maxTerrainIndex of 10 that is
            // 9.
            _terrainIndex = _maxTerrainIndex - 1;
        }
        _terrains[_terrainIndex].gameObject.SetActive(true);    // enable previous map

        SetFlags(); // set the flags array depending on current terrain
        SetMusic(); // set the music (theme) depending on current terrain
    }
    
    // reset all goals
    public void ResetGoals()
    {
        TerrainTrigger[] flags = _terrains[_terrainIndex].GetComponentsInChildren<TerrainTrigger>();
        foreach (TerrainTrigger flag in flags)
            flag._isClaimed = false;
    }

    // set the flags array from current terrain
    public void SetFlags()
    {
        // The indices map to terrains in this order: 4 is witch and 5 is pirate. An index with no
        // case leaves the previous terrain's _flags in place.
        switch(_terrainIndex)
        {
            case 0 :
                _flags = _castleFlags;
                break;
            case 1:
                _flags = _villageFlags;
                break;
            case 2:
                _flags = _forestFlags;
                break;
            case 3:
                _flags = _graveyardFlags;
                break;
            case 5:
                _flags = _pirateFlag;
                break;
            case 4:
                _flags = _witchFlags;
                break;
            case 6:
                _flags = _beachFlags;
                break;
            case 7:
                _flags = _iceFlags;
                break;
            case 8:
                _flags = _volcanoFlags;
                break;
            case 9:
                _flags = _templeFlags;
                break;
        }
    }
    // set the theme music from current terrain
    public void SetMusic()
    {
        // If a terrain has no theme, _musicToPlay keeps the previous terrain's music.
        if (_terrainIndex < _gameManager._audioManager._mapThemes.Length) // prevent to get out of range if one theme is missig
        {
            _gameManager._audioManager._musicToPlay = _gameManager._audioManager._mapThemes[_terrainIndex]; //set the theme
        }
    }

    // deactivate all goals of all teams
    public void DeactivateAllGoals()
    {
        // _isClaimed is cleared on each TerrainTrigger at or above a flag, and here that marks the
        // goal as inactive.
        foreach (GameObject flag in _flags)
        {
            flag.GetComponentInParent<TerrainTrigger>()._isClaimed = false; // flag _isClaimed == goal is deactivated
            MeshRenderer[] meshs = flag.GetComponentsInChildren<MeshRenderer>(); // flag mesh components
            foreach (MeshRenderer mesh in meshs)
            {
                // sharedMaterial changes the material asset itself, so every renderer that shares
                // it changes colour too.
                mesh.sharedMaterial.color = Color.white; // set the color of the flag to white
            }
        }
        ResetGoalsLights(); // set all goal lights to default (off)
    }

    // active one goal randomly
    public void ActiveRandomGoal()
    {
        DeactivateAllGoals(); // deactivate all goals
        // The upper bound is exclusive, so the result is 0 to 3. _flags must therefore hold at
        // least four entries.
        int randomGoal = Random.Range(0, 4); // value of random goal
        MeshRenderer[] meshs = _flags[randomGoal].GetComponentsInChildren<MeshRenderer>(); // random flag mesh components
        foreach (MeshRenderer mesh in meshs)
        {
            mesh.sharedMaterial.color = Color.red; // change the flag color to red (not the defaut goal color cause of UI)
        }
        _flags[randomGoal].GetComponentInParent<TerrainTrigger>()._isClaimed = true; // active the random goal
        // Only the first Light found under the flag is recoloured.
        _flags[randomGoal].GetComponentInChildren<Light>().color = _gameManager._teamColors[1]; // set the random goal light to red
    }

    // set the goals light colors to default color
    public void ResetGoalsLights()
    {
        foreach (GameObject flag in _flags)
        {
            // Passing true includes inactive children, so lights that are switched off are reset
            // too.
            Light[] lights = flag.GetComponentsInChildren<Light>(true); // get child lights components
            foreach (Light light in lights)
            {
                // Lights tagged "Flag" stay enabled and are only recoloured.
                if(light.tag != "Flag") // prevent to disable flag light
                    light.enabled = false;
                light.color = _gameManager._terrainManager._baseGoalColor; // set the light to default color (white)
            }
        }
    }

    // set light of the goal depending on the team
    public void SetDefaultGoalsLights()
    {
        for(int i = 0; i < _flags.Length; i++)
        {
            // The flag at position i takes team colour i, so _teamColors must be at least as long
            // as _flags.
            _flags[i].GetComponentInChildren<Light>().color = _gameManager._teamColors[i];
        }
    }
}
