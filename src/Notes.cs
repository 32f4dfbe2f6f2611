/*
 * Serializable data classes that JsonUtility fills from a chart's JSON: a model with song settings
 * and a note array, and for each note its timing, type string, hold waypoints and optional ring
 * swing effect.
 */
using UnityEngine;


[System.Serializable]
public class NotesModel{
	public string difficulty;
	public string file;
	public float bpm = 120f;
	public int showRingPerXBeat = 4;
	public NoteDefinition[] notes;

	public static NotesModel CreateFromJSON(string jsonString){
		return JsonUtility.FromJson<NotesModel>(jsonString);
	}
}

[System.Serializable]
public class NoteDefinition{
	/// <summary>
	/// NoteController.spawnNote matches this string against "Tap" and "Hold".
	/// </summary>
	public string type;
	public float time;
	public enum FinishAction{
		SwipeUp,
		SwipeDown,
		None
	}
	public enum NoteType{
		Tap,
		Hold,
		FlickUp,
		FlickDown
	}


	public string finish;
	public int channel;
	public int noteId;
	public float pos;
	public float width;
	public SwingEffect effect;
	public int division;
	public HoldNoteWayPoint[] waypoints;
}

[System.Serializable]
public class HoldNoteWayPoint{ 
	public float dt;
	public float pos;
}

[System.Serializable]
public class SwingEffect{
	public string durationUpAlgorithm = "linear";
	public string durationDownAlgorithm = "linear";
	public float magnitude;
	public float durationUp;
	public float durationStall;
	public float durationDown;
}
