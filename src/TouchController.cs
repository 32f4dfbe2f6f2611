/*
 * Turns the current frame's touches into world-space hit points. getTouchInfos raycasts each touch
 * from the main camera and keeps only the touches that hit a collider, recording the finger id,
 * phase and hit point. Touches that miss are dropped, so the list is empty when nothing is touched
 * or hit.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchInfo {
    public TouchPhase touchPhase;
    public int fingerId;
    public Vector2 position;
}

public class TouchController {

    /// <summary>
    /// Never read.
    /// </summary>
    static bool mouseDown = false;

    // Use this for initialization
	public TouchController () {
	
	}
	
    public static List<TouchInfo> getTouchInfos() {
        List<TouchInfo> tempList = new List<TouchInfo>();
        bool isMouseExistInTouch = false;
        foreach (Touch touch in Input.touches)
        {
            var touchPosition = touch.position;
            var ray = Camera.main.ScreenPointToRay(touchPosition);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                TouchInfo tempInfo = new TouchInfo();
                tempInfo.fingerId = touch.fingerId;
                tempInfo.touchPhase = touch.phase;
                // The Vector3 hit point is stored into a Vector2, keeping x and y and dropping z.
                tempInfo.position = hitInfo.point;
                tempList.Add(tempInfo);
            }
        }
        return tempList;
    }
}
