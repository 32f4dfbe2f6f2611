/*
 * Runs the onboarding screen where a player either starts as new or restores an existing profile
 * with a transfer code. A new player goes straight to the tutorial scene. Returning players type a
 * code, and new players in tutorial progress 2 are walked through picking a character and a name.
 * The screen's step is tracked twice: in currentState and in the canvas Animator's triggers.
 * Update polls the Animator, and while it sits in the "userSignUp" or "userRestore" state it fires
 * the matching GameManager call once, guarded by isCalledAPI. GameManager events, hooked in Start
 * and unhooked in OnDestroy, then load the next scene or show an error.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using BellaRio;
using System;
using System.Xml.Serialization;

public class SelectCharacterSceneController : MonoBehaviour
{

	/// <summary>
	/// Steps of the screen; Update's Escape handling, the select-button enabling and
	/// OnSelectClicked's switch all branch on the current value.
	/// </summary>
	public enum aniState
	{
		NewPlayer,
		ReturnPlayer,
		Skillix,
		Deilia,

		selectedPlayer,
		confirmCharater,

		inputTransferCode
	}

	public Animator canvasAnimator;
	public PopupController popupController;
    public LocalizeText nextButton;
	/// <summary>
	/// The value currentState held before its last assignment through the property setter; Escape
	/// restores it.
	/// </summary>
	aniState previousState;
	aniState _currentState;

	/// <summary>
	/// Every set shifts the old value into previousState, so Start's sequence NewPlayer, Skillix,
	/// selectedPlayer leaves previousState as Skillix.
	/// </summary>
	public aniState currentState
	{
		set{
			previousState = _currentState;
			_currentState =  value;
		}
		get{return _currentState;}
	}

	[SerializeField]
	public GameObject btnNewPlayer;

	[SerializeField]
	public GameObject btnReturnPlayer;

	[SerializeField]
	public GameObject btnNewPlayerTri;

	[SerializeField]
	public GameObject btnReturnPlayerTri;

	[SerializeField]
	public GameObject btnSelect;

	[SerializeField]
	public Text nameInputPlaceHolder;

	[SerializeField]
	public InputField nameInputField;

	[SerializeField]
	public GameObject btnDeilia;

	[SerializeField]
	public GameObject btnSkillix;

	[SerializeField]
	public GameObject UI_tutor;
	[SerializeField]
	public GameObject UI_tutorText;

	[SerializeField]
	public GameObject UI_Skullix;
	[SerializeField]
	public Text errorText;

    [SerializeField]
    public Text restoreCodeText;

	[SerializeField]
	public GameObject nameInputFieldGameObject;

	[SerializeField]
	public Text uiInputValue;


	public Image profilePic;

	/// <summary>
	/// Keeps the per-frame polling in Update from sending more than one signup or restore request
	/// per attempt; success, restore errors and Retry clear it.
	/// </summary>
	bool isCalledAPI = false;


	/// <summary>
	/// 1 after Skillix is picked, 2 after Deilia; passed to appSignUp with the name.
	/// </summary>
	int selectedCharater;


	void Start()
	{
		errorText.gameObject.SetActive(false);

		// Each handler added here is removed in OnDestroy with the same delegate.
		GameManager.I._appSignupDone += GameManager_I__appSignupDone;
		GameManager.I._appSignupError += GameManager_I__appSignupError;

		GameManager.I._appRestoreDone += GameManager_I__appRestoreDone;
		GameManager.I._appRestoreError += GameManager_I__appRestoreError;

		GameManager.I._appRestoreErrorNoNetwork += GameManager_I__appRestoreErrorNoNetwork;


		UI_tutor.SetActive (false);
		UI_Skullix.SetActive (false);

		// At overall tutorial progress exactly 2, the new-player steps are replayed without input:
		// Skillix is chosen, the triggers fire in order, and the empty name field opens with the
		// select step active.
		if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall == 2) {
		
			UI_tutor.SetActive (true);

			currentState = aniState.NewPlayer;
			canvasAnimator.SetTrigger ("NewPlayer");
			canvasAnimator.SetTrigger ("submitNewPlayer");

			GameManager.I.gameObject.GetComponent<TutorialProgressManager>().TrialProgress = 1;
			selectedCharater = 1;
			currentState = aniState.Skillix;
			DisableCharaterBtn ();
			canvasAnimator.SetTrigger ("selectSkillix");



			uiInputValue.text = string.Empty;
			nameInputField.text = string.Empty;
			nameInputPlaceHolder.transform.GetComponent<LocalizeText>().key = "enterYourName";
			nameInputFieldGameObject.SetActive (true);
			//select button
			canvasAnimator.SetTrigger ("selectedCharater");
			currentState = aniState.selectedPlayer;
            nextButton.key = "Next";
		



		}
			
		// Below 2 the screen routes at once. isLoadProfile is reset before use, so the restore
		// route is taken only once per setting of that flag. Above 2 neither branch runs.
		if(GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall < 2)
		{

			if (GameManager.I.isLoadProfile) {

				GameManager.I.isLoadProfile = false;
				OnReturnPlayerClicked ();
					
			} else {

			
				OnNewPlayerClicked ();
			
			}
		
		}
	}


	void OnDestroy()
	{
		GameManager.I._appSignupDone -= GameManager_I__appSignupDone;
		GameManager.I._appSignupError -= GameManager_I__appSignupError;

		GameManager.I._appRestoreDone -= GameManager_I__appRestoreDone;
		GameManager.I._appRestoreError -= GameManager_I__appRestoreError;

		GameManager.I._appRestoreErrorNoNetwork -= GameManager_I__appRestoreErrorNoNetwork;
	}

	void GameManager_I__appSignupError ()
	{
		Debug.Log ("app sign up error");
		// isCalledAPI stays set, so Update, still in "userSignUp", sends nothing until Retry.

		popupController._didRetry -= userDidRetrySignup;
		// Removing before adding keeps at most one subscription, even after repeated signup
		// errors.
		popupController._didRetry += userDidRetrySignup;
		popupController.mode = PopupController.PopupMode.retryOnly;
		popupController.ShowPopup (LocalizationManager.I.getVal("FailToConnect"));

	}

	void userDidRetrySignup ()
	{
		// Unsubscribes itself first, then clears the guard so the direct userSignUp call sends
		// immediately instead of waiting for Update.
		popupController._didRetry -= userDidRetrySignup;
		isCalledAPI = false;
		userSignUp ();
		popupController.ShowLoadingPopup ();
	}




	void Update ()
	{

		// Escape in code entry leaves for HomeScene. In the selection steps it steps back one
		// state. After the name is confirmed it accepts Skullix.
		if (Input.GetKeyUp(KeyCode.Escape)) {

			var current = currentState;
			Debug.Log (current.ToString ());
			
			if (currentState == aniState.inputTransferCode) {
				SceneManager.LoadScene ("HomeScene");

			} 
				else if (currentState == aniState.ReturnPlayer ||
			    			currentState == aniState.Skillix ||
						    currentState == aniState.Deilia ||
						    currentState == aniState.inputTransferCode ||
				currentState == aniState.confirmCharater) {

					Debug.Log ("handle back button");
					// Writes the backing field, not the property, so previousState is left
					// unchanged; a second Escape restores the same value again.
					_currentState = previousState;
					canvasAnimator.SetTrigger ("cancelSelect");
			}
			else if (currentState == aniState.selectedPlayer && canvasAnimator.GetBool ("nameConfirmed") == true) {
				////US006_AC004
				acceptSkullix ();
			}
			else { Debug.Log ("dont handle state " + currentState.ToString ());}
		}

		// Base layer only. While the Animator stays in either state, the call is attempted every
		// frame, and isCalledAPI lets only the first through.
		AnimatorStateInfo stateInfo = canvasAnimator.GetCurrentAnimatorStateInfo (0);
		if (stateInfo.IsName ("userSignUp")) {

			userSignUp ();
		}

		if (canvasAnimator.GetCurrentAnimatorStateInfo (0).IsName ("userRestore")) {

			userRestore ();
		}

		if (currentState == aniState.inputTransferCode) {

			// A transfer code must be exactly 14 characters: 13 disables the button and 14 enables
			// it. A name only needs one character.
			btnSelect.GetComponent<Button>().interactable = nameInputField.text.Length == 14;
		} 
		else if (currentState == aniState.selectedPlayer) {
			btnSelect.GetComponent<Button>().interactable = nameInputField.text.Length > 0;
		}
	}


	public void Clicker()
	{
		Debug.Log ("Clicked");
	}

	public void OnNewPlayerClicked()
	{

			Singleton<AudioController>.I.PlaySFX ("TapToStart");
			Singleton<FBManager>.I.LogAppEvent("onboard_newuser");


			currentState = aniState.NewPlayer;

			// The tutorial file is initialised and the saved note speed and sound delay are
			// loaded, falling back to the defaults, before the tutorial scene loads with
			// calibration on.
			GameManager.I.GetComponent<TutorialProgressManager>().initFile();
			GameSceneConstants.noteSpeed = PlayerPrefs.GetFloat("Speed", GameSceneConstants.noteSpeedDefault);
			GameSceneConstants.SoundDelay = PlayerPrefs.GetFloat("SoundDelay", 0f);
			GameSceneManager.isCalibration = true;

			GameManager.I.GetComponent<TutorialProgressManager>().veryBeginingOfTutorial = true;
			SceneManager.LoadScene ("TutorTalkingScene");
	}

	// Return Player Clicked
	public void OnReturnPlayerClicked()
	{
		Debug.Log ("OnReturnPlayerClicked()");
		// The sound, analytics event and ReturnPlayer trigger are skipped if already in
		// ReturnPlayer. Either way the state ends as inputTransferCode with previousState
		// ReturnPlayer.
		if (currentState != aniState.ReturnPlayer) {


			Singleton<AudioController>.I.PlaySFX ("TapToStart");
			Singleton<FBManager>.I.LogAppEvent("onboard_olduser");

			currentState = aniState.ReturnPlayer;
			canvasAnimator.SetTrigger ("ReturnPlayer");

		}

		canvasAnimator.SetTrigger ("submitReturnPlayer");
		nameInputFieldGameObject.SetActive (true);

		currentState = aniState.inputTransferCode;

		// Restricts the field to letters and digits with an ASCII keyboard for the transfer code.
		var inputField = nameInputField.transform.GetComponentInChildren<InputField>();
		inputField.contentType = InputField.ContentType.Alphanumeric;
		inputField.keyboardType = TouchScreenKeyboardType.ASCIICapable;
		nameInputPlaceHolder.transform.GetComponent<LocalizeText>().key = "enterTransferCode";
	}

	public void privacyPolicyDidClick(){
		Application.OpenURL("http://policy.example/privacy-policy/");
	}
	public void termsOfUseDidClick(){
		Application.OpenURL("http://policy.example/terms-of-use-for-non-apple-platforms/");
	}


	public void OnSelectClicked()
	{

		btnNewPlayer.SetActive (false);
		btnReturnPlayer.SetActive (false);

		btnNewPlayerTri.SetActive (false);
		btnReturnPlayerTri.SetActive (false);

		btnDeilia.gameObject.SetActive (false);
		btnSkillix.gameObject.SetActive (false);

		errorText.gameObject.SetActive (false);






		Singleton<AudioController>.I.PlaySFX ("TapToStart");
		//clear all triger
		for (int i = 0; i < canvasAnimator.parameterCount; i++) {
			canvasAnimator.ResetTrigger (i);
		}
		nameInputFieldGameObject.SetActive (false);

		Debug.Log ("OnSelectClicked Current State:" + currentState);

		// Every choice button and the name field were hidden above; each case re-shows only what
		// its next step needs.
		switch (currentState) {
		case aniState.NewPlayer:
			
			canvasAnimator.SetTrigger ("submitNewPlayer");


			btnDeilia.gameObject.SetActive (true);
			btnSkillix.gameObject.SetActive (true);

			break;
		case aniState.ReturnPlayer:
			break;
		// After a character pick, the name field is cleared and shown and the state moves to
		// selectedPlayer.
		case aniState.Skillix:
		case aniState.Deilia:
			

			uiInputValue.text = string.Empty;
			nameInputField.text = string.Empty;
			nameInputPlaceHolder.transform.GetComponent<LocalizeText>().key = "enterYourName";
			nameInputFieldGameObject.SetActive (true);

			//select button
			canvasAnimator.SetTrigger ("selectedCharater");
			currentState = aniState.selectedPlayer;
           // Key here is a raw key, as in Start.
           nextButton.key = "agreeAndProcessed";
                
			break;
		// Trim makes a whitespace-only name count as blank; the early return keeps the state at
		// selectedPlayer and re-shows the field.
		case aniState.selectedPlayer:
			//confirm button
			
			if (nameInputFieldGameObject.GetComponent<Text> ().text.Trim ().Length == 0) {

				popupController.mode = PopupController.PopupMode.confirmOnly;
				popupController.ShowPopup (LocalizationManager.I.getVal ("validation_blankname_errMsg"));
				nameInputFieldGameObject.SetActive (true);
			
				return;
			}

			Singleton<FBManager>.I.LogAppEvent ("onboard_input_name");

			giveSkullix ();

			break;
		// Both states fire the same confirmCharater trigger and keep the field visible.
		case aniState.confirmCharater:
		case aniState.inputTransferCode:
			nameInputFieldGameObject.SetActive (true);

			canvasAnimator.SetTrigger ("confirmCharater");
			break;
		}
	}

	/// <summary>
	/// Marks the user as no longer new. It also sets nameConfirmed, which Update's Escape branch
	/// checks, and shows the Skullix panel with the localized intro text.
	/// </summary>
	public void giveSkullix()
	{
		//require AC001
		GlobalDataContainer.I.gIsNewUser = false;

		//require US006_AC001
		canvasAnimator.SetBool ("nameConfirmed", true);

		//require US006_AC002
		UI_tutorText.GetComponent<Text>().text = Singleton<LocalizationManager>.I.getVal("Tutorial_Intro03");

		//require US006_AC003
		UI_Skullix.SetActive (true);
	}

	/// <summary>
	/// Moves to confirmCharater, so the next select press takes that case of OnSelectClicked.
	/// </summary>
	public void acceptSkullix()
	{
		currentState = aniState.confirmCharater;

		canvasAnimator.SetTrigger ("confirmCharater");
	}

	// Skillix Clicked
	public void OnSkillixClicked()
	{
		Debug.Log ("OnSkillixClicked");

		 // Taps during a base-layer transition are ignored, so no selection trigger is queued
		 // mid-animation.
		 if (!canvasAnimator.IsInTransition (0)) {

			selectedCharater = 1;

			currentState = aniState.Skillix;
			DisableCharaterBtn ();
			canvasAnimator.SetTrigger ("selectSkillix");

		}

	}

	// Deilia Clicked
	public void OnDeiliaClicked()
	{
		if (!canvasAnimator.IsInTransition (0)) {

			selectedCharater = 2;

			currentState = aniState.Deilia;
			DisableCharaterBtn ();
			canvasAnimator.SetTrigger ("selectDeilia");
		} 
	}

	// Back Clicked
	public void OnBackClicked()
	{

		// The UI reset and state change run, but HomeScene is loaded in the same call.
		if (!canvasAnimator.IsInTransition (0)) {

			UnityEngine.Debug.Log ("OnBackClicked");
			Singleton<FBManager>.I.LogAppEvent ("olduser_back");
            nextButton.key = "Select";
			errorText.gameObject.SetActive (false);

			nameInputFieldGameObject.SetActive (false);


			EnableCharaterBtn ();
			canvasAnimator.SetTrigger ("cancelSelect");
			currentState = aniState.ReturnPlayer;
            SceneManager.LoadScene("HomeScene");
		}
	}


	private void DisableCharaterBtn()
	{
		btnDeilia.SetActive(false) ;
		btnSkillix.SetActive(false);
	}

	private void EnableCharaterBtn()
	{
		btnDeilia.SetActive(true) ;
		btnSkillix.SetActive(true);
	}

	/// <summary>
	/// Sends the displayed name text and selectedCharater.
	/// </summary>
	public void userSignUp(){

		if (!isCalledAPI) {

			popupController._didRetry -= userSignUp;
			isCalledAPI = true;
			GameManager.I.appSignUp (uiInputValue.text, selectedCharater);
		}


	}

	/// <summary>
	/// The restore code is copied from the restoreCodeText label into GameManager.I.restoreCode
	/// before appRestore is called.
	/// </summary>
	public void userRestore(){

		if (!isCalledAPI) {
			isCalledAPI = true;
			Debug.Log ("restoring user");
				GameManager.I.restoreCode = restoreCodeText.text;

			GameManager.I.appRestore();
		}


	}

	/// <summary>
	/// Clears the guard and saves the transfer-code reminder flag before leaving for song
	/// selection.
	/// </summary>
	void GameManager_I__appSignupDone ()
	{
		isCalledAPI = false;
        PlayerPrefs.SetInt("showTransferCodeReminder", 1);
        PlayerPrefs.Save();
        SceneManager.LoadScene("SongSelectionScene");
	}

	/// <summary>
	/// Logs success with value 1 and runs the tutorial manager's post-load step, then sets the same
	/// reminder flag as signup.
	/// </summary>
	void GameManager_I__appRestoreDone ()
	{
        Singleton<FBManager>.I.LogAppEvent("olduser_load_profile", 1);
		TutorialProgressManager.I.AfterLoadPlayer();
        PlayerPrefs.SetInt("showTransferCodeReminder", 1);
        PlayerPrefs.Save();
        SceneManager.LoadScene("SongSelectionScene");

    }

	/// <summary>
	/// Logs failure with 0 and returns to code entry with an error message. Because the guard is
	/// cleared, the next time the Animator enters userRestore a new request is sent.
	/// </summary>
	void GameManager_I__appRestoreError ()
	{
        Singleton<FBManager>.I.LogAppEvent("olduser_load_profile", 0);
		Debug.Log ("App Restore Error");
		isCalledAPI = false;
		currentState = aniState.inputTransferCode;
		errorText.text = Singleton<LocalizationManager>.I.getVal("transferCodeNotValid");
		errorText.gameObject.SetActive (true);
		canvasAnimator.SetTrigger ("restoreCharacterFail");
	}

	/// <summary>
	/// Same recovery as a restore error, but with the connection message and no analytics event.
	/// </summary>
	void GameManager_I__appRestoreErrorNoNetwork ()
	{
		Debug.Log ("No Network");
		isCalledAPI = false;
		currentState = aniState.inputTransferCode;
		errorText.text = Singleton<LocalizationManager>.I.getVal("FailToConnect");
		errorText.gameObject.SetActive (true);
		canvasAnimator.SetTrigger ("restoreCharacterFail");
	}

}
