/*
 * Keeps a persistent game controller and a shared data store. GameManager loads the saved access
 * token at start-up, sends the account, restore-code, news and track lookup requests, computes the
 * best possible score for a note pattern and counts down each song's ad-free time.
 * GlobalDataContainer holds the values these steps write and other scenes read. Every request
 * method starts its coroutine only when the shared apiLoading flag is clear, sets the flag for the
 * whole exchange and clears it at the end, so one request runs at a time. Account and news
 * coroutines wait on _HTTP, check its transport code and then the response model's own code, and
 * report through C# events; account successes pass through SetUserInfo, which stores the encrypted
 * token that Awake reads on the next launch.
 */
namespace BellaRio
{
    using DataModel;
    using Heyzap;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// 所有遊戲API相關的 function
    /// </summary>
    [RequireComponent(typeof(AssetLoader))]
    [RequireComponent(typeof(_HTTP))]
    // For  _Toolbox singleton.
    [RequireComponent(typeof(_Toolbox))]
    public class GameManager : Singleton<GameManager>
    {

        public enum BuildMode
        {
            Development,
            Production
        }

        /// <summary>
        /// Awake appends "1", "2" and "3" to this text as it passes each start-up stage, so it must
        /// be assigned before the object awakes.
        /// </summary>
        public Text debugText;

        public BuildMode buildMode;
        /// <summary>
        /// When set, Awake skips reading the saved token, leaving gUserToken and gIsNewUser as they
        /// were.
        /// </summary>
        public bool isDebugging;
        public bool useAuto;
        /// <summary>
        /// When set, Awake wipes all PlayerPrefs before reading the token, so a start without
        /// debugging finds no token and marks the player as new.
        /// </summary>
        public bool ResetUserPerf;
        public bool useMouse;

        /// <summary>
        /// Busy flag shared by every request coroutine; while it is true the public request methods
        /// return without starting anything or raising any event.
        /// </summary>
        public bool apiLoading;

        // User account model instance.
        public UserAccountModel user;
        /// <summary>
        /// Written by SetUserInfo from the profile's login and by the restore-code request;
        /// appRestore sends whatever it holds, so it must be filled before that call.
        /// </summary>
        public string restoreCode;

        // Current scene.
        public string currentScene;

        //Game help
        public float playTimeAfterAds;

        public bool isLoadProfile;

        public delegate void appLoginDone();
        public event appLoginDone _appLoginDone;

        public delegate void appLoginError();
        public event appLoginDone _appLoginError;

        public delegate void appSignupDone();
        public event appSignupDone _appSignupDone;

        public delegate void appSignupError();
        public event appSignupDone _appSignupError;

        public delegate void appRestoreDone();
        public event appRestoreDone _appRestoreDone;

        public delegate void appRestoreError();
        public event appRestoreError _appRestoreError;
        /// <summary>
        /// Raised instead of _appRestoreError when the transport itself fails, so listeners can
        /// tell a rejected code from an unreachable server.
        /// </summary>
        public event appRestoreError _appRestoreErrorNoNetwork;

        public delegate void appRestoreErrorNoNetwork();

        public delegate void getRestoreCodeDone();
        public event getRestoreCodeDone _getRestoreCodeDone;

        public delegate void getRestoreCodeError();
        public event getRestoreCodeError _getRestoreCodeError;
        /// <summary>
        /// Raised instead of _getRestoreCodeError when the transport fails rather than the server
        /// rejecting the request.
        /// </summary>
        public event getRestoreCodeError _getRestoreCodeErrorNoNetwork;

        public delegate void getRestoreCodeErrorNoNetwork();

        public delegate void cleanMemoryDone();
        public event cleanMemoryDone _cleanMemoryDone;

        //Cyrilor News
        public GameNewsModel gameNews;

        public delegate void getGameNewsDone();
        public event getGameNewsDone _getGameNewsDone;

        public delegate void getGameNewsError();
        public event getGameNewsError _getGameNewsError;

