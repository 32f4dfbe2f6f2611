/*
 * Swings the tunnel around its axis in response to swing effects and feeds the swing into the note
 * lanes. Start subscribes to NoteController.ringMovingUp and GameSceneManager.onGameRestart;
 * OnDestroy resets the tunnel and unsubscribes. While playing, Update rotates theTunnel through a
 * ramp up, a hold and a ramp down. It writes the current angle as lane units into
 * GameSceneConstants.TunnelAddedPosNow, which BasicNote adds to each note's position.
 */
using UnityEngine;

public class TunnelController : MonoBehaviour {

    public Transform theTunnel;
    SwingEffect theEffect;
    float timeNow = 0;
    bool swinging = false;
    float moveAngle = 0;
    float rotationNow;

    void Start () {
        swinging = false;
        theEffect = null;
        moveAngle = 0f;
        NoteController.ringMovingUp += ringShouldMove;
        GameSceneManager.onGameRestart += resetRing;
        timeNow = 0;
    }

    /// <summary>
    /// A new effect restarts the timer, replacing any swing already in progress.
    /// </summary>
    void ringShouldMove(SwingEffect theEffect)
    {
        swinging = true;
        this.theEffect = theEffect;
        timeNow = 0;
        // magnitude is in lane units, so a magnitude of 0.5 yields half of MaxNoteAngle.
        moveAngle = theEffect.magnitude * GameSceneConstants.MaxNoteAngle;
    }

    void resetRing()
    {
        Debug.Log("resetRing");
        swinging = false;
        GameSceneConstants.TunnelAddedPosNow = 0;
        theTunnel.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        moveAngle = 0;
        rotationNow = 0;
        if (GameSceneObjectPools.IsValid())
        {
            GameSceneObjectPools.I.reset();
        }
    }
    
	void Update () {
        if(GameSceneManager.I.gameState == GameSceneManager.GameState.Playing && swinging)
        {
            timeNow += Time.deltaTime;
            if (timeNow < theEffect.durationUp)
            {
                rotationNow = moveAngle * timeNow / theEffect.durationUp;
            }
            else if (timeNow < theEffect.durationUp+theEffect.durationStall)
            {
                rotationNow = moveAngle;
            }
            else if (timeNow < theEffect.durationUp + theEffect.durationStall + theEffect.durationDown)
            {
                // With up 0.2, stall 0.3, down 0.5 and an angle of 20, at t 0.75 the angle is 20 -
                // 20 * 0.25 / 0.5 = 10.
                rotationNow = moveAngle - moveAngle * (timeNow - theEffect.durationUp- theEffect.durationStall) / theEffect.durationDown;
            }
            else
            {
                // Once the down phase ends, the angle and offset return to zero and the method
                // returns before reaching the offset write below.
                rotationNow = 0;
                moveAngle = 0;
                swinging = false;
                GameSceneConstants.TunnelAddedPosNow = 0;
                theTunnel.localRotation = Quaternion.Euler(new Vector3(
                    0,
                    0,
                    rotationNow));
                return;
            }
            theTunnel.localRotation = Quaternion.Euler(new Vector3(
                0,
                0,
                rotationNow));
            // Converts degrees back to lane units; Abs keeps the offset's sign tied to the
            // rotation even if MaxNoteAngle is negative.
            GameSceneConstants.TunnelAddedPosNow = rotationNow / Mathf.Abs(GameSceneConstants.MaxNoteAngle);
        }
	}

    void OnDestroy()
    {
        resetRing();
        NoteController.ringMovingUp -= ringShouldMove;
        GameSceneManager.onGameRestart -= resetRing;
    }
}
