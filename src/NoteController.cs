/*
 * Judges the notes on screen against touch input every frame and reports each judgement. spawnNote
 * takes a note from a pool, places it along z and, for tap notes with a non-zero effect, queues a
 * SwingEffect that Update later raises through ringMovingUp. Update tracks up to two glow fingers,
 * then passes each note in notePool, with the frame's touch list, to a handler for its type. The
 * handler removes the touches it uses and returns whether the note is finished, so it can be
 * recycled. Every judgement goes through preNoteStateChanged, where character skills may change it
 * before noteStateChanged is raised.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using BellaRio;

/// <summary>
/// Start subscribes three handlers and OnDestroy removes the same three, so the two lists must
/// change together.
/// </summary>
public class NoteController : Singleton<NoteController> {
	/// <summary>
	/// Update raises this with a tap note's SwingEffect once the delayed clock reaches that note's
	/// time; the backing delegate is static, so subscribers are shared by all instances.
	/// </summary>
	public delegate void RingShouldRotate(SwingEffect theEffect);
	static RingShouldRotate _ringMovingUp;
	public static event RingShouldRotate ringMovingUp{
		add {_ringMovingUp += value;}
		remove {_ringMovingUp -= value;}
	}

	public GameObject tapNoteContainer;
	public GameObject holdNoteContainer;
	public GameObject greatnessContainer;
 	/// <summary>
 	/// Notes spawned and not yet judged, in spawn order; Update indexes into it while handlers
 	/// remove entries through recycleNote.
 	/// </summary>
 	private List<BasicNote> notePool;
	/// <summary>
	/// Keyed by note time; Dictionary.Add throws an ArgumentException if two effect notes share the
	/// same time.
	/// </summary>
	private Dictionary<float, SwingEffect> effects;
	/// <summary>
	/// Times in spawn order; Update only ever looks at the first entry.
	/// </summary>
	private List<float> effectTimes;
	public GameObject explodePrefab;

	/// <summary>
	/// tapGlow[i] is shown while slot i of _tapFingerID holds a finger id; -1 marks a free slot.
	/// </summary>
	public GameObject[] tapGlow = new GameObject[2];
	private int[] _tapFingerID = new int[2] {-1, -1};

	/// <summary>
	/// Gets each judgement after skills have adjusted it; this class subscribes itself in Start to
	/// show the judgement popup.
	/// </summary>
	public static event System.Action<BellaRio.Greatness, BasicNote> noteStateChanged{
		add{_noteStateChanged+=value;}
		remove{_noteStateChanged-=value;}
	}

	static System.Action<BellaRio.Greatness, BasicNote> _noteStateChanged;

	/// <summary>
	/// Touches only register when their y is at or below this value.
	/// </summary>
	const float checkPosY = -0.8f;

	/// <summary>
	/// Resting position of the tutorial hand, so each loop can snap back after the flick tween
	/// moves it.
	/// </summary>
	Vector3 handPos;

	void Start () {
		GameSceneManager.onGameRestart += Restart;
		CalibrationButtons.onRestartClicked += Restart;
		noteStateChanged += NoteController_noteStateChanged;
		notePool = new List<BasicNote>();
		effects = new Dictionary<float, SwingEffect>();
		effectTimes = new List<float>();

		tapGlow[0].SetActive(false);
		tapGlow[1].SetActive(false);

	    handPos = Singleton<GameSceneManager>.I.hand.transform.localPosition;
		animationPlayed = false;
	}

	/// <summary>
	/// Set when a tutorial animation starts, so later frames of the same pause don't start another;
	/// only Start resets it.
	/// </summary>
	bool animationPlayed;

	/// <summary>
	/// One 2 s cycle: open hand for 1 s, pressed pose for 0.2 s, open again for 2 - 0.2 - 1 = 0.8
	/// s. It then starts a new copy of itself, so it loops until StopAllCoroutines in
	/// NoteController_noteStateChanged.
	/// </summary>
	IEnumerator PlayTapAnimation() {

		float loopTime = 2;

		Singleton<GameSceneManager>.I.hand.transform.localPosition = handPos;
		Singleton<GameSceneManager>.I.hand.enabled = true;
		Singleton<GameSceneManager>.I.handHold.enabled = false;

		{
			var durationInit = 1f;
			yield return new WaitForSeconds(durationInit);

			Singleton<GameSceneManager>.I.hand.enabled = false;
			Singleton<GameSceneManager>.I.handHold.enabled = true;

			var durationRelease = .2f;
			yield return new WaitForSeconds(durationRelease);

			Singleton<GameSceneManager>.I.hand.enabled = true;
			Singleton<GameSceneManager>.I.handHold.enabled = false;

			yield return new WaitForSeconds(loopTime - durationRelease - durationInit);
		}

		StartCoroutine(PlayTapAnimation());
	}

	/// <summary>
	/// Open for 0.3 s, pressed for 1.7 s, then 2 - 1.7 - 0.3 = 0 s before the next cycle starts.
	/// </summary>
	IEnumerator PlayHoldAnimation() {

		float loopTime = 2;

		Singleton<GameSceneManager>.I.hand.transform.localPosition = handPos;
		Singleton<GameSceneManager>.I.hand.enabled = true;
		Singleton<GameSceneManager>.I.handHold.enabled = false;


		{
			var durationInit = .3f;
			yield return new WaitForSeconds(durationInit);

			Singleton<GameSceneManager>.I.hand.enabled = false;
			Singleton<GameSceneManager>.I.handHold.enabled = true;

			var durationRelease = 1.7f;
			yield return new WaitForSeconds(durationRelease);

			Singleton<GameSceneManager>.I.hand.enabled = true;
			Singleton<GameSceneManager>.I.handHold.enabled = false;

			yield return new WaitForSeconds(loopTime - durationRelease - durationInit);
		}

		StartCoroutine(PlayHoldAnimation());
	}

	/// <summary>
	/// Rests for 0.2 s, then DOTween moves the hand 200 units up over 0.1 s while the pressed pose
	/// shows for 0.05 s. The remaining 0.8 - 0.05 - 0.2 = 0.55 s ends the cycle. The position is
	/// reset to handPos at the start of each cycle because the tween moves the hand.
	/// </summary>
	IEnumerator PlayFlickAnimation() {

		float loopTime = .8f;
		{
			var duration = .1f;

			Singleton<GameSceneManager>.I.hand.transform.localPosition = handPos;
			Singleton<GameSceneManager>.I.hand.enabled = true;
			Singleton<GameSceneManager>.I.handHold.enabled = false;


			var durationInit = .2f;
			yield return new WaitForSeconds(durationInit);

			Singleton<GameSceneManager>.I.hand.transform.DOLocalMoveY(200, duration).SetRelative();

			Singleton<GameSceneManager>.I.hand.enabled = false;
			Singleton<GameSceneManager>.I.handHold.enabled = true;


			var durationRelease = duration / 2f;
			yield return new WaitForSeconds(durationRelease);

			Singleton<GameSceneManager>.I.hand.enabled = true;
			Singleton<GameSceneManager>.I.handHold.enabled = false;

			yield return new WaitForSeconds(loopTime - durationRelease - durationInit);
		}

		StartCoroutine(PlayFlickAnimation());
	}

	/// <summary>
	/// The order is: tutorial pause check, effect dispatch, auto-play, glow tracking, tap counting,
	/// then note judging on the touches that are left. Any exception is logged and swallowed, so it
	/// only ends the current frame's work.
	/// </summary>
	void Update() {
		try {
			// Outside Playing, a frame is skipped only when the tutorial stage is 2 or higher; in
			// stages 0–1 processing goes on in any state.
			if (Singleton<GameSceneManager>.I.gameState != GameSceneManager.GameState.Playing
                && GameManager.I.GetComponent<TutorialProgressManager>().progressTutorialOverall >= 2) {
				return;
			}

			{
				// process playing tutorial animation
				var needBlack = true;

				if (needBlack)
					foreach (var item in notePool) {

						// A note at PerfectDistance or nearer, but still in front of z = 0, pauses
						// the game. This happens only in stages 0–1, trials 1–3, before any hit in
						// the current trial.
						if (item.transform.position.z <= GameSceneConstants.PerfectDistance) {

							// trial 1, 2
							if (item.transform.position.z > 0f) {
								if (GameManager.I.GetComponent<TutorialProgressManager>().progressTutorialOverall <= 1 && GameManager.I.GetComponent<TutorialProgressManager>().TrialProgress <= 3 && GameManager.I.GetComponent<TutorialProgressManager>().countOfHitInTrial == 0) {
									Singleton<GameSceneManager>.I.pauseGame(true);

									Singleton<GameSceneManager>.I.UI_blackBoard.SetActive(true);

									if (!animationPlayed) {
										animationPlayed = true;

										// Trial 1 plays the tap animation, trial 2 the hold, trial
										// 3 the flick; the break stops at the first note that
										// qualifies.
										if (GameManager.I.GetComponent<TutorialProgressManager>().TrialProgress == 1) {
											StartCoroutine(PlayTapAnimation());
										} else if (GameManager.I.GetComponent<TutorialProgressManager>().TrialProgress == 2) {
											StartCoroutine(PlayHoldAnimation());
										} else if (GameManager.I.GetComponent<TutorialProgressManager>().TrialProgress == 3) {
											StartCoroutine(PlayFlickAnimation());
										}
										
									}

									break;
								}
							}
						}
					}

			}


			if (effectTimes.Count > 0){
				
 				// At most one effect fires per frame, the oldest first. E.g. with SoundDelay 0.1,
 				// an effect at 5.0 fires on the first frame where TimeNow ≥ 5.1.
 				if (GameSceneConstants.TimeNow - GameSceneConstants.SoundDelay >= effectTimes[0]){
					SwingEffect se = null;
					// If the time has no entry, se stays null and a log line is written instead of
					// raising the event; the time is dequeued either way, while the dictionary
					// entry stays until Restart.
					effects.TryGetValue(effectTimes[0], out se);
						
					if (se != null) {
						_ringMovingUp(se);
					}
					else {
						Debug.Log("noteController SwingEffect == null!!!");
					}
					effectTimes.RemoveAt(0);
				}
			}

			// Any of the three auto-play switches replaces touch handling for the frame; with
			// flickOnly false, AutoTap hits every note type.
			if (GameManager.I.useAuto || PlayerPrefs.GetFloat("AutoTap", 0) == 1 || Singleton<GameSceneManager>.I.autoPlayToggle.isOn){
				AutoTap(false);
				return;
			}

			List<TouchInfo> infos = TouchController.getTouchInfos();


			{
				foreach (var info in infos) {
					if (info.touchPhase == TouchPhase.Began){
						for (int i=0;i<2;++i) {
							// Each slot checks the other slot's finger, so one finger can't fill
							// both. A finger that takes slot 0 fails slot 1's check in the same
							// pass.
							if (info.fingerId != _tapFingerID[1-i] && _tapFingerID[i] == -1) {
								_tapFingerID[i] = info.fingerId;
								tapGlow[i].SetActive(true);
							}
						}
					}
					else if (info.touchPhase == TouchPhase.Ended || info.touchPhase == TouchPhase.Canceled){
						for (int i=0;i<2;++i) {
							if (_tapFingerID[i] == info.fingerId) {
								_tapFingerID[i] = -1;
								tapGlow[i].SetActive(false);
							}
						}
					}

					for (int i=0;i<2;++i) {
						if (!tapGlow[i].activeSelf) continue;
						if (_tapFingerID[i] == info.fingerId) {
							// Touch x is scaled, offset by the tunnel shift and clamped to -1..1.
							// E.g. x = 0.5 with offset 0 gives 0.76, so the glow turns 0.76 ×
							// MaxNoteAngle about z.
							var posX = info.position.x * 1.52f - GameSceneConstants.TunnelAddedPosNow;
							posX = Mathf.Min(1f, posX);
							posX = Mathf.Max(-1f, posX);
							var angle = 180f - GameSceneConstants.MaxNoteAngle * posX;
							tapGlow[i].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -angle + 180));
						}
					}
				}

				// Every began touch counts as a tutorial tap, whether or not it hits a note.
				if (infos.Count > 0 ){
	                foreach(TouchInfo ti in infos) {
	                    if(ti.touchPhase == TouchPhase.Began) {
	                    	Singleton<TutorialProgressManager>.I.AddTapCount(1);
	                    }
	                }
	    		}
	    			
				// idx only moves on when the note stays, because recycleNote removes the current
				// entry and the next note shifts into idx; j only limits the loop to the count at
				// the start.
				var idx = 0;

				var poolCount = notePool.Count;
				for (int j = 0; j < poolCount; ++j) {

					var note = notePool[idx];
					var recycle = false;
					switch(note.noteType){
						case NoteDefinition.NoteType.Tap:
							// The handlers remove the touches they use, so a touch judged for an
							// earlier note in notePool is hidden from the notes after it.
							recycle = processTapNote(note as TapNote, ref infos);
							break;
						case NoteDefinition.NoteType.FlickUp:
						case NoteDefinition.NoteType.FlickDown:
							recycle = processFlickNote(note as TapNote, ref infos);
							break;
						case NoteDefinition.NoteType.Hold:
							recycle = processHoldNote(note as HoldNote, ref infos);
							break;
					}
					if(recycle)
						recycleNote(note);
					else
						idx += 1;

				}
			}
		}
		catch (System.Exception e) {
			Debug.Log("Error in NoteController: " + e.Message + ", " + e.StackTrace);
		}
	}

	/// <summary>
	/// Only the type strings "Tap" and "Hold" spawn anything; any other string leaves note null and
	/// adds nothing.
	/// </summary>
	public void spawnNote(NoteDefinition _theNote){
		BasicNote note = null;

		if(_theNote.type == "Tap") {
			TapNote tap = GameSceneObjectPools.tapNotePool.GetNextAndActivate();

			note = tap;
			tap.gameObject.name = "Tapnote";
			tap.initNote(_theNote);

			notePool.Add(tap);
			
			// Only tap notes queue effects, and only when magnitude is non-zero.
			if(_theNote.effect.magnitude != 0){
				effectTimes.Add(_theNote.time);
				effects.Add(_theNote.time, _theNote.effect);
			}
		} else if (_theNote.type == "Hold") {
			HoldNote tmpNote = GameSceneObjectPools.holdNotePool.GetNextAndActivate();
			note = tmpNote;
			tmpNote.gameObject.name = "Holdnote";
			tmpNote.initNote(_theNote);
			notePool.Add(tmpNote);
			tmpNote.transform.localScale = Vector3.one;
		}

		if(note != null){
			float heightPercetage;
			// Start z is noteSpeed times the lead time, capped at SpwanTimeBeforeClick. E.g. a
			// note at time 0.5 with a lead of 2 starts at 0.5 × noteSpeed, nearer than later
			// notes.
			if(note.noteDefinition.time <= GameSceneConstants.SpwanTimeBeforeClick)
				heightPercetage = note.noteDefinition.time;
			else
				heightPercetage = GameSceneConstants.SpwanTimeBeforeClick;

			float newHeight = GameSceneConstants.noteSpeed * heightPercetage;

			note.transform.localPosition = new Vector3(0, 0, newHeight);
		}
	}

	/// <summary>
	/// Inclusive at both ends.
	/// </summary>
	bool isBetween(float a, float min, float max) {
	    return (a >= min && a <= max);
	}

	/// <summary>
	/// Records TimeNowLast. Outside calibration, from tutorial stage 3 on, the character's passive
	/// and active skills may rewrite greatness by ref. The rewritten value is then raised and also
	/// drives the counters below, where values ordered before Miss count as hits.
	/// </summary>
	void preNoteStateChanged(BellaRio.Greatness greatness, BasicNote note) {
		GameSceneConstants.TimeNowLast = GameSceneConstants.TimeNow;


		if (!GameSceneManager.isCalibration && GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall >= 3) {
        	if (Singleton<GameSceneManager>.I.currentCharacter.canApplyPassiveSkill(greatness)){
				Singleton<GameSceneManager>.I.currentCharacter.applyPassiveSkill(ref greatness);
			}
			if (Singleton<GameSceneManager>.I.currentCharacter.isActiveSkillActivating) {
				Singleton<GameSceneManager>.I.currentCharacter.applyActiveSkillWithGreatness(ref greatness);
			}
		}

        if (_noteStateChanged != null) {
			_noteStateChanged(greatness, note);
		}

        // scored by trial 4
    	if (Singleton<TutorialProgressManager>.I.progressTutorialOverall == 3 && greatness < BellaRio.Greatness.Miss) {
            Singleton<TutorialProgressManager>.I.AddTapCountScored(1);
        }

        if (GameSceneManager.isCalibration && Singleton<TutorialProgressManager>.I.progressTutorialOverall == 5 && greatness < BellaRio.Greatness.Miss) {
            Singleton<GameSceneManager>.I.AddCalibrationTapCount();
        }
	}

	/// <summary>
	/// Shows the popup. In tutorial stages 0–1, the first judgement of a trial unpauses play, hides
	/// the black board and stops this component's coroutines, including the hand loop; non-miss
	/// results are then counted.
	/// </summary>
	void NoteController_noteStateChanged(BellaRio.Greatness greatness, BasicNote note) {
		showGreatness(greatness, note);

		// tutorial 1, 2
        if (GameManager.I.GetComponent<TutorialProgressManager>().progressTutorialOverall <= 1) {
            if (GameManager.I.GetComponent<TutorialProgressManager>().countOfHitInTrial == 0) {
                Singleton<GameSceneManager>.I.pauseGame(false);
                Singleton<GameSceneManager>.I.UI_blackBoard.SetActive(false);

                StopAllCoroutines(); // stop tutorial hand animation
            }

            if (greatness < BellaRio.Greatness.Miss ) {
                GameManager.I.GetComponent<TutorialProgressManager>().countOfHitInTrial++;
            }

            Singleton<GameSceneManager>.I.updateTutorialHits();
        }
	}

	/// <summary>
	/// A note more than GoodTime past its delayed time is judged Miss and recycled before any touch
	/// is checked. Otherwise touches are scanned from the end, so RemoveAt(i) never shifts entries
	/// not yet visited.
	/// </summary>
	bool processTapNote(TapNote note, ref List<TouchInfo> hitInfo){

		if (note.gameObject.activeSelf) {
			if (GameSceneConstants.TimeNow - (note.noteDefinition.time + GameSceneConstants.SoundDelay) >= GameSceneConstants.GoodTime) {
				//Missed
				preNoteStateChanged(BellaRio.Greatness.Miss, note);
				return true;
			}
		}

		for(int i=hitInfo.Count-1; i>=0; --i) {
			TouchInfo info = hitInfo[i];
			if(info.touchPhase != TouchPhase.Began)
				continue;

			bool hit = isBetween(info.position.x, note.noteBoundLeftX-GameSceneConstants.nonHoldNoteToleranceX, note.noteBoundRightX+GameSceneConstants.nonHoldNoteToleranceX);
			var gn = getGreatness(note);
			// Needs a began touch within the note's x bounds widened by nonHoldNoteToleranceX, low
			// enough on screen, with a timing grade better than Miss; only the first such touch is
			// used.
			if(hit && gn != BellaRio.Greatness.Miss && info.position.y <= checkPosY) {

				preNoteStateChanged(gn, note);
				hitInfo.RemoveAt(i);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// A flick is a Miss once it is 0.48 s late. Touches are only looked at within ±GoodTime of the
	/// delayed note time.
	/// </summary>
	bool processFlickNote(TapNote note, ref List<TouchInfo> hitInfo){
		if (note.gameObject.activeSelf) {
			if (GameSceneConstants.TimeNow - (note.noteDefinition.time + GameSceneConstants.SoundDelay) >= 0.48f) {
				//Missed
				preNoteStateChanged(BellaRio.Greatness.Miss, note);
				return true;
			}
		}

		if (Mathf.Abs(GameSceneConstants.TimeNow - (note.noteDefinition.time + GameSceneConstants.SoundDelay)) <= GameSceneConstants.GoodTime) {
			for(int i=hitInfo.Count-1; i>=0; --i) {
				TouchInfo info = hitInfo[i];
				bool hit = isBetween(info.position.x, note.noteBoundLeftX-GameSceneConstants.nonHoldNoteToleranceX, note.noteBoundRightX+GameSceneConstants.nonHoldNoteToleranceX);
				if(hit) {
					switch (info.touchPhase) {
						case TouchPhase.Began:
							// A began touch inside the bounds is consumed even when it doesn't
							// start the flick.
							hitInfo.RemoveAt(i);
							// only one finger work
							if(!note.pressing && info.position.y <= checkPosY){
								note.pressing = true;
								note.fingerID = info.fingerId;
								note.initPosY = info.position.y;
							}
							break;
						case TouchPhase.Ended:
						case TouchPhase.Canceled:
							hitInfo.RemoveAt(i);
							if(note.pressing && note.fingerID == info.fingerId){
								// Direction is judged by the end y against the start y: e.g. a
								// FlickUp pressed at -0.9 and released at -0.5 is Perfect. A wrong
								// direction is a Miss only after stage 1; before that, the note
								// stays pressed until the 0.48 s miss.
								bool good =
									(note.noteType == NoteDefinition.NoteType.FlickUp && note.initPosY < info.position.y)
									||
									(note.noteType == NoteDefinition.NoteType.FlickDown && note.initPosY > info.position.y);


								if(good){
									preNoteStateChanged(BellaRio.Greatness.Perfect, note);
									return true;
								}
								else {
									if (GameManager.I.GetComponent<TutorialProgressManager>().progressTutorialOverall > 1) {
										preNoteStateChanged(BellaRio.Greatness.Miss, note);
										return true;		
									}
								}
							}
							break;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// divisionTimes holds offsets from startTime for each check point; its first entry is the
	/// head. The note is finished when the list is empty.
	/// </summary>
	bool processHoldNote(HoldNote note, ref List<TouchInfo> hitInfo){


		if (note.divisionTimes.Count == 0) {
			return true;
		}

		for(int i=hitInfo.Count-1; i>=0; --i) {
			TouchInfo info = hitInfo[i];

			switch (info.touchPhase) {
				case TouchPhase.Began:
					if(!note.pressing){
						bool hit = isBetween(info.position.x, note.noteBoundLeftX-GameSceneConstants.holdNoteToleranceX, note.noteBoundRightX+GameSceneConstants.holdNoteToleranceX);

						// Press window, shifted by SoundDelay: e.g. start 10, GoodTime 0.2, delay
						// 0.1 and end 12 accept presses from 9.9 to 12.1.
						bool getIn =
							(note.startTime - GameSceneConstants.GoodTime + GameSceneConstants.SoundDelay <= GameSceneConstants.TimeNow);
						getIn = getIn &&
							(note.endTime + GameSceneConstants.SoundDelay >= GameSceneConstants.TimeNow);

						if(hit){
							if(getIn && info.position.y <= checkPosY){
								note.pressing = true;
								note.fingerID = info.fingerId;

								hitInfo.RemoveAt(i);

								// The head is scored Perfect however early in the window the press
								// came.
								note.divisionTimes.RemoveAt(0);
								note.holdNoteHead.SetActive(false);

								preNoteStateChanged(BellaRio.Greatness.Perfect, note);
							}
						}

					}
					break;

				case TouchPhase.Stationary:
				case TouchPhase.Moved:
					if (note.fingerID == info.fingerId) {
						if (note.divisionTimes.Count > 0) {
							//hitting
							if(info.position.y <= checkPosY){
								bool hit = isBetween(info.position.x, note.noteBoundLeftX-GameSceneConstants.holdNoteToleranceX, note.noteBoundRightX+GameSceneConstants.holdNoteToleranceX);

								//timing
								bool getIn =
									(note.startTime + note.divisionTimes[0] + GameSceneConstants.SoundDelay <= GameSceneConstants.TimeNow);
								getIn = getIn &&
									(note.startTime + note.divisionTimes[0] + GameSceneConstants.GoodTime + GameSceneConstants.SoundDelay >= GameSceneConstants.TimeNow);

								if(getIn){
									if(hit) {
										 preNoteStateChanged(BellaRio.Greatness.Perfect, note);
									} else {
										preNoteStateChanged(BellaRio.Greatness.Miss, note);
									}
									note.divisionTimes.RemoveAt(0);
								}

								// The held finger's touch is consumed even between points, so
								// other notes never see it.
								hitInfo.RemoveAt(i);

								if (note.divisionTimes.Count == 0) {
									AudioController.I.StopAnswerSoundForHold(note.fingerID);
								}
							}
						}
					}
					break;

				case TouchPhase.Ended:
					if (note.fingerID == info.fingerId) {
						if (note.divisionTimes.Count > 0) {
							//hitting
							if(info.position.y <= checkPosY){
								bool hit = isBetween(info.position.x, note.noteBoundLeftX-GameSceneConstants.holdNoteToleranceX, note.noteBoundRightX+GameSceneConstants.holdNoteToleranceX);

								//timing
								bool getIn =
									(note.startTime + note.divisionTimes[0] - GameSceneConstants.GreatTime + GameSceneConstants.SoundDelay <= GameSceneConstants.TimeNow);
								getIn = getIn &&
									(note.startTime + note.divisionTimes[0] + GameSceneConstants.GreatTime + GameSceneConstants.SoundDelay >= GameSceneConstants.TimeNow);

								if(getIn){
									if(hit) {
											preNoteStateChanged(BellaRio.Greatness.Perfect, note);
									} else {
										preNoteStateChanged(BellaRio.Greatness.Miss, note);
									}
									note.divisionTimes.RemoveAt(0);
								}

								hitInfo.RemoveAt(i);
								AudioController.I.StopAnswerSoundForHold(note.fingerID);
							}
						}
					}
					break;

				case TouchPhase.Canceled:
					if (note.fingerID == info.fingerId) {
						// A cancelled finger only has its touch consumed; its remaining points
						// fall to the auto-miss.
						hitInfo.RemoveAt(i);
					}
					break;
			}
		}

		if (note.divisionTimes.Count > 0) {
			//Auto miss
			if (note.startTime + note.divisionTimes[0] + GameSceneConstants.GoodTime + GameSceneConstants.SoundDelay <= GameSceneConstants.TimeNow) {
				preNoteStateChanged(BellaRio.Greatness.Miss, note);
				note.divisionTimes.RemoveAt(0);
				note.holdNoteHead.SetActive(false);
			}
		}

		if(note.divisionTimes.Count == 0)
			return true;
		return false;
	}

	BellaRio.Greatness getGreatness(BasicNote note){

		var result = BellaRio.Greatness.Miss;
		// For hold notes, the offset is from the next point instead. Thresholds are checked in
		// order: e.g. with PerfectTime 0.05 and GreatTime 0.1, an offset of 0.07 is Great; past
		// GoodTime it stays Miss.
		var timeDif = Mathf.Abs(GameSceneConstants.TimeNow - (note.noteDefinition.time + GameSceneConstants.SoundDelay));

		if(note is HoldNote){
			var tmpNote = note as HoldNote;
			if(tmpNote.divisionTimes.Count == 0)
				return BellaRio.Greatness.Miss;

			timeDif = Mathf.Abs(GameSceneConstants.TimeNow - (tmpNote.startTime + tmpNote.divisionTimes[0] + GameSceneConstants.SoundDelay));
		}

		if(timeDif <= GameSceneConstants.PerfectTime)
			result = BellaRio.Greatness.Perfect;
		else if(timeDif <= GameSceneConstants.GreatTime)
			result = BellaRio.Greatness.Great;
		else if(timeDif <= GameSceneConstants.GoodTime)
			result = BellaRio.Greatness.Good;
		
		return result;
	}


	void showGreatness(BellaRio.Greatness greatness, BasicNote note){
		BellaRio.Greatness gc = greatness;

		// Only the local copy gc, used for the popup, changes here; listeners already got the
		// value from preNoteStateChanged.
		if (!GameSceneManager.isCalibration && Singleton<BellaRio.GameManager>.I.currentScene == "GameScene" && GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall > 4 && Singleton<GameSceneManager>.I.currentCharacter.canApplyPassiveSkill(gc)){
			Singleton<GameSceneManager>.I.currentCharacter.applyPassiveSkill(ref gc);
		}

		// judgeSprite, judgeEffect
		GameObject gos = GameSceneObjectPools.greatnessPool.GetNextAndActivate().gameObject;

		gos.GetComponent<Greatness>().SetGreatness(gc, note);

		// notePosNow maps to an angle on the tunnel circle: 0 gives (0, -TunnelRadius), the
		// bottom, and ±1 gives ±MaxNoteAngle degrees from it.
		float posPercentage = note.notePosNow; //toPosition
		float degree = posPercentage * GameSceneConstants.MaxNoteAngle; // Position
		float radian = degree * Mathf.Deg2Rad;
		float newPosX = Mathf.Sin(radian) * GameSceneConstants.TunnelRadius;
		float newPosY = Mathf.Cos(radian) * GameSceneConstants.TunnelRadius;
		float newPosZ = 0f;
		gos.transform.position = new Vector3 (newPosX, -newPosY, newPosZ);
	}



	/// <summary>
	/// Removes the note by reference, so later entries shift down; Update relies on this when it
	/// leaves idx unchanged.
	/// </summary>
	void recycleNote(BasicNote note){
		note.transform.localScale = Vector3.one;
		note.name += " (unused)";
		GameSceneObjectPools.returnObject(note);
		notePool.Remove (note);
	}

	/// <summary>
	/// Returns every live note to its pool and drops queued effects, so nothing from the last run
	/// fires after a restart.
	/// </summary>
	void Restart(){
		while(notePool.Count != 0){
			GameSceneObjectPools.returnObject(notePool[0]);
			notePool.RemoveAt(0);
		}

		effectTimes.Clear();
		effects.Clear();
		Debug.Log("clear effectTimes and effects");
	}

	void OnDestroy() {
		GameSceneManager.onGameRestart -= Restart;
		CalibrationButtons.onRestartClicked -= Restart;
		noteStateChanged -= NoteController_noteStateChanged;
	}

	// for tutorial auto fist beat
	void AutoTap(bool flickOnly){
		for (int i = 0; i < notePool.Count; i++) {
			var note = notePool[i];
			note.fingerID = 0;
			if (note.noteType == NoteDefinition.NoteType.Tap) {
				// flickOnly ends the whole call at the first tap or hold note, not just that note.
				if (flickOnly) return;
				if (note.transform.position.z <= GameSceneConstants.PerfectDistance) {
					if (!note.pressing) {
						note.pressing = true;
						preNoteStateChanged(BellaRio.Greatness.Perfect, note);
						recycleNote(note);
						break;
					}
				}

			} else if (note.noteType == NoteDefinition.NoteType.Hold) {
				if (flickOnly) return;
				var holdNote = (HoldNote)note;
				if (note.transform.position.z <= GameSceneConstants.PerfectDistance) {
					if (!note.pressing) {
						note.pressing = true;
						preNoteStateChanged(BellaRio.Greatness.Perfect, note);

						holdNote.divisionTimes.RemoveAt(0);
						holdNote.holdNoteHead.SetActive(false);
					}
				}

				// Later points are scored Perfect in the same window as manual holding.
				if (holdNote.divisionTimes.Count > 0) {
					bool getIn = (holdNote.startTime + holdNote.divisionTimes[0] + GameSceneConstants.SoundDelay <= GameSceneConstants.TimeNow);
					getIn = getIn && (holdNote.startTime + holdNote.divisionTimes[0] + GameSceneConstants.GoodTime + GameSceneConstants.SoundDelay >= GameSceneConstants.TimeNow);

					if(getIn){
						preNoteStateChanged(BellaRio.Greatness.Perfect, holdNote);
				            
						holdNote.divisionTimes.RemoveAt(0);

						if (holdNote.divisionTimes.Count == 0) {
							AudioController.I.StopAnswerSoundForHold(note.fingerID);
						}
					}
				}

				// An emptied hold note is recycled as in hand play; recycling mutates notePool, so the loop breaks.
				if (holdNote.divisionTimes.Count == 0) {
					recycleNote(note);
					break;
				}
                   
			} else if (note.noteType == NoteDefinition.NoteType.FlickDown || note.noteType == NoteDefinition.NoteType.FlickUp) {
				if (note.transform.position.z <= GameSceneConstants.PerfectDistance) {
					if (!note.pressing) {
						note.pressing = true;
						preNoteStateChanged(BellaRio.Greatness.Perfect, note);

						recycleNote(note);
						break;
					}
				}
			}
		}
	}
}
