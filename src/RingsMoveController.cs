/*
 * Creates the tunnel rings and scrolls them and the outer tunnel texture toward the camera. Start
 * caches the outer tunnel's shared material and calls initRings, which parents ring instances
 * under ringContainer one gap apart. Update shifts this object back by the time-driven phase
 * within one ring gap, so the row appears to move endlessly as it loops. It also rebuilds the
 * rings when the spacing constant changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RingsMoveController : MonoBehaviour {

    public GameObject ringPrefab;
    public GameObject ringContainer;
    public GameObject tunnelOuter;
    List<GameObject> ringPool;
    public float noteSpeed = 2.0f;
    float DistanceBetweenRingsNow;
    Material tunnelOuterMaterial;
    float textureOffsetNow;
    GameObject ring;

    void Start () {
        textureOffsetNow = 0;
        // sharedMaterial, so the offset set in Update changes the material shared by every
        // renderer that uses it.
        tunnelOuterMaterial = tunnelOuter.GetComponent<MeshRenderer>().sharedMaterial;
        ringPool = new List<GameObject>();
        initRings();
    }

    void initRings()
    {
        DistanceBetweenRingsNow = GameSceneConstants.DistanceBetweenRings;
        // Always builds NumberOfRings (ten) rings. Calling it again adds ten more entries to the
        // pool, and only the first ten are reused.
        for(int i = 0;i<GameSceneConstants.NumberOfRings;i++)
        {
            if (ringPool.Count < GameSceneConstants.NumberOfRings)
            {
                ring = Instantiate<GameObject>(ringPrefab);
            }
            else
            {
                ring = ringPool[i];
            }
            ring.transform.parent = ringContainer.transform;
            ring.transform.localScale = new Vector3(1f,1f,1f);
            // Ring i sits at (i + 1) gaps: with a gap of 2 the rings are at 2, 4, 6 and so on.
            ring.transform.localPosition = new Vector3(
                0f,
                0f,
                i * GameSceneConstants.DistanceBetweenRings + GameSceneConstants.DistanceBetweenRings);
            ringPool.Add(ring);
        }
    }

    void Update () {
        // The texture scrolls at noteSpeed / 35 per second.
        textureOffsetNow += (GameSceneConstants.noteSpeed * Time.deltaTime / 35);
        if(GameSceneConstants.DistanceBetweenRings != DistanceBetweenRingsNow)
        {
            initRings();
        }
        float ringRefreshCycle = GameSceneConstants.DistanceBetweenRings / GameSceneConstants.noteSpeed;
        // Phase within the cycle times the gap: with a gap of 2 and a speed of 4, the cycle is 0.5
        // s. At TimeNow 1.3 the remainder 0.3 gives 0.6 of a gap, or 1.2 units, so the container
        // sits at z = -1.2 and snaps back to 0 at the end of each cycle.
        float ringPosNow = GameSceneConstants.TimeNow % ringRefreshCycle / ringRefreshCycle * GameSceneConstants.DistanceBetweenRings;
        transform.localPosition = new Vector3(0f,0f,-ringPosNow);
        tunnelOuterMaterial.SetTextureOffset("_MainTex", new Vector2(0, textureOffsetNow));
    }

    void OnDestroy() {
    }
}
