/*
 * Keeps a name label showing its parent's name, turned toward the camera and optionally tinted
 * with the parent player's marker colour.
 */
using UnityEngine;

public class NameLookAt : MonoBehaviour
{
    public TextMesh _textMesh;
    public bool _isColored;

    // Start is called before the first frame update
    void Start()
    {
        if (_textMesh == null)
        {
            _textMesh = GetComponentInChildren<TextMesh>();
        }
    }

    // Update is called once per frame
    void Update()
    {
       
        if (_textMesh != null)
        {
            _textMesh.text = "" + transform.parent.name;
        }
        // Target x is camera x plus parent x, y and z are the camera's: camera (0,10,-10) and
        // parent x 3 give (3,10,-10).
        transform.LookAt(new Vector3(Camera.main.transform.position.x + transform.parent.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z));

        if (_isColored)
        {
            _textMesh.color = transform.parent.GetComponent<PlayerControls>()._myMarker.color;
        }
    }
}