        /// <summary>
        /// Run from the component's Inspector context menu. It clears every PlayerPrefs key and the
        /// asset cache, then zeroes the tutorial counters on a TutorialProgressManager that must
        /// sit on the same GameObject, and saves them.
        /// </summary>
        [ContextMenu("Remove Player Data")]
        public void removePlayerPrefs()
        {
            PlayerPrefs.DeleteAll();
            Caching.CleanCache();
            gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall = 0;
            gameObject.GetComponent<TutorialProgressManager>().setting_TutorialonDemand_isIntroduced = 0;
            gameObject.GetComponent<TutorialProgressManager>().character_TutorialonDemand_isIntroduced = 0;
            gameObject.GetComponent<TutorialProgressManager>().shop_TutorialonDemand_isIntroduced = 0;
            gameObject.GetComponent<TutorialProgressManager>().saveFile();
        }

        /// <summary>
        /// Start-up order matters: the scene handler is hooked up and the object kept across loads
        /// before MovieScene is loaded at the end, so currentScene is tracked from that first load
        /// on. GlobalDataContainer.I is read here, so that container must already be available.
        /// </summary>
        protected override void Awake()
        {
            debugText.text += "1";
            base.Awake();

            SceneManager.sceneLoaded += SceneManager_sceneLoaded;

            // Persist this object.
            DontDestroyOnLoad(this);

            user = new UserAccountModel();

            if (ResetUserPerf)
            {
                PlayerPrefs.DeleteAll();
            }

            string token = string.Empty;
            if (!isDebugging)
            {
                if (PlayerPrefs.HasKey("userToken"))
                {
                    // A stored value that Cipher.Decrypt rejects with a FormatException is used as
                    // the token just as stored; any other exception is not caught.
                    try
                    {
                        token = Cipher.Decrypt(PlayerPrefs.GetString("userToken"));
                    }
                    catch (FormatException)
                    {
                        token = PlayerPrefs.GetString("userToken");
                    }
                    GlobalDataContainer.I.gUserToken = token;                 
                }
                else
                {
                    Debug.Log("New Player");
                    GlobalDataContainer.I.gIsNewUser = true;
                }
            }

            Debug.Log("hello !@#!@#!@#!@#!@#!@#!@#!@#!@#!@ url: " + GlobalDataContainer.I.serverURL);

            // The _HTTP base address is replaced only when a server URL is configured; otherwise
            // _HTTP keeps its own value.
            if (GlobalDataContainer.I.serverURL != string.Empty)
            {
                // Set _HTTP url.
                _HTTP.api = GlobalDataContainer.I.serverURL;
            }

            debugText.text += "2";
            LocalNotificationForRetention();
            debugText.text += "3";

            // Show movie scene
            SceneManager.LoadScene("MovieScene");
        }

        private void LocalNotificationForRetention()
        {
        }

        /// <summary>
        /// Runs after every scene load; it reads the active scene rather than the scene passed in,
        /// and the two can differ for additive loads.
        /// </summary>
        private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
        {
            currentScene = SceneManager.GetActiveScene().name;
            Debug.Log(string.Format("Loaded Scene: {0}", currentScene));
        }

        /// <summary>
        /// 當使用者註冊時，或第一次下載遊戲後。
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="selectedCharater"></param>
        public void appSignUp(string userName, int selectedCharater)
        {
            // Dropped silently when another request is running; the caller then gets neither
            // _appSignupDone nor _appSignupError.
            if (!apiLoading)
            {
                StartCoroutine(appSignUpCoroutine(userName, selectedCharater));
            }
        }

