/*
 * Tints this object each frame from the live score recap: a Light when _isLight is set, otherwise
 * the mesh's shared material. While a game runs, the color comes from the Image on the recap's
 * first child, unless that child's Text reads "0". In that case, and outside games, the light
 * turns black and the material turns white. The material's alpha is always set to 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstPlayerLight : MonoBehaviour
{
    #region Composants
    public GameManager _gameManager;
    public Light _myLight;
    public MeshRenderer _myMeshRenderer;
    #endregion

    #region Variables
    public bool _isLight;
    #endregion

    #region Fonctions Unity
    // Use this for initialization
    void Start()
    {
        _gameManager = FindObjectOfType<GameManager>();

        // Only the component matching _isLight is fetched; the other field keeps whatever the
        // inspector assigned.
        if (_isLight)
        {
            _myLight = GetComponent<Light>();
        }

        if (!_isLight)
        {
            _myMeshRenderer = GetComponent<MeshRenderer>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_isLight)
        {
            if (_gameManager._isGameStarted)
            {
                // A first recap entry reading "0" falls back to black instead of that entry's
                // color.
                if(_gameManager._uiManager._liveScoreRecap.transform.GetChild(0).GetComponentInChildren<Text>().text == "0")
                {
                    _myLight.color = Color.black;
                }
                else
                {
                    _myLight.color = _gameManager._uiManager._liveScoreRecap.transform.GetChild(0).GetComponent<Image>().color;
                }
            }
            else
            {
                _myLight.color = Color.black;
            }
        }

        if (!_isLight)
        {
            if (_gameManager._isGameStarted)
            {
                if (_gameManager._uiManager._liveScoreRecap.transform.GetChild(0).GetComponentInChildren<Text>().text == "0")
                {
                    Color whiteColor = _myMeshRenderer.sharedMaterial.color;
                    whiteColor = Color.white;
                    whiteColor.a = 0.5f;
                    // This writes to sharedMaterial, so every renderer using the same material
                    // changes color too.
                    _myMeshRenderer.sharedMaterial.color = whiteColor;
                }
                else
                {
                    Color newColor = _myMeshRenderer.sharedMaterial.color;
                    newColor = _gameManager._uiManager._liveScoreRecap.transform.GetChild(0).GetComponent<Image>().color;
                    // Alpha is forced after copying the image color, so an opaque red becomes (1,
                    // 0, 0, 0.5).
                    newColor.a = 0.5f;
                    _myMeshRenderer.sharedMaterial.color = newColor;
                }
            }
            else
            {
                Color whiteColor = _myMeshRenderer.sharedMaterial.color;
                whiteColor = Color.white;
                whiteColor.a = 0.5f;
                _myMeshRenderer.sharedMaterial.color = whiteColor;
            }
        }
    }
    #endregion
}
