/*
 * Start copies the mesh vertices once and marks the head-edge vertices. Update places the head
 * edge at the lane interpolated by progress and the tail edge at tailPos. Both edges are width
 * wide and wrapped onto the tunnel circle, and the mesh gets the new vertices.
 */
using UnityEngine;

/// <summary>
/// Bends a strip mesh onto the tunnel circle of radius TunnelRadius, at MaxNoteAngle degrees per lane
/// unit.
/// </summary>
public class HoldNoteMeshAdjustment : MonoBehaviour {
	public Vector3[] vertices;

	public MeshRenderer theMeshRenderer;

	public float headPos;

	public float width;

	public float tailPos;

	public float[] degrees;

	public float progress;

	public bool[] isHead;

	// caching values
	private float headPosNow;

	private float tailPosNow;

	private float zMultiplier = 7.127162f;


	void Start () {
		theMeshRenderer = GetComponent<MeshRenderer>();
		var mesh = GetComponent<MeshFilter>().mesh;
		vertices = mesh.vertices;
		isHead = new bool[vertices.Length];
  
		for (int i = 0; i < vertices.Length; ++i) {
			// z is scaled and rounded to an integer, and only vertices that round to 0 count as
			// the head edge.
			vertices[i].z = Mathf.RoundToInt(vertices[i].z * zMultiplier);
			isHead[i] = vertices[i].z == 0;
		}
  
		degrees = new float[vertices.Length];
		for (int i = 0; i < vertices.Length; ++i) {
			float x = vertices[i].x;
			float y = vertices[i].y;
			// Update overwrites these starting angles before they are used.
			degrees[i] = Mathf.Atan2(y, x) * Mathf.Rad2Deg;
		}
	}


	void Update () {
		headPosNow = headPos;
		tailPosNow = tailPos;
  
		float headW = width * GameSceneConstants.MaxNoteAngle;
		float headP = Mathf.Lerp(headPosNow, tailPosNow, progress) * GameSceneConstants.MaxNoteAngle;
		float tailP = tailPosNow * GameSceneConstants.MaxNoteAngle;
		float headRight = headP + headW / 2;
		float headLeft = headP - headW / 2;
		float tailRight = tailP + headW / 2;
		float tailLeft = tailP - headW / 2;
  
		int i;
		float widthFraction;
		for (i = 0; i < vertices.Length; ++i) {
			// Vertices go in pairs by integer division, sweeping from right to left. With 8
			// vertices, pairs give fractions 0, 1/3, 2/3 and 1. The mesh needs at least four
			// vertices.
			widthFraction = (i / 2) * (1.0f / (vertices.Length / 2 - 1));

			if (isHead[i]) {
				degrees[i] = Mathf.Lerp(headRight, headLeft, widthFraction);
			} else {
				degrees[i] = Mathf.Lerp(tailRight, tailLeft, widthFraction);
			}
		}
  
		float xCircle;
		float yCircle;
		for (i = 0; i < vertices.Length; ++i) {
			// Angle 0 maps to (0, -TunnelRadius), the bottom of the tunnel, and positive angles
			// move toward +x.
			xCircle = Mathf.Sin(degrees[i] * Mathf.Deg2Rad) * GameSceneConstants.TunnelRadius;
			yCircle = -Mathf.Cos(degrees[i] * Mathf.Deg2Rad) * GameSceneConstants.TunnelRadius;

			vertices [i].x = xCircle;
			vertices [i].y = yCircle;

			if (isHead [i]) {
				// Setting the head's z to progress moves the head edge along the fragment's local
				// length.
				vertices[i].z = progress;
			}
		}
		// The edited copy must be assigned back to take effect, and bounds are recalculated to fit
		// the reshaped vertices.
		var mesh = GetComponent<MeshFilter>().mesh;
		mesh.vertices = vertices;
		mesh.RecalculateBounds();
	}
}
