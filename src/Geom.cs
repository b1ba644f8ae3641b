/*
 * A pickup that starts with a random facing and spin and pulses its material's brightness at a
 * random rate. It removes itself with an effect when a player ship touches it.
 */
using UnityEngine;

public class Geom : MonoBehaviour {

[SerializeField]
protected GameObject collectionEffect;

protected Material material;

protected Color startColor;
protected float flashRate;

[SerializeField] protected float minFlashRate = .5f;
[SerializeField] protected float maxFlashRate = .7f;
[SerializeField] protected float initialRotation = 100;

protected void GetCollected()
{
	Destroy(gameObject);
	Instantiate(collectionEffect, transform.position, Quaternion.identity);
}

protected void Start()
{
	material = renderer.material;
	startColor = material.color;
	
	flashRate = Random.Range(minFlashRate, maxFlashRate);
	
	transform.Rotate(360 * Random.value * Vector3.up, Space.World);
	
	rigidbody.AddTorque(Vector3.up * Random.Range(-initialRotation, initialRotation), ForceMode.Impulse);
}

protected void Update()
{
		
	// The sine is remapped from -1..1 to 0..1, so the colour fades between black and startColor.
	// Alpha is forced to 1 so that startColor's alpha survives the multiply.
	Color normalizedSinWave = Color.white * (Mathf.Sin(Time.time * flashRate)*.5f + .5f);
	normalizedSinWave.a = 1;
	 
	material.color = startColor * normalizedSinWave;
}

protected void OnCollisionEnter(Collision c)
{
	PlayerShip p = c.gameObject.GetComponent<PlayerShip>();
	
	if(p)
	{
		GetCollected();
	}
}

}
