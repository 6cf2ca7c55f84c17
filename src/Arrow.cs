using UnityEngine;
using XInputDotNetPure;

/// <summary>
/// The hunter's arrow: claims the ball for its shooter, and stuns another player it hits.
/// </summary>
public class Arrow : MonoBehaviour
{
    public PlayerIndex _myPlayerIndex;

    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.GetComponentInParent<BallTouch>() != null)
        {
            collision.collider.GetComponentInParent<BallTouch>()._touchedBy = _myPlayerIndex;
        }

        PlayerControls player = collision.collider.GetComponent<PlayerControls>();
        if (player != null)
        {
            // Whoever sets the stun starts the coroutine that clears it.
            player._isStun = true;
            player._stunedFX.Play();
            player.StartCoroutine("Stuned");
        }
    }
}
