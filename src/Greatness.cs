/*
 * Shows a judgment popup for a hit note. Each time the object is enabled it hides itself again
 * half a second later. SetGreatness gives the text the material at the grade's enum index in the
 * manager's greatnessMaterial array. It then turns on at most one of five effect objects, picked
 * by note type and grade.
 */
using UnityEngine;
using BellaRio;

public class Greatness : MonoBehaviour {
	public GameObject GreatnessText;
	public GameObject TapPerfect;
	public GameObject TapGreat;
	public GameObject TapGood;
	public GameObject HoldPerfect;
	public GameObject FlickPerfect;


	private void Awake () {
		
	}


	private void OnEnable () {
		// Every activation schedules its own hide, so the popup must be reactivated to show again.
		Invoke ("disableSelf", 0.5f);
	}


	public void SetGreatness (BellaRio.Greatness g, BasicNote n) {
		// The cast uses the enum value as an array index, so the enum order must match the order
		// of greatnessMaterial.
		GreatnessText.GetComponent<Renderer> ().material = Singleton<GameSceneManager>.I.greatnessMaterial [(int)g];

		// Grade and type pairs with no object of their own, such as Hold with Great, leave all
		// five off and show only the text.
		TapPerfect.gameObject.SetActive (n.noteType == NoteDefinition.NoteType.Tap && g == BellaRio.Greatness.Perfect);
		TapGreat.gameObject.SetActive (n.noteType == NoteDefinition.NoteType.Tap && g == BellaRio.Greatness.Great);
		TapGood.gameObject.SetActive (n.noteType == NoteDefinition.NoteType.Tap && g == BellaRio.Greatness.Good);
		HoldPerfect.gameObject.SetActive (n.noteType == NoteDefinition.NoteType.Hold && g == BellaRio.Greatness.Perfect);
		FlickPerfect.gameObject.SetActive ((n.noteType == NoteDefinition.NoteType.FlickDown || n.noteType == NoteDefinition.NoteType.FlickUp) && g == BellaRio.Greatness.Perfect);
	}


	void disableSelf () {
		gameObject.SetActive (false);
	}
}