        /// <summary>
        /// Success needs both the transport code and the account model's code to be 1. A rejected
        /// signup and an unreachable server both raise _appSignupError; only the second also logs
        /// the _HTTP status.
        /// </summary>
        private IEnumerator appSignUpCoroutine(string userName, int selectedCharater)
        {

            // Set before the first yield so that a second call made while this request waits is
            // rejected.
            apiLoading = true;

            // Construct User Sign up send param.
            UserSignupSendParam request = new UserSignupSendParam();

            // Fill up the request param.
            request.name = userName;

            request.charater = selectedCharater;

            // Send request
            yield return StartCoroutine(Singleton<_HTTP>.I.Post<UserAccountModel>("appUserSignUp", request));

            // Request success.
            if (_HTTP.code == 1)
            {
                // Assign response result to User Account model type.
                user = (UserAccountModel)_HTTP.result;

                // Debug message.
                Debug.Log("Msg:" + user.message);

                // Request success.
                if (user.code == 1)
                {
                    // Player sign up success.
                    SetUserInfo();
                    if (_appSignupDone != null)
                        _appSignupDone();
                }
                else
                {
                    // Sign up fail.
                    if (_appSignupError != null)
                        _appSignupError();
                }
            }

            // Request Fail.
            else
            {
                // API provider not reachable.
                if (_appSignupError != null)
                    _appSignupError();

                Debug.LogError("Request Fail:" + _HTTP.status);
            }

            // Cleared only after the events have run, so a listener that starts another request
            // from inside a done or error handler finds the flag still set and is ignored.
            apiLoading = false;
        }

        public void appLogin()
        {
            if (!apiLoading)
            {
                StartCoroutine(appLoginCoroutine());
            }
        }

