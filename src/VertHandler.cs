/*
 * Runs in edit mode so a mesh can be reshaped by moving child handles. OnEnable creates one tagged
 * handle per vertex at the vertex's world position, parented to this transform. Update copies each
 * handle's local position back into the vertex array by index, then rebuilds bounds and normals.
 * OnDisable destroys every active object tagged handle in the scene.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VertHandler : MonoBehaviour
{
    Mesh mesh;
    Vector3[] verts;
    Vector3 vertPos;
    GameObject[] handles;
    void OnEnable()
    {
        mesh = GetComponent<MeshFilter>().mesh;
        verts = mesh.vertices;
        foreach (var vert in verts)
        {
            vertPos = transform.TransformPoint(vert);
            GameObject handle = new GameObject("handle");
            handle.transform.position = vertPos;
            handle.transform.parent = transform;
            handle.tag = "handle";
            print(vertPos);
        }
    }

    void OnDisable()
    {
        GameObject[] handles = GameObject.FindGameObjectsWithTag("handle");
        foreach (var handle in handles)
        {
            DestroyImmediate(handle);
        }
    }

    void Update()
    {
        handles = GameObject.FindGameObjectsWithTag("handle");
        for (int i = 0; i < verts.Length; i++)
        {
            verts[i] = handles[i].transform.localPosition;
        }
        mesh.vertices = verts;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
    }
}
