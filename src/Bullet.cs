/*
 * Moves a projectile forward with a sideways sine wobble and destroys it once it is far enough
 * from the world origin. On any collision it spawns an effect, removes itself, and passes the hit
 * to whichever Enemy, Nemesis or NemesisTalon component the struck object has. SetOwner supplies
 * the player number that Enemy.Damage receives.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

[SerializeField]
protected GameObject destructionEffect;

[SerializeField]
protected float speed = 20;

[SerializeField]
protected float sqrMagToDieAt = 10;

[SerializeField]
protected float sineSpeed = 20;

[SerializeField]
protected float sineWidth = 1;

protected int playerNumber;

protected float offset;

protected void Start()
{
	// A random phase keeps bullets fired in the same frame from wobbling in step.
	offset = Random.Range(0,99);
}

public void SetOwner(int playerNumber)
{
	this.playerNumber = playerNumber;
}

protected void OnCollisionEnter(Collision c)
{
    Instantiate(destructionEffect, transform.position, transform.rotation);
    Destroy(gameObject);
    
    Enemy enemy = c.gameObject.GetComponent<Enemy>();
    
    if(enemy)
    {
    	enemy.Damage(1, playerNumber);
    }
    
    Nemesis nem = c.gameObject.GetComponent<Nemesis>();
    
    if(nem)
    {
    	nem.HitByBullet();
    }
    
    NemesisTalon talon = c.gameObject.GetComponent<NemesisTalon>();
    
    if(talon)
    {
    	talon.Arm.Flinch();
    }
}

protected void Update()
{
	transform.Translate(Vector3.forward * speed * Time.deltaTime);
	transform.Translate(Vector3.right * Mathf.Sin((Time.time + offset) * sineSpeed) * Time.deltaTime * sineWidth);
	
	// The limit is a squared distance from the origin, so the default of 10 allows a radius of
	// about 3.16.
	if(transform.position.sqrMagnitude > sqrMagToDieAt)
	{
		Destroy(gameObject);
	}
}

}
