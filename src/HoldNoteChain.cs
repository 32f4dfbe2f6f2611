/*
 * Lays out pooled mesh fragments under this object, one per pair of consecutive zs entries, with
 * the lanes of both ends. Each frame it turns this object's world z into a 0–1 progress for every
 * fragment. disableChain returns the fragments and empties bodies; init appends without clearing.
 */
using System.Collections.Generic;
using UnityEngine;

public class HoldNoteChain : MonoBehaviour {
	public Material normal;

	public Material noteNoteTransparent;

	public bool isEffect;

	public GameObject prefab;

	public float width;

	public float[] zs;

	public float[] positions;

	public List<HoldNoteMeshAdjustment> bodies = new List<HoldNoteMeshAdjustment>();


	public void init () {
		int i;
		// For zs {0, 5, 12}, init makes two fragments: one at z 0 with z scale 5, and one at z 5
		// with z scale 7.
		for (i = 0; i < zs.Length - 1; i++) {
			var fragment = GameSceneObjectPools.fragmentPool.GetNextAndActivate ();
			fragment.width = width;
			fragment.headPos = positions [i];
			fragment.tailPos = positions [i + 1];
			if (isEffect) {
				fragment.theMeshRenderer.material = noteNoteTransparent;
			} else {
				fragment.theMeshRenderer.material = normal;
			}
			bodies.Add (fragment);

			GameObject go = fragment.gameObject;
			go.transform.parent = transform;
			go.transform.localScale = new Vector3 (1, 1, zs [i + 1] - zs [i]);
			go.transform.localPosition = new Vector3 (0, 0, zs [i]);
			go.transform.localEulerAngles = Vector3.zero;
		}
	}


	public void disableChain () {
		foreach (var fragment in bodies) {
			// Fragments go back to the pool, and the Clear stops a later init from stacking onto
			// stale entries.
			GameSceneObjectPools.returnObject (fragment);
		}
		bodies.Clear ();
	}


	void Update () {
		float posNow;
		var pp = transform.position;
		// With a segment starting at 5, length 7 and posNow 8.5, progress is 3.5 / 7 = 0.5. Values
		// before or past the segment clamp to 0 or 1.
		posNow = -pp.z;
  
		for (int i = 0; i < bodies.Count; i++) {            
			var fragment = bodies [i];
			fragment.progress = Mathf.Clamp01 ((posNow - zs [i]) / fragment.transform.localScale.z);
		}        
	}
}
