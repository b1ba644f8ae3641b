/*
 * Shows the title for at least two seconds, then waits for any key. It zooms the main camera's
 * orthographic size to zero over about one second and then loads the game scene.
 */
using UnityEngine;
using System.Collections;

public class Title : MonoBehaviour {

	// Use this for initialization
	IEnumerator Start () 
    {

        yield return new WaitForSeconds(2);
        
        while(!Input.anyKeyDown)
        {
            yield return null;
        }

        float orthoStart = Camera.main.orthographicSize;
    
        float f = 0;
        while(f < 1)
        {
            Camera.main.orthographicSize = Mathf.Lerp(orthoStart, 0, f);
            yield return null;
            f += Time.deltaTime;
        }

        Application.LoadLevel("Game Scene");
	}
}
