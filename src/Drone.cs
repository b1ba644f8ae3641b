/*
 * Swings each joint about its local Y axis on a sine wave, with each joint one radian behind the
 * one before it, so a ripple runs along the chain.
 */
using UnityEngine;

public class Drone : MonoBehaviour {

    [SerializeField] float jointRange = 20;
    [SerializeField] private Transform[] m_joints;

	protected float m_offset;
    protected void Start()
    {
		m_offset = Random.Range(0,99);
    }
	
	// Update is called once per frame
	protected void Update () 
    {
        for(int i=0; i<m_joints.Length; i++)
        {
            m_joints[i].localEulerAngles = new Vector3(0, Mathf.Sin(10f*Time.time + m_offset - i)*jointRange, 0);
        }
	}
}
