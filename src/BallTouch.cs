using UnityEngine;
using XInputDotNetPure;

/// <summary>
/// Remembers the team of the last player to touch the ball; goals score for it.
/// </summary>
public class BallTouch : MonoBehaviour
{
    public PlayerIndex _touchedBy;

    void OnCollisionEnter(Collision collision)
    {
        PlayerControls player = collision.collider.GetComponent<PlayerControls>();
        if (player != null)
        {
            _touchedBy = player._myTeamIndex;
        }
    }
}
