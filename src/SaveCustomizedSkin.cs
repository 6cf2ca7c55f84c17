/*
 * Holds a four-entry skin index array per class, created in Start, and per-class default colour
 * index arrays whose contents come from outside this script.
 */
using UnityEngine;

public class SaveCustomizedSkin : MonoBehaviour
{
	#region RefsArrays to save Skin in local

    //Classes
    public int[] _hunterSkin;
    public int[] _mageSkin;
    public int[] _rogueSkin;
    public int[] _warriorSkin;
    #endregion
    public int[] _playerMageDefaultColorIndex;
    public int[] _playerHunterDefaultColorIndex;
    public int[] _playerWarriorDefaultColorIndex;
    public int[] _playerRogueDefaultColorIndex;

    void Start ()
    {
        _hunterSkin   = new int[4];
        _mageSkin     = new int[4];
        _rogueSkin    = new int[4];
        _warriorSkin   = new int[4];

    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
