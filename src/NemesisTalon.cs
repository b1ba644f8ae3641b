/*
 * When a player ship touches the talon, this flags the players as doomed and parents the ship to a
 * new object beside the talon. It then starts the boss's purple fade, the arm's curl, the camera
 * zoom, and an ending that stops spawning and reloads scene 0 nine seconds later. Owner and Arm
 * come from the Start methods of Nemesis and NemesisArm.
 */
using UnityEngine;
using System.Collections;

public class NemesisTalon : MonoBehaviour {

public Nemesis Owner{get;set;}

public NemesisArm Arm{get;set;}

void Start () 
{
}

void OnCollisionEnter(Collision c)
{
	PlayerShip ps = c.gameObject.GetComponent<PlayerShip>();
	
	if(ps)
	{
		PlayerShip.PlayersDoomed = true;
		
		GameObject playerParent = new GameObject();
		playerParent.transform.parent = transform.parent;
		playerParent.transform.localScale = Vector3.one;
		playerParent.transform.localRotation = Quaternion.identity;
		
		ps.transform.parent = playerParent.transform;
		
		ps.transform.Translate(Vector3.down * 2);
		
		Owner.GoPurple();
		
		Arm.KillingSomeone = true;
		
		Arm.CurlInKill(ps);
		 
		CameraController.DoomZoom(Arm.FirstJoint);
		 
		StartCoroutine(EndGame());
	}
}

protected IEnumerator EndGame()
{
 	EnemySpawner.Stop();
	
	yield return new WaitForSeconds(6);
	
	AnnouncerText.Announce("DEAD");
	
	yield return new WaitForSeconds(3);
	
	PlayerShip.PlayersDoomed = false;
	Application.LoadLevel(0);	
}

}
