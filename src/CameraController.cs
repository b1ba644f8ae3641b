/*
 * Runs a five-second pan and zoom of the camera toward a transform, keeping the camera's own
 * height. The static entry point uses the instance that Start stores.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour {

protected static CameraController instance;

public static void DoomZoom(Transform t)
{
	instance.StartCoroutine(instance._doomZoom(t));
}

IEnumerator _doomZoom(Transform t)
{
	float startOrtho = camera.orthographicSize;
	Vector3 startPos = transform.position;
	
	float f = 0;
	while(f < 1)
	{
		Vector3 endPos = t.position;
	 	int endOrtho = 2;
	 	
	 	endPos.y = startPos.y;
	 	 	
	 	float p = Mathf.SmoothStep(0,1,f);
	 	
	 	camera.orthographicSize = Mathf.Lerp(startOrtho, endOrtho, p);
	 	transform.position = Vector3.Lerp(startPos, endPos, p);
	 	
		yield return 1;
		
		// Dividing by 5 makes f reach 1 after about five seconds.
		f += Time.deltaTime / 5;
	}
}

void Start()
{
	instance = this;
}

}
