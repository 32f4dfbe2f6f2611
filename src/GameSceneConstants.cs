/// <summary>
/// Holds shared gameplay tuning values and per-run state as static members that other game-scene
/// classes read and write directly. Constants fix limits such as the note speed range 0.5 to 10,
/// the timing windows (Perfect 0.06, Great 0.12, Good 0.24) and their scores 1000, 700 and 300.
/// Mutable statics such as noteSpeed, SoundDelay, TimeNow and DistanceBetweenRings are set at run
/// time. SpwanTimeBeforeClick is recomputed on each read, so at speed 3 it is 5 / 3 ≈ 1.67. The
/// four distance fields are evaluated once at type initialization, so later changes to noteSpeed do
/// not update them.
/// </summary>
public static class GameSceneConstants {
	
	public enum TunnelState { Down, Stay, MovingRight, MovingLeft }
	public static bool isPausing = false;
	public static float TimeNow = 0;
	public static float TimeNowLast = 0;

    public const int CharacterMaxLevel = 20;
    public const int FullComboScore = 1000000;

    public static string quality;

    // Tunnel Constants
	public const float TunnelRadius = 1.14f;

    // Notes Constants
	public const float MaxNoteAngle = 35.0f;
	public const int NumberOfRings = 10;
	public const float SpawnDistance = 5.0f;
	public const float MaxSizeDistance = 1.0f;
    public const float DistroyDistanceFromRing = -0.7f;
    
    public static float noteSpeed = 3.0f;
    public const float noteSpeedMin = 0.5f;
    public const float noteSpeedMax = 10f;
    public const float noteSpeedDefault = 3f;

    public static bool CalibrationAutoTap = false;

    public const float holdNoteToleranceX = 0.1f;
    public const float nonHoldNoteToleranceX = 0.1f;
    public static float SoundDelay = 0f;

    public static float DistanceZB4Zero = 0.05f;

    // Helps
    public static float DistanceBetweenRings = 10f;
	
	
	//Tunnel Adjusting for Trigonometic Functions
	public static float TunnelAddedPosNow = 0.0f;

	// GoodGreatPerfect Distances
	public const float GoodTime = 0.24f;
	public const float GreatTime = 0.12f;
	public const float PerfectTime = 0.06f;
	public const int maxGreatnessNumber = 20;

	// Magnification
	public const float PerfectScore = 1000f;
	public const float GreatScore   = 700f;
	public const float GoodScore	= 300f;

	// Sound
	public const float AnswerSoundVolumeDefault = 0.1f;

	// Time sharing
	public static float SpwanTimeBeforeClick
	{
		get
		{
			return SpawnDistance / noteSpeed;
		}
	}
	public static float GoodDistance = noteSpeed * GoodTime;
	public static float GreatDistance = noteSpeed * GreatTime;
	public static float PerfectDistance = noteSpeed * PerfectTime;
	public static float notesStickyZDistance = DistanceZB4Zero * (noteSpeed/2);


	public static float MultiTrackMinVolume = 0.3f;
}
