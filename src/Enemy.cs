/*
 * Turns a drone toward whichever of the two player ships is nearer, at no more than maxTurnSpeed.
 * It dies with an effect when Damage drives its HP to zero, and then drops the geom prefab indexed
 * by the damaging player's number. It also dies when it rams a player ship, which stuns that ship.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {

protected float HP {get;set;}

[SerializeField] protected float maxTurnSpeed;

[SerializeField] protected float hpToStart;

[SerializeField] protected float playerStunTime = 2;

[SerializeField] protected GameObject destructionEffect;

[SerializeField] protected GameObject[] geoms;

public void Damage(int amount, int playerNumber)
{
	HP -= amount;
	
	// Die clears enabled, and Destroy only takes effect at the end of the frame. Because of this,
	// further hits in the same frame neither drop a second geom nor die again.
	if(HP <= 0 && enabled)
	{
	    Instantiate(geoms[playerNumber],
	     		          transform.position, 
	     		          geoms[playerNumber].transform.rotation);
	     
	     Die();
	}
}

protected void Die()
{
    enabled = false;
    Destroy(gameObject);
	Instantiate(destructionEffect, transform.position, Quaternion.identity);
}

protected void Start()
{
	HP = hpToStart;
}

protected void Update()
{
	Vector3 target0 = PlayerShip.PlayerShips[0].transform.position;
	Vector3 target1 = PlayerShip.PlayerShips[1].transform.position;
		
	Vector3 movement0 = target0 - transform.position;
	Vector3 movement1 = target1 - transform.position;
	
	Vector3 movement = movement0;
	
	if(movement1.magnitude < movement0.magnitude) movement = movement1;
	
	rigidbody.angularVelocity = Vector3.zero;
		
	Vector3 v = Vector3.RotateTowards(transform.forward, 
									   movement.normalized, 
									   maxTurnSpeed * Time.deltaTime, 
									   1);
	
	transform.LookAt(transform.position + v);
}

protected void OnCollisionEnter(Collision c)
{
	PlayerShip p = c.gameObject.GetComponent<PlayerShip>();
	
	if(p && enabled)
	{
		p.Stun(playerStunTime);
		Die();
	}
}
}
