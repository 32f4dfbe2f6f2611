/*
 * A tap or flick note. initNote runs the base setup, then takes the width and swing effect from
 * the definition and picks the note type, materials and swipe arrow from the finish string.
 * initTransForm places and rotates the visible plane on the tunnel wall from the lane position,
 * and it runs on every enable too. While playing, Update defers to the base movement; for flick
 * notes it pins the note at z = 0 once its due time passes and then counts how long it stays
 * there.
 */
using UnityEngine;

public class TapNote : BasicNote
{
    public GameObject exploreObject;
    public GameObject plain;
    public Material tapMaterial;
    public Material swipeMaterial;
    public GameObject swipeUp;
    public GameObject swipeDown;
    public MeshRenderer noteRenderer1;
    public MeshRenderer noteRenderer2;
    private float noteAngle;
    public float noteMidPointX;
    public float initPosY;
    public SwingEffect afterEffect;
    public float flickNoteStoppedTime;
    public bool isStoping;
    
    /// <summary>
    /// Hides rather than overrides the base method, so it runs only when called through a TapNote
    /// reference.
    /// </summary>
    public void initNote(NoteDefinition oneNoteJson)
    {
        base.initNote(oneNoteJson);
        // Set after base.initNote has already computed the bounds, so those bounds reflect the
        // earlier width until Update recalculates them.
        noteWidth = oneNoteJson.width;
        afterEffect = oneNoteJson.effect;
        // Any finish other than the two swipe strings, including null, becomes a plain tap.
        if (oneNoteJson.finish == "SwipeUp")
        {
            noteType = NoteDefinition.NoteType.FlickUp;
            noteRenderer1.material = swipeMaterial;
            noteRenderer2.material = swipeMaterial;
            swipeUp.SetActive(true);
            swipeDown.SetActive(false);
            
        }
        else if (oneNoteJson.finish == "SwipeDown")
        {
            noteType = NoteDefinition.NoteType.FlickDown;
            noteRenderer1.material = swipeMaterial;
            noteRenderer2.material = swipeMaterial;
            swipeUp.SetActive(false);
            swipeDown.SetActive(true);
        }
        else
        {
            noteType = NoteDefinition.NoteType.Tap;
            noteRenderer1.material = tapMaterial;
            noteRenderer2.material = tapMaterial;
            swipeUp.SetActive(false);
            swipeDown.SetActive(false);
        }
        initTransForm();
    }

    void OnEnable()
    {
        initTransForm();
    }

    void OnDisable()
    {
        fingerID = -1;
        pressing = false;
        flickNoteStoppedTime = 0;
        isStoping = false;
    }

    void initTransForm()
    {
        // The angle is measured from 180 degrees: notePos 0 gives 180 degrees, so x = 0 and y =
        // -radius.
        noteAngle = 180 - GameSceneConstants.MaxNoteAngle * (notePos / GameSceneConstants.MaxSizeDistance);
        float noteMidPointY = GameSceneConstants.TunnelRadius * Mathf.Cos(Mathf.Deg2Rad * noteAngle);
        noteMidPointX = GameSceneConstants.TunnelRadius * Mathf.Sin(Mathf.Deg2Rad * noteAngle);
        plain.transform.localPosition = new Vector3(noteMidPointX, noteMidPointY, -0.004f);
        plain.transform.localRotation = new Quaternion(0, 0, 0, 1);
        // A roll of 180 - noteAngle is zero for the lane at 180 degrees and tilts the plane to
        // follow the wall elsewhere.
        plain.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -noteAngle + 180));
    }

    protected override void Update()
    {
        // Checked here as well, so the flick timer below does not advance while the game is
        // paused.
        if (GameSceneManager.I.gameState != GameSceneManager.GameState.Playing)
        {
            return;
        }
        base.Update();
        if (isStoping)
        {
            flickNoteStoppedTime += Time.deltaTime;
        }
        if (noteType == NoteDefinition.NoteType.FlickUp || noteType == NoteDefinition.NoteType.FlickDown)
        {
            // The isStoping guard makes the snap happen once; afterwards the base velocity is 0
            // divided by a negative time, so the note stays put while flickNoteStoppedTime grows.
            if (GameSceneConstants.TimeNow >= noteDefinition.time + GameSceneConstants.SoundDelay && isStoping == false)
            {
                Vector3 tempPos = transform.localPosition;
                tempPos.z = 0;
                transform.localPosition = tempPos;
                isStoping = true;
            }
        }
    }
}
