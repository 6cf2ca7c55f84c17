/*
 * Each frame sets the floating text under a goal from the parent TerrainTrigger. On a claimed goal
 * it reads "Join" plus the owning player's name, in that team's color; on an unclaimed goal it
 * reads "Claim Goal" in white.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour 
{
    public TerrainTrigger _terrainTrigger;
    public TextMesh _textMesh;

	void Start () 
	{
        _terrainTrigger = GetComponentInParent<TerrainTrigger>();
        _textMesh = GetComponentInChildren<TextMesh>();
    }
	
	void Update () 
	{
        // _teamIndex indexes both _players and _teamColors, so it has to lie within both arrays.
        if (_terrainTrigger._isClaimed)
        {
            _textMesh.text = "Join " + _terrainTrigger._gameManager._players[(int)_terrainTrigger._teamIndex].name;
            _textMesh.color = _terrainTrigger._gameManager._teamColors[(int)_terrainTrigger._teamIndex];
        }
        else
        {
            _textMesh.text = "Claim Goal";
            _textMesh.color = Color.white;
        }
	}
}
