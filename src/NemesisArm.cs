/*
 * Animates one boss arm as a chain of joints swaying on sine waves, and two coroutines can
 * override that sway. Flinch curls the joints, shrinks the arm and turns off the talon's collider
 * for a while. CurlInKill curls the joints around a caught player after two seconds. Start links
 * the talons back to this arm and lowers the children slightly.
 */
using UnityEngine;
using System.Collections;

public class NemesisArm : MonoBehaviour {

[SerializeField] private float jointRange = 60;
[SerializeField] private Transform[] m_joints;
[SerializeField] private float m_offset;
protected bool flinching;
public bool KillingSomeone {get;set;}

public void CurlInKill(PlayerShip p)
{
	StartCoroutine(_CurlInKill(p));
}

public void Flinch()
{
	StartCoroutine(_flinch());
}

public IEnumerator _CurlInKill(PlayerShip p)
{
	yield return new WaitForSeconds(2);
	
	StartCoroutine(_CurlTo(m_joints[0], 35, 2));
	StartCoroutine(_CurlTo(m_joints[1], 100, 2));
	StartCoroutine(_CurlTo(m_joints[2], 110, 2));
}


public Transform FirstJoint
{
	get {return m_joints[0];}
}

protected IEnumerator _flinch()
{
	// A flinch that arrives while another is running returns at once.
	if(flinching) yield break;
	
	flinching = true;
	
	NemesisTalon talon = GetComponentInChildren<NemesisTalon>();
	talon.collider.enabled = false;
	
	StartCoroutine(_CurlTo(m_joints[0], 35, .5f));
	StartCoroutine(_CurlTo(m_joints[1], 90, .4f));
	StartCoroutine(_CurlTo(m_joints[2], 90, .3f));
	
	float f = 0;
	while(f < 1)
	{
		transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * .01f, f);
		
		yield return null;
		
		f += Time.deltaTime / .5f;
	}
	
	yield return new WaitForSeconds(2);
	
	// The flag is cleared before the arm regrows, so the sway resumes during the regrow and a new
	// flinch can start then.
	flinching = false;
	
	f = 0;
	while(f < 1)
	{
		transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * .01f, 1- f);
		
		yield return null;
		
		f += Time.deltaTime / 1;
	}
	
	talon.collider.enabled = true;
}

protected IEnumerator _CurlTo(Transform t, float angle, float time)
{
	Quaternion startRotation = t.localRotation;
	
	float f = 0;
	while(f < 1)
	{
		Quaternion targetRotation = Quaternion.Euler(0, angle, 0);
	
		t.localRotation = Quaternion.Lerp(startRotation, targetRotation, Mathf.SmoothStep(0,1,f));
		
		yield return null;
		
		f += Time.deltaTime / time;
	}
}
	
protected void Start()
{
	NemesisTalon[] talons = GetComponentsInChildren<NemesisTalon>();
    
    foreach(NemesisTalon t in talons)
    {
    	t.Arm = this;
    }
    	
    	
    int yOffsetCounter = 0;
    foreach(Transform t in GetComponentsInChildren<Transform>())
   	{
   		// Each transform in hierarchy order drops 0.01 further in world Y. The arm itself stays
   		// put, and the third transform drops 0.02.
   		t.Translate(Vector3.up * yOffsetCounter * -.01f, Space.World);
   		
   		yOffsetCounter ++;
   	}
}

protected void Update() 
{
	if(KillingSomeone || flinching) return;
	
    for(int i=0; i<m_joints.Length; i++)
    {
        m_joints[i].localEulerAngles = new Vector3(0, Mathf.Sin(1.2f*Time.time*(1+(i*.27f)) + m_offset + i)*jointRange, 0);
    }
}
}