        /// <summary>
        /// Same two-level check as signup. Here the needUpdate flag is tested before the account
        /// code: when it is "1", the update popup is shown, SetUserInfo is skipped and neither
        /// login event is raised.
        /// </summary>
        private IEnumerator appLoginCoroutine()
        {

            apiLoading = true;

            // Construct User Login send param.
            UserLoginSendParam request = new UserLoginSendParam();

            // Fill up the request param.
            request.lang = Singleton<LocalizationManager>.I.language.ToString();

            // Send request
            yield return StartCoroutine(Singleton<_HTTP>.I.Post<UserAccountModel>("appUserSignIn", request));

            // Request success.
            if (_HTTP.code == 1)
            {
                // Assign response result to User Account model type.
                user = (UserAccountModel)_HTTP.result;

                // If the application is need update.
                if (user.needUpdate == "1")
                {
                    Debug.Log("NEED UPDATE ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
                    // Needs a HomeSceneManager instance to exist when the login answer arrives.
                    Singleton<HomeSceneManager>.I.ShowUpdatePopup();
                }
                else if (user.code == 1)
                {

                    // Login success.
                    SetUserInfo();

                    if (_appLoginDone != null)
                        _appLoginDone();
                }
                else
                {
                    // Login fail.
                    if (_appLoginError != null)
                        _appLoginError();
                }
            }

            // Request Fail.
            else
            {
                // API provider not reachable.
                if (_appLoginError != null)
                    _appLoginError();

                Debug.LogError("Request Fail:" + _HTTP.status);
            }

            apiLoading = false;
        }

        public void appRestore()
        {
            if (!apiLoading)
            {
                StartCoroutine(appRestoreCoroutine());
            }
        }

        /// <summary>
        /// Sends the stored restoreCode. A rejected code raises _appRestoreError and a transport
        /// failure raises _appRestoreErrorNoNetwork, unlike signup and login, which use one error
        /// event for both.
        /// </summary>
        private IEnumerator appRestoreCoroutine()
        {

            apiLoading = true;

            // Construct User Restore send param.
            UserRestoreSendParam request = new UserRestoreSendParam();

            // Fill up the request param.
            request.restoreCode = restoreCode;

            // Send request
            yield return StartCoroutine(Singleton<_HTTP>.I.Post<UserAccountModel>("appUserRestore", request));

            // Request success.
            if (_HTTP.code == 1)
            {
                // Assign response result to User Account model type.
                user = (UserAccountModel)_HTTP.result;

                // Request success.
                if (user.code == 1)
                {
                    // Login success.
                    SetUserInfo();

                    if (_appRestoreDone != null)
                        _appRestoreDone();
                }
                else
                {
                    // Login fail.
                    if (_appRestoreError != null)
                        _appRestoreError();
                }
            }

            // Request Fail.
            else
            {
                // API provider not reachable.
                if (_appRestoreErrorNoNetwork != null)
                    _appRestoreErrorNoNetwork();

                Debug.LogError("Request Fail:" + _HTTP.status);
            }

            apiLoading = false;
        }

        public void appGetRestoreCode()
        {
            if (!apiLoading)
            {
                StartCoroutine(appGetRestoreCodeCoroutine());
            }
        }

        /// <summary>
        /// Sends only the base parameters. On success the code from the response replaces
        /// restoreCode; otherwise the error or no-network event fires as for restore.
        /// </summary>
        private IEnumerator appGetRestoreCodeCoroutine()
        {

            apiLoading = true;

            // Construct BaseSendParam (contains access token).
            BaseSendParam request = new BaseSendParam();

            // Send request
            yield return StartCoroutine(Singleton<_HTTP>.I.Post<RestoreCodeModel>("getRestoreCode", request));

            // Request success.
            if (_HTTP.code == 1)
            {
                // Assign response result to RestoreCodeModel type.
                RestoreCodeModel result = (RestoreCodeModel)_HTTP.result;

                // Request success.
                if (result.code == 1)
                {
                    // Get restore code from response model.
                    restoreCode = result.restoreCode;

                    if (_getRestoreCodeDone != null)
                        _getRestoreCodeDone();
                }
                else
                {
                    // Request fail.
                    if (_getRestoreCodeError != null)
                        _getRestoreCodeError();
                }
            }

            // Request Fail.
            else
            {
                // API provider not reachable.
                if (_getRestoreCodeErrorNoNetwork != null)
                    _getRestoreCodeErrorNoNetwork();

                Debug.LogError("Request Fail:" + _HTTP.status);
            }

            apiLoading = false;
        }

        /// <summary>
        /// Copies the signed-in profile into GlobalDataContainer and persists it. It is called only
        /// after both response codes are 1.
        /// </summary>
        private void SetUserInfo()
        {
            GlobalDataContainer.I.gUserID = user.me.id;
            GlobalDataContainer.I.gUserName = user.me.name;
            restoreCode = user.me.login;
            // When level is not a whole number, TryParse stores 0 in gUserLevel instead of
            // throwing.
            int.TryParse(user.me.level, out GlobalDataContainer.I.gUserLevel);
            GlobalDataContainer.I.gUserToken = user.me.access_token;

            // Encrypted here and decrypted in Awake on the next launch, which is how the token
            // reaches gUserToken before any request is sent.
            PlayerPrefs.SetString("userToken", Cipher.Encrypt(user.me.access_token));
            // Kept in the iCloud store too, where the title screen reads them to offer this profile.
            iCloudKeyValue.iCloudKV_SetString("profileCode", user.me.login);
            iCloudKeyValue.iCloudKV_SetString("playerName", user.me.name);
            iCloudKeyValue.iCloudKV_Synchronize();
        }

        /// <summary>
        /// The character type is a 1-based number held as a string: type "1" selects
        /// CharacterProfiles[0]. A non-numeric type throws FormatException, and 0 or a value past
        /// the list throws ArgumentOutOfRangeException. The icon and picture getters below index
        /// the same way.
        /// </summary>
        public string getCurrentCharacterClassName()
        {
           return  GlobalDataContainer.I.CharacterProfiles[int.Parse(GlobalDataContainer.I.curCharacter.type)-1].ClassName;
        }

        public Sprite getCurrentCharacterIcon()
        {
            return GlobalDataContainer.I.CharacterProfiles[int.Parse(GlobalDataContainer.I.curCharacter.type)-1].Icon;
        }
        public Sprite getCurrentCharacterPicture()
        {
            return GlobalDataContainer.I.CharacterProfiles[int.Parse(GlobalDataContainer.I.curCharacter.type) - 1].Picture;
        }

        // Calculate notes (tap notes and hold notes are included) in the note pattern file.
        public void calculateMaxScore(string pattern)
        {
            // Simulates a run where every note is hit perfectly and the combo never breaks. Each
            // tap adds one combo step and each hold adds one step per division; every step scores
            // PerfectScore times the multiplier for the combo reached. Example: two taps, then a
            // hold of division 3, give combos 1 to 5 and five scoring steps. Note types other than
            // Tap and Hold add nothing.
            NotesModel np = Singleton<_Toolbox>.I.JsonDecode<NotesModel>(pattern);
            int combo = 0;
            float score = 0.0f;
            int tapNoteNumber = 0;
            int holdNoteNumber = 0;
            int maxFragmentNumber = 0;

            foreach (NoteDefinition note in np.notes)
            {
                switch (note.type)
                {
                    case "Tap":
                        combo++;
                        tapNoteNumber++;
                        score += GameSceneConstants.PerfectScore * GetComboMultiplier(combo);
                        break;

                    case "Hold":
                        holdNoteNumber++;
                        // A hold with division 0 or less still counts as a hold but adds no
                        // fragments, combo or score.
                        for (int i = 0; i < note.division; i++)
                        {
                            combo++;
                            maxFragmentNumber++;
                            score += GameSceneConstants.PerfectScore * GetComboMultiplier(combo);
                        }
                        break;
                }
            }

            // The float total is truncated, not rounded, when stored.
            GlobalDataContainer.I.maxScore = (int)score;
            GlobalDataContainer.I.tapNoteNumber = tapNoteNumber;
            GlobalDataContainer.I.holdNoteNumber = holdNoteNumber;
            GlobalDataContainer.I.maxFragmentNumber = maxFragmentNumber;
            Debug.LogError("TapNote:" + tapNoteNumber + " HoldNote:" + holdNoteNumber +" FragmentNumber: " + maxFragmentNumber + " MaxCombo:" + combo + " MaxScore:" + score);

        }

        /// <summary>
        /// Rises along a quarter sine wave from 1.0 at combo 0 to 2.0 from combo 100 on, with the
        /// bonus part cut down to two decimals. Example: combo 50 gives sin(π/4) ≈ 0.7071, times
        /// 100 floored to 70, so 1.70; combo 99 gives 0.99988, floored to 99, so 1.99.
        /// </summary>
        public static float GetComboMultiplier(int combo)
        {
            // maxMultiplier is the bonus at full combo; changing it scales every step below the
            // cap as well.
            int comboMultiplierStep = 100;
            float maxMultiplier = 1.000f;

            if (combo < comboMultiplierStep)
            {
                return 1.0f + maxMultiplier * Mathf.Floor(100 * Mathf.Sin(combo * Mathf.PI / (comboMultiplierStep * 2))) / 100;
            }
            else
            {
                return 1.0f + maxMultiplier;
            }
        }

        /// <summary>
        /// When move to a new scene, clean the existing one.
        /// </summary>
        public void CleanMemory()
        {
            // Unload unused resources.
            Resources.UnloadUnusedAssets();
            // The collection and the done event both happen before this method returns.
            System.GC.Collect();
            // The clean-up event is raised only when a listener is subscribed.
            if (_cleanMemoryDone != null)
                _cleanMemoryDone();
        }

        public void appGetNews()
        {
            Debug.Log("appGetNews()");
            if (!apiLoading)
            {
                StartCoroutine(appGetNewsCoroutine());
            }
        }

        /// <summary>
        /// A rejected response and a transport failure both raise _getGameNewsError; only the
        /// success path updates the global news fields, through ParseGameNews.
        /// </summary>
        private IEnumerator appGetNewsCoroutine()
        {

            apiLoading = true;

            // Construct GetNewsSendParam
            GetNewsSendParam request = new GetNewsSendParam();

            // Send request
            yield return StartCoroutine(Singleton<_HTTP>.I.Post<GameNewsModel>("appGetNews", request));

            // Request Success.
            if (_HTTP.code == 1)
            {
                // Assign response result to GameNewsModel type.
                gameNews = (GameNewsModel)_HTTP.result;
                Debug.Log("gameNews code: " + gameNews.code);

                // Response code = 1 means success.
                if (gameNews.code == 1)
                {
                    ParseGameNews();

                    if(_getGameNewsDone != null)
                        _getGameNewsDone();
                }
                else
                {                    
                    if(_getGameNewsError != null)
                        _getGameNewsError();
                }
            }

            // Request Fail.
            else
            {
                // API provider not reachable.
                if (_getGameNewsError != null)
                    _getGameNewsError();

                Debug.LogError("Request Fail:" + _HTTP.status);
            }

            apiLoading = false;
        }

        /// <summary>
        /// Reads only the first news entry: its titleTC field is stored as the news URL, and
        /// gameNewsShown becomes true exactly when titleSC is "0". An empty news list throws here,
        /// after gameNews has already been replaced.
        /// </summary>
        private void ParseGameNews()
        {
            Debug.Log("url: " + gameNews.news[0].titleTC);
            GlobalDataContainer.I.gameNewsURL = gameNews.news[0].titleTC;
            GlobalDataContainer.I.gameNewsShown = (gameNews.news[0].titleSC == "0");
        }

        /// <summary>
        /// Gates the countdown in Update; while it is false, ad-free time does not decrease.
        /// </summary>
        public bool songSelectionSceneManagerStarted = false;
        /// <summary>
        /// While the song-selection flag is set, each frame lowers every song's positive
        /// freeTimeAfterWatchAd by the frame time. Example: 0.01 left and a 0.016 frame give
        /// -0.006, which is clamped to 0 and triggers one button-text refresh.
        /// </summary>
        private void Update()
        {
            if (songSelectionSceneManagerStarted)
            {
                for (int i = 0; i < GameManager.I.user.songs.Count; i++)
                {
                    if (GameManager.I.user.songs[i].freeTimeAfterWatchAd > 0)
                    {
                        GameManager.I.user.songs[i].freeTimeAfterWatchAd -= Time.deltaTime;

                        if (GameManager.I.user.songs[i].freeTimeAfterWatchAd < 0)
                        {
                            GameManager.I.user.songs[i].freeTimeAfterWatchAd = 0; 
                            UpdateNextButtonText();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the label for the selected song's next button. It is Play unless the song needs
        /// an ad and has no free time left; in that case it is WatchAd when an ad is available, and
        /// otherwise AdNotReady with a retry.
        /// </summary>
        public void UpdateNextButtonText()
        {
            // SelectedSongIndex must be a valid index into the user's song list.
            if (GlobalDataContainer.I.SelectedSongNeedToWatchAd && GameManager.I.user.songs[GlobalDataContainer.I.SelectedSongIndex].freeTimeAfterWatchAd <= 0)
            {
                if (Singleton<HeyzapWrapper>.I.IsAvailable())
                {
                    StartCoroutine(SongSelectionSceneManager.I.setNextButtonText(Singleton<LocalizationManager>.I.getVal("WatchAd")));
                }
                else
                {
                    StartCoroutine(SongSelectionSceneManager.I.setNextButtonText(Singleton<LocalizationManager>.I.getVal("AdNotReady")));
                    // Invoke calls this method by name every half second, so it keeps polling
                    // until an ad is available or the condition above no longer holds; renaming
                    // the method breaks the retry.
                    Invoke("UpdateNextButtonText", 0.5f);
                }
            }
            else
            {
                StartCoroutine(SongSelectionSceneManager.I.setNextButtonText(Singleton<LocalizationManager>.I.getVal("Play")));
            }    
        }

        public void GoToStore()
        {
            Application.OpenURL("market://details?id=com.alvavo.google.cyrilor");
        }

        public void AppleMusicGetSong(string input)
        {
            if (!apiLoading)
            {
                StartCoroutine(AppleMusicGetSongCoroutine(input));
            }
        }

        /// <summary>
        /// The input packs a two-letter country code in front of the track id: "us123" becomes
        /// country "us" and id "123". Input shorter than two characters makes Substring throw. A
        /// transport failure only clears apiLoading; nothing is shown and no event is raised.
        /// </summary>
        private IEnumerator AppleMusicGetSongCoroutine(string input)
        {
            Debug.Log("AppleMusicGetSongCoroutine");
            apiLoading = true;
            string countryCode = input.Substring(0, 2);
            string id = input.Substring(2);
            string url = "http://itunes.apple.com/" + countryCode +  "/lookup?id=" + id;
            // Send request
            yield return StartCoroutine(Singleton<_HTTP>.I.Get<AppleMusicGetSongModel>(url));

            // Request Success.
            if (_HTTP.code == 1)
            {
                // Assign response result to AppleMusicGetSongModel type.
                AppleMusicGetSongModel song  = (AppleMusicGetSongModel)_HTTP.result;
                // Only the first lookup result is used for the track, artist, artwork, preview and
                // link.
                Debug.Log("preview: " + song.results[0].previewUrl);
                SongSelectionSceneManager.I.previewTrack.text = song.results[0].trackName;
                SongSelectionSceneManager.I.previewArtist.text = song.results[0].artistName;

                string artworkUrl = song.results[0].artworkUrl100;
               // Send request
                yield return StartCoroutine(WWWHelper.I.DownloadImage(artworkUrl));

                // GetImage returns what DownloadImage just fetched, so the yield above must finish
                // first.
                SongSelectionSceneManager.I.previewArt.sprite = WWWHelper.I.GetImage();
                SongSelectionSceneManager.I.PreviewPanel.GetComponent<AppleMusic>().PlayPreview(song.results[0].previewUrl);
                SongSelectionSceneManager.I.previewLink = song.results[0].trackViewUrl;
            }

            apiLoading = false;
        }

    }



    /// <summary>
    /// 遊戲全域資料。skin、和声音等本地資料在这里处理。
    /// </summary>
    [Serializable]
    public class GlobalDataContainer : Singleton<GlobalDataContainer>
    {
        /// <summary>
        /// When it is non-empty, Awake copies it into _HTTP.api.
        /// </summary>
        public string serverURL;

        public string assetBundlePath;
        public AudioClip loadedAudioClip;
        /// <summary>
        /// Three preallocated slots, each null until something assigns it.
        /// </summary>
        public AudioClip[] loadedAudioClipTracks = new AudioClip[3];      

        // User and UI info //
        public string gUserToken;
        public string gUserID;
        public string gUserName;
        public Image gUserProfilePic;
        public int gUserLevel;
        public Image gUserProfileArt;
        /// <summary>
        /// Set true by Awake when no saved token exists.
        /// </summary>
        public bool gIsNewUser = false;

        //Song 
        public Difficulty gDifficulty;
        public string SelectedSongId;
        public string SelectedSongName;
        /// <summary>
        /// Index into GameManager.I.user.songs that UpdateNextButtonText reads.
        /// </summary>
        public int SelectedSongIndex;
        public bool SelectedSongNeedToWatchAd;
        /// <summary>
        /// These counts, together with maxScore, are filled by calculateMaxScore for the current
        /// pattern.
        /// </summary>
        public int tapNoteNumber;
        public int holdNoteNumber;
        public int maxFragmentNumber;

        //Character
        public UserCharacter curCharacter;
        public int curCharacterIndex;
        public List<CharacterProfile> CharacterProfiles;
        public int score;
        /// <summary>
        /// Best possible score from calculateMaxScore, truncated to an int.
        /// </summary>
        public int maxScore;

        //In App Purchase
        public ShopPackageModel IAPPackages;

        //News
        public bool gameNewsShown = false;
        /// <summary>
        /// Set from the first news entry by ParseGameNews.
        /// </summary>
        public string gameNewsURL = string.Empty;
    }
}
