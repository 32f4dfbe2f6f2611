/*
 * Runs the title screen: Start plays the opening music, localizes the labels, reads a profile code
 * and player name from the iCloud key-value store, and subscribes to GameManager's restore events,
 * which OnDestroy removes along with the login ones. A tap goes one of three ways: a new user with
 * a stored code sees a restore-or-new-game popup, a new user without one goes to character
 * selection, and a returning user logs in and moves to song selection on success. isLoading and
 * isCalledAPI block repeat taps and repeat restore calls until a handler clears them.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using BellaRio.DataModel;
using DG.Tweening;
using BellaRio;

public class HomeSceneManager : Singleton<HomeSceneManager> 
{
    public Text _start;
    public Text _headphone;
    public PopupController popup;
    public PopupController popupForUpdate;
    public PopupController popupForLoadFromCloud;

    public GameObject loadProfileButton;

    /// <summary>
    /// Set while a restore request is outstanding so a second confirm does not send another.
    /// </summary>
    private bool isCalledAPI = false;
    /// <summary>
    /// Set on the first tap; only the login handlers and the restore error handler clear it, so
    /// other taps are ignored meanwhile.
    /// </summary>
    private bool isLoading = false;
    public string profileCode = string.Empty;
    public string playerName = string.Empty;

    void Start()
    {
        GameManager.I.isLoadProfile = false;
        Debug.Log(Application.persistentDataPath);
        if(GameManager.IsValid()){
            AudioController.I.playBGM("Opening");
        }
        QualitySettings.antiAliasing = 4;
        _start.text = LocalizationManager.I.getVal("TAB_TO_START");
        _headphone.text = LocalizationManager.I.getVal("Splash Screen Related");

        // The load-profile button shows only for new users.
        loadProfileButton.SetActive(GlobalDataContainer.I.gIsNewUser);
        // The code and name SetUserInfo keeps in the iCloud store (another phone, a reinstall).
        profileCode = iCloudKeyValue.iCloudKV_GetString("profileCode");
        playerName = iCloudKeyValue.iCloudKV_GetString("playerName");

        GameManager.I._appRestoreDone += GameManager_I__appRestoreDone;
        GameManager.I._appRestoreError += GameManager_I__appRestoreError;
        //For No network
        GameManager.I._appRestoreErrorNoNetwork += GameManager_I__appRestoreError;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameManager.I._appRestoreDone -= GameManager_I__appRestoreDone;
        GameManager.I._appRestoreError -= GameManager_I__appRestoreError;
        GameManager.I._appRestoreErrorNoNetwork -= GameManager_I__appRestoreError;
        GameManager.I._appLoginDone -= GameManager_I__appLoginDone;
        GameManager.I._appLoginError -= GameManager_I__appLoginError;
    }

    public void HomeSceneOnClick()
    {
        if(isLoading)
            return;

        isLoading = true;
        AudioController.I.PlaySFX("TapToStart");
        FBManager.I.LogAppEvent("cyrilor_tap_to_start");

        // True only for a new install that still finds a code in the cloud store; an empty string
        // means none was stored.
        bool hasProfileCodeFromOtherPhones = (profileCode != string.Empty) && GlobalDataContainer.I.gIsNewUser;
        if(hasProfileCodeFromOtherPhones){
            ShowLoadFromCloudPopup();
        }else if (GlobalDataContainer.I.gIsNewUser) {
            NewPlayer();
        }else{
            _start.text=LocalizationManager.I.getVal("loading")+"...";
            // Removing before adding keeps one pair of login handlers however often a tap retries
            // after an error.
            GameManager.I._appLoginDone -= GameManager_I__appLoginDone;
            GameManager.I._appLoginDone += GameManager_I__appLoginDone;
            GameManager.I._appLoginError -= GameManager_I__appLoginError;
            GameManager.I._appLoginError += GameManager_I__appLoginError;
            GameManager.I.appLogin();
        }
    }

    private void GameManager_I__appLoginError()
    {
        // Resetting isLoading lets the next tap retry the login.
        isLoading = false;
        _start.text= LocalizationManager.I.getVal("FailToConnect_TouchAnyWhereToRetry");
    }

    private void GameManager_I__appLoginDone()
    {
        isLoading = false;
        SceneManager.LoadSceneAsync("SongSelectionScene", LoadSceneMode.Single);
    }

    void Update()
    {   
        if(Input.GetKeyUp(KeyCode.Escape))
        {
            // The isShowing check keeps repeated back presses from reopening the popup while it is
            // up.
            if(popup.isShowing == false){
                popup.mode = PopupController.PopupMode.confirmCancel;
                popup._didConfirm -= quitApp;
                popup._didConfirm += quitApp;
                // cancelQuitApp unsubscribes both handlers; quitApp removes only its own before
                // quitting.
                popup._didCancel += cancelQuitApp;
                popup.ShowPopup(LocalizationManager.I.getVal("sureQuitApp"));
            }
        }
    }
    private void quitApp()
    {
        Debug.Log("quit app");
        popup._didConfirm -= quitApp;
        Application.Quit();
    }
    private void cancelQuitApp()
    {
        Debug.Log("cancel quit app");
        popup._didConfirm -= quitApp;
        popup._didCancel -= cancelQuitApp;
    }

    public void HeyzapTest(){
        Debug.Log("HeyzapTest");
        BellaRio.HeyzapWrapper.I.ShowMediationTestSuite();
    }

    public void ShowUpdatePopup()
    {
        // Confirm-only leaves no way to dismiss it; confirming opens the store through GameManager
        // and quits.
        popupForUpdate.mode = PopupController.PopupMode.confirmOnly;
        popupForUpdate._didConfirm -= GoToStore;
        popupForUpdate._didConfirm += GoToStore;
        popupForUpdate.ShowPopup(LocalizationManager.I.getVal("NeedUpdate"));
    }

    private void GoToStore()
    {
        GameManager.I.GoToStore();
        Application.Quit();
    }

    public void OnLoadProfileClick()
    {
        Debug.Log("OnLoadProfileClick");
        // Start resets this flag to false each time the home scene opens.
        GameManager.I.isLoadProfile = true;
        SceneManager.LoadScene("SelectCharacterScene");
    }

    public void ShowLoadFromCloudPopup()
    {
        popupForLoadFromCloud.mode = PopupController.PopupMode.confirmCancel;
        // Remove-then-add keeps one handler per button however often the popup is shown;
        // cancelling starts a new player.
        popupForLoadFromCloud._didConfirm -= LoadFromCloud;
        popupForLoadFromCloud._didConfirm += LoadFromCloud;
        popupForLoadFromCloud._didCancel -= NewPlayer;
        popupForLoadFromCloud._didCancel += NewPlayer;
        // playerName fills the format placeholder of the localized text.
        string content = string.Format(LocalizationManager.I.getVal("RestoreAccountFromCloud"), playerName);
        popupForLoadFromCloud.ShowPopup(content);

        // Button labels are swapped through LocalizeText keys after the popup is shown.
        popupForLoadFromCloud.confirmButton.GetComponentInChildren<LocalizeText>().key = "LoadFromCloud";
        popupForLoadFromCloud.cancelButton.GetComponentInChildren<LocalizeText>().key = "NewGame";
    }

    private void LoadFromCloud()
    {
        if(!isCalledAPI){
            isCalledAPI = true;
            Debug.Log("restoring user with ");
            // Set before calling appRestore, since that call takes no argument.
            GameManager.I.restoreCode = profileCode;
            GameManager.I.appRestore();
        }
    }

    void GameManager_I__appRestoreDone ()
    {
        Debug.Log("App Restore Done");
        isCalledAPI = false;
        // The event value 1 marks a successful restore; the error handler logs 0 under the same
        // name.
        FBManager.I.LogAppEvent("olduser_load_profile", new int[] { 1 });
        TutorialProgressManager.I.AfterLoadPlayer();
        // The reminder flag is saved at once, before the scene changes.
        PlayerPrefs.SetInt("showTransferCodeReminder", 1);
        PlayerPrefs.Save();

        //Go to song selection
        SceneManager.LoadScene("SongSelectionScene", LoadSceneMode.Single);
    }

    void GameManager_I__appRestoreError ()
    {
        Debug.Log("App Restore Error");
        FBManager.I.LogAppEvent("olduser_load_profile", new int[] { 0 });
        // Clearing both guards lets the user tap again and retry; this handler also serves the
        // no-network event.
        isCalledAPI = false;
        isLoading = false;
        popup.mode = PopupController.PopupMode.confirmOnly;
        popup.ShowPopup(LocalizationManager.I.getVal("RestoreAccountFromCloudFail"));
    }

    private void NewPlayer()
    {
        // Also the cancel handler of the cloud popup, so declining a restore starts a fresh
        // character.
        SceneManager.LoadScene("SelectCharacterScene");
    }
}
