/*
 * Controls one of two ships through input axes whose names end in the player number. The move
 * stick pushes the rigidbody. The aim stick turns the ship at a capped rate and, while the trigger
 * is held, fires bullets from the muzzles in turn. A stun blocks thrust, turning and shooting for
 * a time and flickers the running lights. Start registers the ship in PlayerShips for enemies to
 * read, and PlayersDoomed freezes every ship.
 */
using UnityEngine;
using System.Collections;

public class PlayerShip : MonoBehaviour 
{
	[SerializeField]
	protected int playerNumber;

	[SerializeField]
	protected Transform[] muzzles;

	[SerializeField]
	protected float maxTurnSpeed = 6;
	
	[SerializeField]
	protected float thrustForce = 10;
	
	[SerializeField]
	protected float shotCooldownTime = .25f;
	
	[SerializeField]
	protected int lightFlashCount = 4;
	
	[SerializeField]
	protected float lightFlashLength = .05f;
	
	[SerializeField]
	protected float restunFactor = .5f;
	
	protected Vector3 inputMoveVector;
	
	[SerializeField]
	protected LineRenderer laserSight;
	
	[SerializeField] private Bullet bullet;
	
	protected Vector3 inputAimVector;
	
	protected Vector3 angularVelocity;
	protected float lastShotTime;
	protected int muzzleCounter;
	
	[SerializeField]
	protected GameObject runningLights;
	
	protected float stunRemaining;
	protected bool Stunned {get {return stunRemaining > 0;}}
	
	/// <summary>
	/// Indexed by playerNumber, so Enemy.Update needs ships numbered 0 and 1 in the scene.
	/// </summary>
	public static PlayerShip[] PlayerShips = new PlayerShip[2];
	public static bool PlayersDoomed {get;set;}

protected void Start()
{
	PlayerShips[playerNumber] = this;
}

public void Stun(float stunTime)
{
	if(stunRemaining > 0)
	{
		// A stun during a stun adds only restunFactor of its length and starts no new flicker. For
		// example, a 2-second stun adds 1 second at the default 0.5.
		stunRemaining += stunTime * restunFactor;
	}
	else
	{	
		StartCoroutine(SwitchLights(false));
		stunRemaining += stunTime;
	}
}
	
protected void Update()
{
	if(PlayersDoomed)
	{
		rigidbody.isKinematic = true;
		laserSight.enabled = false;
		return;
	}
	
	
	bool shootPress = Input.GetAxis("RightTrigger" + playerNumber) > 0.5f;
	
	inputMoveVector = new Vector3(Input.GetAxisRaw("Horizontal" + playerNumber), 
								   0, 
								   -Input.GetAxisRaw("Vertical" + playerNumber));
	
	inputAimVector = new Vector3(Input.GetAxisRaw("AimHorizontal" + playerNumber),
										0, 
										-Input.GetAxisRaw("AimVertical" + playerNumber));
										
	if(!Stunned)
	{							
		rigidbody.AddForce(inputMoveVector * thrustForce);
	}
	
	bool isAiming = inputAimVector.sqrMagnitude > 0;
										
	if(isAiming)
	{
		rigidbody.angularVelocity = Vector3.zero;
		
		Vector3 v = Vector3.RotateTowards(transform.forward, 
										   inputAimVector.normalized, 
										   maxTurnSpeed * Time.deltaTime, 
										   1);
		
		if(!Stunned)
		{
			transform.LookAt(transform.position + v);
		}
	}
	
	// With a 0.25 cooldown, after a shot at time 1.0 the next one can fire only after 1.25.
	if(isAiming && shootPress && lastShotTime + shotCooldownTime < Time.time 
	   && !Stunned)
	{
		Shoot();
	}
	
	laserSight.enabled = isAiming && !Stunned;
	
	if(stunRemaining > 0)
	{
		stunRemaining -= Time.deltaTime;
		if(stunRemaining <= 0)
		{
			stunRemaining = 0;
			StartCoroutine(SwitchLights(true));
		}
	}
}

protected void Shoot() 
{
	Bullet bulletInstance = (Bullet)Instantiate(bullet, 
						   muzzles[muzzleCounter].position, 
						   transform.rotation);
						   
	// The index wraps around, so shots cycle through the muzzles.
	muzzleCounter = (muzzleCounter + 1) %  muzzles.Length;
	
	Physics.IgnoreCollision(bulletInstance.collider, collider);
	
	bulletInstance.SetOwner(playerNumber);
	
	lastShotTime = Time.time;
}

protected IEnumerator SwitchLights(bool on)
{
	for(int i = 0; i < lightFlashCount; i++)
	{
		// The lights toggle lightFlashCount times and then take the requested state, whatever
		// state they started in.
		runningLights.SetActive(!runningLights.activeSelf);
		
		yield return new WaitForSeconds(lightFlashLength);
	}
	
	runningLights.SetActive(on);
}


protected void OnDrawGizmos() {
 
	// The Y scale of zero flattens the gizmos into the XZ plane around the ship.
	Gizmos.matrix = Matrix4x4.TRS(transform.position, Quaternion.identity, 
                                         new Vector3(1,0,1));
                                         
	Gizmos.color = Color.gray;
	Gizmos.DrawWireSphere(Vector3.zero, 1);
	
	Gizmos.color = Color.yellow;
	Gizmos.DrawRay(Vector3.zero, inputMoveVector);
	
	Gizmos.color = Color.yellow * .5f;
	Gizmos.DrawRay(Vector3.zero, inputMoveVector.normalized);
	
	Gizmos.color = Color.green;
	Gizmos.DrawRay(Vector3.zero, inputAimVector);
	
	Gizmos.color = Color.green * .5f;
	Gizmos.DrawRay(Vector3.zero, inputAimVector.normalized);
}

}
