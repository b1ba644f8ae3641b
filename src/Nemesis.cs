/*
 * Drives the boss: it spins its body, pulses its scale, and drifts toward one chosen player. Each
 * bullet hit cuts speedFactor by 0.1, down to a floor of 0.1, and it recovers at 0.2 per second
 * back up to 1. Start gives every child talon a reference to this object, and a talon calls
 * GoPurple when it catches a player.
 */
using UnityEngine;
using System.Collections;

public class Nemesis : MonoBehaviour {

[SerializeField] protected int playerToSeek;

[SerializeField] protected Transform body;

[SerializeField] protected float moveSpeed = .1f;

[SerializeField] protected float scale = 1;

protected float speedFactor = 1;


public void HitByBullet()
{
	speedFactor = Mathf.Max(.1f, speedFactor - .1f);
}

public void GoPurple()
{
	audio.Play();
	
	MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
	
	foreach(MeshRenderer mr in mrs)
	{
		StartCoroutine(_GoPurple(mr));
	}
}

protected IEnumerator _GoPurple(Renderer r)
{
	Color startColor = r.material.color;
	Color purple = new Color(.5f, 0, .5f);
	
	float f = 0;
	
	while(f < 1)
	{
		r.material.color = Color.Lerp(startColor, purple, f);
		
		yield return null;
		
		f += Time.deltaTime;
	}
	
	r.material.color = purple;
}

protected void Start()
{
    NemesisTalon[] talons = GetComponentsInChildren<NemesisTalon>();
    
    foreach(NemesisTalon t in talons)
    {
    	t.Owner = this;
    }
}

protected void Update()
{
	speedFactor = Mathf.Min(1, speedFactor + Time.deltaTime / 5);
	
	// Spins the body
	body.transform.Rotate(new Vector3(0,0,Time.deltaTime * 10));

	// Breathes
	transform.localScale = new Vector3(1 + Mathf.Sin(Time.time) * .07f, 1, 1 + Mathf.Cos(Time.time * 1.2f) * .09f) * scale;
	
    Vector3 target = PlayerShip.PlayerShips[playerToSeek].transform.position;
	
	Vector3 movement = target - transform.position;
	
	// Each frame it moves by a fraction of the remaining offset, so the boss slows as it nears its
	// target.
	transform.Translate(movement * moveSpeed * Time.deltaTime * speedFactor);
}
}
