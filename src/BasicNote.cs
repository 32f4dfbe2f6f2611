/*
 * Base behaviour for a note that travels down the tunnel toward z = 0 and tracks the horizontal
 * span a touch must hit. initNote stores the definition, sets the lane position and computes the
 * left and right x bounds. It maps lane units to an arc angle and takes that angle's sine on the
 * tunnel radius. While the game is playing, Update moves the note each frame and recomputes the
 * bounds with the tunnel's current swing offset added.
 */
using UnityEngine;

public abstract class BasicNote : MonoBehaviour
{
    /// <summary>
    /// Lane position in tunnel units; one unit (MaxSizeDistance) spans MaxNoteAngle degrees of the
    /// tunnel arc.
    /// </summary>
    protected float notePos = -0.4f;
    /// <summary>
    /// Full width in lane units; the bounds extend half of it on each side of the note's position.
    /// </summary>
    public float noteWidth = 0.3f;
    /// <summary>
    /// -1 while no finger holds the note; initNote puts it back to -1.
    /// </summary>
    public int fingerID = -1;
    public float noteBoundRightX;
    public float noteBoundLeftX;
    public bool pressing;
    /// <summary>
    /// Lane position plus the tunnel's added offset, refreshed on every playing frame.
    /// </summary>
    public float notePosNow;
    public NoteDefinition.NoteType noteType;

    public NoteDefinition noteDefinition;
    public void initNote(NoteDefinition oneNoteJson)
    {
        noteDefinition = oneNoteJson;

        notePos = oneNoteJson.pos;

        notePosNow = notePos;
        float noteRightCentre = notePosNow+noteWidth/2;
        // MaxSizeDistance is 1 and MaxNoteAngle 35, so pos 0.5 maps to 17.5 degrees.
        float noteRightAngle = GameSceneConstants.MaxNoteAngle * (noteRightCentre / GameSceneConstants.MaxSizeDistance);
        // The tunnel radius is 1.14, so an edge at pos 0.55 lands at x = 1.14 * sin(19.25 deg),
        // about 0.376.
        noteBoundRightX = GameSceneConstants.TunnelRadius * Mathf.Sin(Mathf.Deg2Rad * noteRightAngle);
        float noteLeftCentre = notePosNow-noteWidth/ 2;
        float noteLeftAngle = GameSceneConstants.MaxNoteAngle * (noteLeftCentre / GameSceneConstants.MaxSizeDistance);
        noteBoundLeftX = GameSceneConstants.TunnelRadius * Mathf.Sin(Mathf.Deg2Rad * noteLeftAngle);

        pressing = false;
        fingerID = -1;
    }
    protected virtual void Update()
    {
        if (GameSceneManager.I.gameState == GameSceneManager.GameState.Playing)
        {
            float zDistance = transform.localPosition.z;
            // Seconds left until the note's time plus the sound delay.
            float shouldTakeTime = noteDefinition.time + GameSceneConstants.SoundDelay -GameSceneConstants.TimeNow;
            // Recomputed each frame from the remaining distance and time, so the note reaches z =
            // 0 at its due time even after slow frames: at z 10 with 2 s left it moves at 5 units
            // per second.
            float velocity = zDistance / shouldTakeTime;
            Vector3 localPos = transform.localPosition;
            localPos.z = localPos.z - velocity * Time.deltaTime;
            transform.localPosition = localPos;
            notePosNow = notePos + GameSceneConstants.TunnelAddedPosNow;
            updateBoundaries();
        }
    }

    protected void updateBoundaries() {
        float extendWidth = noteWidth;
        // Flick-up notes use a fixed width of 0.15 whatever noteWidth holds, so at notePosNow 0.5
        // their edges sit at 0.425 and 0.575.
        if (noteType == NoteDefinition.NoteType.FlickUp)
        {
            extendWidth = 0.15f;
        }
        float noteRightCentre = notePosNow + extendWidth / 2;
        float noteRightAngle = GameSceneConstants.MaxNoteAngle * (noteRightCentre / GameSceneConstants.MaxSizeDistance);
        noteBoundRightX = GameSceneConstants.TunnelRadius * Mathf.Sin(Mathf.Deg2Rad * noteRightAngle);
        float noteLeftCentre = notePosNow - extendWidth / 2;
        float noteLeftAngle = GameSceneConstants.MaxNoteAngle * (noteLeftCentre / GameSceneConstants.MaxSizeDistance);
        noteBoundLeftX = GameSceneConstants.TunnelRadius * Mathf.Sin(Mathf.Deg2Rad * noteLeftAngle);
    }

}
