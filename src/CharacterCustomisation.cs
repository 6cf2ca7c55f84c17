using UnityEngine;

/// <summary>
/// Steps through a class model's heads, materials and weapons. The chosen indices are kept in
/// SaveCustomizedSkin for the model's class (0 head, 1 material, 2 right-hand weapon, 3 left-hand
/// weapon), so a new model of that class comes back with the same look.
/// </summary>
public class CharacterCustomisation : MonoBehaviour
{
    public PlayerControls._Class _class;

    public GameObject[] _heads;
    public Material[] _materials;
    public GameObject[] _rightHandWeapons;
    public GameObject[] _leftHandWeapons;
    public Renderer _bodyRenderer;

    private SaveCustomizedSkin _saveCustomizedSkin;

    void Start()
    {
        _saveCustomizedSkin = FindObjectOfType<SaveCustomizedSkin>();
        ShowLook();
    }

    public void ChangeHead()
    {
        Next(0, _heads.Length);
    }

    public void ChangeMaterial()
    {
        Next(1, _materials.Length);
    }

    public void ChangeRHWeapon()
    {
        Next(2, _rightHandWeapons.Length);
    }

    public void ChangeLHWeapon()
    {
        Next(3, _leftHandWeapons.Length);
    }

    void Next(int part, int count)
    {
        int[] skin = Skin();
        skin[part] = (skin[part] + 1) % count;
        ShowLook();
    }

    int[] Skin()
    {
        switch (_class)
        {
            case PlayerControls._Class.Hunter:
                return _saveCustomizedSkin._hunterSkin;
            case PlayerControls._Class.Mage:
                return _saveCustomizedSkin._mageSkin;
            case PlayerControls._Class.Rogue:
                return _saveCustomizedSkin._rogueSkin;
            default:
                return _saveCustomizedSkin._warriorSkin;
        }
    }

    void ShowLook()
    {
        int[] skin = Skin();
        Show(_heads, skin[0]);
        _bodyRenderer.sharedMaterial = _materials[skin[1]];
        Show(_rightHandWeapons, skin[2]);
        Show(_leftHandWeapons, skin[3]);
    }

    void Show(GameObject[] items, int chosen)
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i].SetActive(i == chosen);
        }
    }
}
