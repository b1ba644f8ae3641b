/*
 * Runs waves in an endless loop. Each wave announces its number, places drones at random points on
 * a horizontal circle of radius spawnRadius, and then waits waveLength seconds. Stop destroys the
 * component, which also ends its coroutines.
 */
using UnityEngine;
using System.Collections;

public class EnemySpawner : MonoBehaviour {

[SerializeField] protected GameObject enemy;

[SerializeField] protected float spawnRadius = 12;

[SerializeField] protected int initialDroneCount = 5;

[SerializeField] protected int waveDroneCountIncrease = 1;

protected int currentWave;

[SerializeField] protected float waveLength = 12;

protected static EnemySpawner instance;

public static void Stop()
{
	Destroy(instance);
}

protected IEnumerator Start()
{
	instance = this;
	while(true)
	{
		yield return StartCoroutine(DroneWave());
	}
}

protected IEnumerator DroneWave()
{
	AnnouncerText.Announce("Swarm " + currentWave.ToString("D2"));

	// With the defaults of 5 and 1, wave 0 has 5 drones and wave 3 has 8.
	int waveDroneCount =  initialDroneCount +  (currentWave * waveDroneCountIncrease);
	
	int currentEnemy = 0;
	
	while(currentEnemy < waveDroneCount)
	{
		Vector3 loc = Random.onUnitSphere;
		loc.y = 0;
		loc = loc.normalized * spawnRadius;
	
		Instantiate(enemy, loc, Quaternion.identity);
		
		currentEnemy ++;
	}
	
	yield return new WaitForSeconds(waveLength);
	
	currentWave ++;
}

protected void OnDrawGizmos()
{
	Gizmos.DrawWireSphere(Vector3.zero, spawnRadius);
}

}
