/*
 * Builds a small hand-made mesh in both edit and play mode. Start makes sure the object has a
 * MeshFilter and MeshRenderer, then clears the filter's mesh. It fills in four vertices, their
 * UVs, two triangles and their normals.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tryBuildMesh : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Adds a MeshFilter and MeshRenderer only where the object has none yet.
        if (GetComponent<MeshFilter>() == null) gameObject.AddComponent<MeshFilter>();
        if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();

        mesh.vertices = new Vector3[] {
        new Vector3 (0, 0, 0),
        new Vector3 (0, 1, 0),
        new Vector3(1, 1, 0),
        new Vector3(1, 1, 1),
        };

        mesh.uv = new Vector2[] {
        new Vector2 (0, 0),
        new Vector2 (0, 1),
        new Vector2 (1, 1),
        new Vector2 (0, 0)
        };
        // Two triangles that share the edge from vertex 1 to vertex 2: the first uses vertices 0,
        // 1, 2 and the second uses 3, 1, 2.
        mesh.triangles = new int[] { 0, 1, 2, 3, 1, 2 };

        mesh.normals = new Vector3[] {
                Vector3.forward,
                Vector3.forward,
                Vector3.forward,
                Vector3.back
        };
    }
}
