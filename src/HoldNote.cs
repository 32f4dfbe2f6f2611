/*
 * Builds a hold note from a NoteDefinition. Its waypoints become the z offsets and lane positions
 * of a solid chain of pooled mesh fragments. A wider translucent chain covers the first segment,
 * and a head marker is placed on the tunnel circle. The hold time is split into evenly spaced
 * divisionTimes. Each playing frame, notePosNow follows the lane under the chain's progress and
 * the boundaries are refreshed. Disabling the note returns both chains' fragments to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class HoldNote : BasicNote {
	public HoldNoteChain chain;

	public float startTime;
	public float endTime;

	public List<float> divisionTimes;

	public GameObject holdNoteHead;

	public float noteLengthZ;

	public int nextProcessDivisionIndex;

	public HoldNoteChain transparentEffect;

	public float noteArcBoundRight;

	public float noteArcBoundRightAngle;

	public float noteArcBoundLeft;

	public float noteArcBoundLeftAngle;

	public void initNote (NoteDefinition oneNoteJson) {
		base.initNote (oneNoteJson);
		// Index 0 holds the note's own start at z 0 and lane notePos, so there is one more entry
		// than there are waypoints.
		var nZcnt = oneNoteJson.waypoints.Length + 1;
		chain.zs = new float[nZcnt];
		chain.positions = new float[nZcnt];
		chain.width = oneNoteJson.width;
		chain.isEffect = false;
    
		chain.zs[0] = 0;
		chain.positions[0] = notePos;
  
		noteType = NoteDefinition.NoteType.Hold;
		noteWidth = oneNoteJson.width;
		chain.width = oneNoteJson.width;

		nextProcessDivisionIndex = 0;
  
		var zAcc = 0f;
		var i = 1;
		for (; i < nZcnt; ++i) {
			// Each dt is used directly as that waypoint's offset from the note start, not summed,
			// so zAcc ends as the last dt. For example, dts 0.5 and 1.2 with noteSpeed 10 give zs
			// {0, 5, 12}.
			zAcc = oneNoteJson.waypoints [i - 1].dt;
			chain.zs [i] = zAcc * GameSceneConstants.noteSpeed;
			chain.positions [i] = oneNoteJson.waypoints [i - 1].pos;
		}
  
		// chain.init reads zs, positions, width and isEffect, so all of them must be set before
		// this call.
		chain.init ();

		noteLengthZ = zAcc * GameSceneConstants.noteSpeed;

		divisionTimes = new List<float> ();
		startTime = oneNoteJson.time;
		var divisions = Convert.ToSingle (oneNoteJson.division);
		var holdTime = oneNoteJson.waypoints[oneNoteJson.waypoints.Length - 1].dt;
		endTime = startTime + holdTime;
		// The first division falls at 0 and the last at holdTime. For example, holdTime 1.5 with
		// division 4 gives 0, 0.5, 1 and 1.5.
		var divTime = holdTime / (divisions - 1);
		for (i = 0; i < divisions; ++i)
			divisionTimes.Add (divTime * i);
  

		// init effect
		transparentEffect.width = oneNoteJson.width + 0.2f;
		// The effect's arrays are not allocated here, so they must already hold at least two
		// entries. Only the first waypoint segment gets the effect, 0.2 wider and raised 0.0005.
		transparentEffect.zs[0] = 0;
		transparentEffect.positions[0] = notePos;
		transparentEffect.zs [1] = oneNoteJson.waypoints [0].dt * GameSceneConstants.noteSpeed;
		transparentEffect.positions [1] = oneNoteJson.waypoints [0].pos;
		transparentEffect.isEffect = true;
		transparentEffect.init();
		transparentEffect.transform.localPosition = new Vector3(0, 0.0005f, 0);

		// set head point
		var ang = 180 - GameSceneConstants.MaxNoteAngle * (chain.bodies [0].headPos / GameSceneConstants.MaxSizeDistance);
		var posZ = GameSceneConstants.TunnelRadius * Mathf.Cos (Mathf.Deg2Rad * ang);
		var posX = GameSceneConstants.TunnelRadius * Mathf.Sin (Mathf.Deg2Rad * ang);

		holdNoteHead.SetActive (true);
		holdNoteHead.transform.localPosition = new Vector3 (posX, posZ, -0.004f);
		holdNoteHead.transform.localRotation = new Quaternion (0, 0, 0, 1);
		holdNoteHead.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, -ang + 180f));
	}
  
	/// <summary>
	/// Only fragments with progress in (0,1] count, and a later one overwrites an earlier one. Both
	/// branches interpolate linearly from head lane to tail lane. If no fragment qualifies,
	/// notePosNow keeps its previous value.
	/// </summary>
	void updateNotePosNow() {
		for (var i = 0; i < chain.bodies.Count; i++) {
			var fragment = chain.bodies [i];
			if (fragment.progress > 0 && fragment.progress <= 1) {
				if (fragment.headPos < fragment.tailPos) {
					notePosNow = fragment.headPos + fragment.progress * (fragment.tailPos - fragment.headPos) + GameSceneConstants.TunnelAddedPosNow;
				}
				else {
					notePosNow = fragment.headPos - fragment.progress * (fragment.headPos - fragment.tailPos) + GameSceneConstants.TunnelAddedPosNow;
				}
			}
		}
	}

	/// <summary>
	/// Nothing runs outside the Playing state, and base.Update runs before notePosNow is
	/// recomputed.
	/// </summary>
	protected override void Update () {
		if (Singleton<GameSceneManager>.I.gameState != GameSceneManager.GameState.Playing)
			return;
    
		base.Update ();
    
		// update notePosNow & boundaries
		if (transform.localPosition.z <= 0) {
			updateNotePosNow ();
		} else {
			notePosNow = notePos + GameSceneConstants.TunnelAddedPosNow;
		}
    
		updateBoundaries ();
	}


	/// <summary>
	/// Clearing both chains empties their bodies, so a later initNote starts from fresh fragments.
	/// </summary>
	void OnDisable () {
		noteLengthZ = 0;
		pressing = false;
		chain.disableChain ();
		transparentEffect.disableChain ();
	}
}
