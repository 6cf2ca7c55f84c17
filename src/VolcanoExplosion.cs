/*
 * When something enters the trigger, it pushes balls and players away from this object's position
 * with an explosion force and plays the child particle effect. The blast radius is the object's
 * local x scale.
 */
using UnityEngine;

public class VolcanoExplosion : MonoBehaviour 
{
    public float _explosionForce;

	void Start () 
	{
	}
	
	void Update () 
	{
	}

    void OnTriggerEnter(Collider other)
    {
        // The ball's collider sits under a parent tagged "Ball" that carries the Rigidbody, so the
        // push goes to the parent.
        if (other.transform.parent != null)
        {
            if(other.transform.parent.tag == "Ball")
            {
                other.transform.parent.GetComponent<Rigidbody>().AddExplosionForce(_explosionForce, transform.position, transform.localScale.x);
                GetComponentInChildren<ParticleSystem>().Play();
            }
        }
        if(other != null)
        {
            if(other.tag == "Player")
            {
                // A player's collider carries its own Rigidbody. A radius of localScale.x means a
                // scale of 5 pushes objects within 5 units.
                other.gameObject.GetComponent<Rigidbody>().AddExplosionForce(_explosionForce, transform.position, transform.localScale.x);
                GetComponentInChildren<ParticleSystem>().Play();
            }
        }
    }
}
