/*
 * Builds a low-resolution pipeline from the inspector context menu. The camera renders into a
 * point-filtered RenderTexture of m_pixelWidth by m_pixelHeight. A new orthographic camera, placed
 * far from the origin, looks at a quad textured with that image and so shows it enlarged. The
 * texture, camera and quad are kept in hidden serialized fields so that Clear can destroy them
 * before a rebuild.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class Pixelizer : MonoBehaviour {
    [SerializeField]
    protected int m_pixelWidth = 320;
    [SerializeField]
    protected int m_pixelHeight = 240;
    
    [SerializeField]
    protected float m_aspect = 1.333f;
    
    [SerializeField][HideInInspector]
    protected RenderTexture m_renderTexture;
    
    [SerializeField][HideInInspector]
    protected Camera m_remoteCamera;
    
	[HideInInspector][SerializeField]
    protected GameObject m_remotePlane;
    
    [ContextMenu("Clear and Rebuild")]
    private void ClearAndRebuild() {
        Clear();
        BuildSetup();
    }
    
    private void Clear() {
        
        // The material was created with new and is not destroyed along with its object. It is
        // reached through the plane, so it must be destroyed first.
        if (m_remotePlane && m_remotePlane.renderer)
           DestroyImmediate(m_remotePlane.renderer.sharedMaterial);        
        if (m_remotePlane)
            DestroyImmediate(m_remotePlane.gameObject);
        if (m_renderTexture)
            DestroyImmediate(m_renderTexture);
        if (m_remoteCamera)
            DestroyImmediate(m_remoteCamera.gameObject);
    }
    
    private void BuildSetup() {
        Debug.Log("Building Setup.");
        camera.aspect = m_aspect;
        
        m_renderTexture = new RenderTexture(m_pixelWidth, m_pixelHeight, 8);
        m_renderTexture.name = "Render Texture!";
        m_renderTexture.filterMode = FilterMode.Point;
        camera.targetTexture = m_renderTexture;
        
        m_remoteCamera = (Camera)new GameObject().AddComponent(typeof(Camera));
        m_remoteCamera.transform.position = new Vector3(-9999, -9999, -9999);
        m_remoteCamera.name = "__Remote Pixel Camera (" + name + ")";
        // An orthographic size of 1 shows 2 units vertically, which matches the quad's height of 2
        // at distance 1, so the quad fills the view.
        m_remoteCamera.camera.orthographicSize = 1f;
        m_remoteCamera.camera.orthographic = true;
        m_remoteCamera.camera.aspect = camera.aspect;
        m_remoteCamera.camera.backgroundColor = Color.black;
        
        m_remotePlane = new GameObject();
        
        MeshRenderer mr = (MeshRenderer)m_remotePlane.AddComponent(typeof(MeshRenderer));
        MeshFilter mf = (MeshFilter)m_remotePlane.AddComponent(typeof(MeshFilter));
        
        m_remotePlane.transform.parent = m_remoteCamera.transform;
        m_remotePlane.transform.localPosition = Vector3.forward;
        // Scaling by the aspect, for example 1.333, makes the 2-unit-wide quad 2.666 units wide,
        // which is the view's width.
        m_remotePlane.transform.localScale = new Vector3(camera.aspect, 1, 1);
        
        Mesh planeMesh = new Mesh();
        planeMesh.vertices = 
            new Vector3[] {
            new Vector3(-1, 1, 0), new Vector3(1,1,0),
            new Vector3(-1,-1, 0), new Vector3(1,-1,0)};
        planeMesh.triangles = new int[] { 0, 1, 2, 1, 3, 2};
        planeMesh.uv = new Vector2[] { 
            new Vector2(0,1), new Vector2(1,1),
            new Vector2(0,0), new Vector2(1,0)
        };
        
        mf.mesh = planeMesh;
        
        Material m = new Material(Shader.Find("Unlit/Texture"));
        m.mainTexture = m_renderTexture;
        
        mr.material = m;
    }
}
