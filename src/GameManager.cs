/*
 * Runs the memory card game's main loop and connects the puzzle, level, scenario, GUI,
 * player-state and REST components. Start finds or creates those parts, subscribes to their events
 * and restores progress. Progress comes from the server when a session exists, or from local
 * storage otherwise, and every modal starts hidden. Each frame, Update maps a click or touch on a
 * UI element, by its tag or name, to an action: opening levels or scenarios, pausing the puzzle
 * behind modals, or sending account and rank requests with success and error callbacks. It then
 * refreshes level buttons, the player icon and the scenario view, and counts down the sand watch
 * while a level is played.
 */
using System;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Api;
using Assets.Scripts.Game;
using Assets.Scripts.Scenarios;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unity component that must sit on a GameObject that also carries BibleMemory, LevelManager,
/// RestClient and AudioSource components, because Start reads each of them from gameObject.
/// </summary>
public class GameManager : MonoBehaviour
{

    /// <summary>
    /// Puzzle component taken from this GameObject in Start. Its OnLevelSolved and OnFirstMovement
    /// events drive scoring and the sand watch.
    /// </summary>
    private BibleMemory bibleMemory;
    /// <summary>
    /// Component taken from this GameObject. Every server call in this class goes through it with a
    /// pair of success and error callbacks.
    /// </summary>
    private RestClient RestClient;
    private LevelManager levelManager;
    private PlayerState playerState;
    private GuiManager guiManager;
    /// <summary>
    /// Created in Start. Its LoggedIn state chooses between server sync and local load, and it
    /// picks which player icon is shown.
    /// </summary>
    private AuthManager AuthManager;
    /// <summary>
    /// Created in Start with the shared GuiManager. Its OnWatched event feeds
    /// ScenarioWatchedHandler.
    /// </summary>
    private ScenariosManager ScenariosManager;

    // Game
    private string solvedTextPlaceholder;
    /// <summary>
    /// Result line on the level-finished panel. Its text at startup is saved in
    /// solvedTextPlaceholder and reused as a format string for moves, seconds and score.
    /// </summary>
    private Text solvedText;
    private Text levelFinishedTitle;
    /// <summary>
    /// Title text of the level-finished panel as found at startup. It is kept apart because
    /// levelFinishedTitle.text is overwritten with the formatted level number after each solve,
    /// which would otherwise lose the template.
    /// </summary>
    private string levelFinishedText;
    /// <summary>
    /// Set from the rank canvas each time a rank list response arrives, not assigned in Start.
    /// </summary>
    public RangListManager RangList;

    private Text activeLevelText;
    private AudioSource AudioSource;
    /// <summary>
    /// Startup text of the active-level label, used in OnLevelOpened as a format string filled with
    /// the level name and number.
    /// </summary>
    private string activeLevelString;

    // Sprites
    private Sprite[] Sprites;
    /// <summary>
    /// This and the next three sprites are picked by name from the UI sprite sheet in Start and
    /// swapped onto the player and music buttons.
    /// </summary>
    private Sprite LoggedIn;
    private Sprite LoggedOut;
    private Sprite MusicOn;
    private Sprite MusicOff;

    // About links
    public string PatreonUrl;
    /// <summary>
    /// Opened with a mailto: prefix when the email button is pressed.
    /// </summary>
    public string EmailContact;
    public string QuanetecUrl;
    public string CreditsCoateUrl;
    public string CreditsImagesUrl;

    /// <summary>
    /// Level to open once a scenario shown before it is closed or finished; 0 means no level is
    /// waiting. It is set when a level button or NextLevelButton finds a scenario for the level,
    /// and consumed by FrameExit or ScenarioWatchedHandler.
    /// </summary>
    private  int LevelResume;

    /// <summary>
    /// Order matters here: the sprites and GuiManager must exist before the UI lookups, and
    /// playerState must exist before points are shown.
    /// </summary>
    private void Start()
    {        
        // First throws if no sprite has the given name, so a renamed sprite stops Start here
        // before the GUI is hidden or the player state is loaded.
        Sprites = Resources.LoadAll<Sprite>("Sprites/UI/sprites");
        LoggedIn = Sprites.Where(a => a.name == "btn_user_loggedin").First();
        LoggedOut = Sprites.Where(a => a.name == "btn_user_loggedout").First();
        MusicOn = Sprites.Where(a => a.name == "music_on").First();
        MusicOff = Sprites.Where(a => a.name == "music_off").First();


        // Created before ScenariosManager and before every panel lookup below, because all of them
        // take it or go through it.
        guiManager = new GuiManager();
        ScenariosManager = new ScenariosManager(guiManager);
        ScenariosManager.OnWatched += ScenarioWatchedHandler;

        AudioSource = gameObject.GetComponent<AudioSource>();

        // Handlers are attached only while the field is still null, so the puzzle events are
        // subscribed once.
        if (bibleMemory == null)
        {
            bibleMemory = gameObject.GetComponent<BibleMemory>();
            bibleMemory.OnLevelSolved += LevelSolvedHandler;
            bibleMemory.OnFirstMovement += FirstMovementHandler;
        }

        // Uses Unity's overloaded bool test, which also treats a destroyed component as missing.
        if (!levelManager)
        {
            levelManager = gameObject.GetComponent<LevelManager>();
        }

        // The panel's text is read before any level is solved, so the template is captured while
        // it is still unformatted.
        GameObject solvedTextObject = guiManager.GetLevelFinished().transform.Find("Panel/TextResult").gameObject;
        solvedText = solvedTextObject.GetComponent<Text>();
        solvedTextPlaceholder = solvedText.text;

        levelFinishedTitle = guiManager.GetLevelFinished().transform.Find("Panel/TextTitle").gameObject.GetComponent<Text>();
        levelFinishedText = levelFinishedTitle.text;

        activeLevelText = guiManager.GetLevelActiveLayer().transform.Find("LevelText").gameObject.GetComponent<Text>();
        // Without this check a missing Text would leave activeLevelString null, and OnLevelOpened
        // formats with it.
        if (activeLevelText != null)
        {
            activeLevelString = activeLevelText.text;
        }

        RestClient = gameObject.GetComponent<RestClient>();
        AuthManager = new AuthManager();
        // PlayerState shares the RestClient and AuthManager, so later syncs and logouts act on the
        // same session.
        playerState = new PlayerState(RestClient, AuthManager);
        if (AuthManager.LoggedIn())
        {
            // An error with code 0 triggers the full logout path, which clears the saved session
            // and flushes local progress.
            Action<bool, Error> responseErrorAction = (status, response) =>
            {
                // expired
                if (response.code == 0)
                {
                    DoLogout();
                }
            };
            
            // On a successful sync, local progress is replaced by the server's user data, and the
            // points label is recomputed from it.
            Action<bool, Response<User>> responseAction = (status, response) =>
            {
                playerState.DoSyncData(response.data);
                RecalculatePoints();
            };

            // If these callbacks run after Start returns, the points label written just below
            // shows pre-sync values until responseAction rewrites it.
            playerState.ApiSync(responseAction, responseErrorAction);
        }
        else
        {
            playerState.Load();
        }
        // FindGameObjectWithTag returns null when nothing has the tag, and the next access would
        // then throw.
        GameObject expObj = GameObject.FindGameObjectWithTag("exp_text");
        expObj.GetComponent<Text>().text =  playerState.CalculatePoints().ToString();

        // Every overlay is hidden so the scene opens on the menu, whatever state the canvases were
        // saved in.
        guiManager.SwitchPlayerModal(false);
        guiManager.SwitchRangCanvas(false);
        guiManager.SwitchWarningCanvas(false);
        guiManager.SwitchTimeExpire(false);
        guiManager.SwitchLevelFinished(false);
        guiManager.SwitchScenariosModal(false);
        guiManager.SwitchModalAbout(false);

        Debug.Log("Player loggedin: " + AuthManager.LoggedIn());
        if (AuthManager.LoggedIn())
        {
            guiManager.SetLoggedIn(AuthManager.GetUsername());
        } else
        {
            guiManager.SetLoggedOut();
        }

        // Matches the music button sprite to whether the AudioSource is already playing, for
        // example when it is set to play on awake.
        CheckMusicBtn();
    }

    /// <summary>
    /// Only reflects the AudioSource's current state; the music button handler toggles playback and
    /// then calls this to keep the icon in step.
    /// </summary>
    private void CheckMusicBtn()
    {
        if (AudioSource.isPlaying) {
            guiManager.SetMusicButtonSprite(MusicOn);
        }
        else
        {
            guiManager.SetMusicButtonSprite(MusicOff);
        }
    }

    private void OnEnable()
    {
    }

    private void StartSandWatch()
    {
    }

    /// <summary>
    /// Progress is written whenever the component is disabled. The null check covers a disable that
    /// happens before Start has created playerState.
    /// </summary>
    private void OnDisable()
    { 
        if (playerState != null) { 
            playerState.Save();
        }
    }

    /// <summary>
    /// True from the first card move of a level until the level is solved, time runs out, the menu
    /// opens or another level is opened. The sand watch ticks only while this is true and the
    /// puzzle is not paused.
    /// </summary>
    private bool playing = false;

    private float timeLeft = 1.0f;
    /// <summary>
    /// Total seconds for the active level, set by CalculateSandWatchTime. timeCurrent counts down
    /// from it.
    /// </summary>
    private float timeAvailable;
    private float timeCurrent;
    /// <summary>
    /// Each frame handles at most one UI press and then always runs the per-frame refreshes and the
    /// sand watch tick.
    /// </summary>
    private void Update()
    {
        // Any exception in the frame is logged as a warning, and the rest of that frame's work,
        // including the refreshes and the tick, is skipped.
        try { 
        // Unity's bool test on the component. Nothing runs until Start has found BibleMemory.
        if (!bibleMemory) return;

        // A mouse press or the start of the first touch counts as a press. Later touch phases and
        // extra fingers are ignored.
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
        {
            // For touch, the finger id is passed because the parameterless overload checks the
            // mouse pointer only.
            bool hasHit = (EventSystem.current.IsPointerOverGameObject() || (Input.touchCount > 0 && EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)));
            if (hasHit)
            {                
                // The pressed element is taken from the EventSystem's current selection rather
                // than a raycast, so only elements that become selected are recognised here.
                GameObject hit = EventSystem.current.currentSelectedGameObject;
                if (hit != null)
                {
                    Debug.Log("UI Item clicked:" + hit.tag + " Name: " + hit.name);
                    // Level buttons and level steps use the level number as their GameObject name.
                    // TryParse leaves 0 for a non-numeric name, and 0 then goes through the same
                    // scenario check and OpenLevel.
                    if (hit.tag == "button_level" || hit.tag == "level_step")
                    {
                        int level = 0;
                        int.TryParse(hit.name, out level);
                        // A level with a scenario shows the scenario first and stores the level in
                        // LevelResume, so it opens when the scenario ends.
                        if (ScenariosManager != null && ScenariosManager.ExistsForLevel(level))
                        {
                            LevelResume = level;                            
                            ScenariosManager.OpenScenario(level);
                        } else
                        {
                            OpenLevel(level);
                        }
                    } else if (hit.tag == "menu_button")
                    {
                        // Once some pairs are solved, leaving would lose progress, so the puzzle
                        // pauses behind a warning. Otherwise the game closes straight away.
                        if (bibleMemory.memoryPuzzle.HasSomeSolved())
                        {
                            bibleMemory.memoryPuzzle.Pause();
                            guiManager.SwitchWarningCanvas(true);
                        }
                        else
                        {
                            bibleMemory.memoryPuzzle.CleanTurned();
                            bibleMemory.SwitchGame(false);
                            OnMenuOpened();
                        }
                    } else if (hit.tag == "music_button") 
                    {
                        if (AudioSource.isPlaying)
                        {
                            AudioSource.Stop();
                        } else
                        {
                            AudioSource.Play();
                        }
                        CheckMusicBtn();
                    }
                    else if (hit.name == "YesButton")
                    {
                        // Confirmed leave from the warning. The puzzle is unpaused before the game
                        // is switched off so the next level does not start paused.
                        bibleMemory.memoryPuzzle.CleanTurned();
                        bibleMemory.memoryPuzzle.UnPause();
                        bibleMemory.SwitchGame(false);
                        guiManager.SwitchWarningCanvas(false);
                        OnMenuOpened();
                    }
                    else if (hit.name == "NoButton")
                    {
                        // Declined leave: the warning closes and the same puzzle resumes.
                        bibleMemory.memoryPuzzle.UnPause();
                        guiManager.SwitchWarningCanvas(false);
                    }
                    else if (hit.name == "NextLevelButton")
                    {
                        // The finished panel is closed first in both branches. GetNextLevel is
                        // asked for the next level's number, and a scenario for that level again
                        // takes priority.
                        guiManager.SwitchLevelFinished(false);

                        if (ScenariosManager != null && ScenariosManager.ExistsForLevel(levelManager.GetNextLevel()))
                        {
                            LevelResume = levelManager.GetNextLevel();                             
                            ScenariosManager.OpenScenario(levelManager.GetNextLevel());
                        } else
                        {
                            // LevelSolvedHandler left the puzzle paused, so it is unpaused here.
                            // OnLevelOpened runs now and runs again inside OpenLevel once the next
                            // level is active.
                            bibleMemory.memoryPuzzle.UnPause();
                            OnLevelOpened();
                            OpenLevel(levelManager.GetNextLevel());
                        }
                    }
                    else if (hit.name == "ToMenuButton")
                    {
                        // Returns to the menu from the level-finished panel, closing the game and
                        // both overlays.
                        OpenMenu();
                    }
                    else if (hit.name == "RankTab")
                    {
                        // The rank canvas opens with a wait message that stays until one of the
                        // callbacks below replaces or hides it.
                        guiManager.SwitchRangCanvas(true);
                        Text statusText = guiManager.GetRangCanvas().transform.Find("Panel/StatusText").gameObject.GetComponent<Text>();
                        statusText.enabled = true;
                        statusText.text = "Please wait";
                        Action<bool, Response<RankScoreResponse>> responseAction = (success, response) =>
                        {
                            // The list component is fetched from the canvas when the response
                            // arrives. If it is missing, an error message is shown instead of the
                            // scores.
                            RangList = guiManager.GetRangCanvas().GetComponent<RangListManager>();
                            if (RangList != null)
                            {
                                // rang list preloaded.
                                if (response.data.scores.Count > 0) {
                                    // The status text is hidden only when there are scores to
                                    // list. An empty list leaves it visible with a notice.
                                    statusText.enabled = false;
                                    RangList.SetRankList(response.data.scores);
                                } else
                                {
                                    statusText.text = "No scores yet.";
                                }
                            } else
                            {
                                statusText.text = "Error rendering data.";
                            }
                        };

                        Action<bool, Error> error = (success, response) =>
                        {
                            // Any failure, whether from the server or the network, shows the same
                            // connection message.
                            statusText.text = "Error fetching data. Please check your internet connection or try again.";
                                                        
                        };
                        // The rank list is requested without a session token, so it also loads for
                        // players who are not logged in.
                        RestClient.RankListRequest(responseAction, error);
                    } else if (hit.name == "RangCloseButton")
                    {
                        guiManager.SwitchRangCanvas(false);
                    }
                    else if (hit.name == "PlayerButton")
                    {
                        // The puzzle is paused while the player modal is open, and
                        // ClosePlayerButton unpauses it.
                        bibleMemory.memoryPuzzle.Pause();
                        guiManager.SwitchPlayerModal(true);
                    }
                    else if (hit.name == "ClosePlayerButton")
                    {
                        bibleMemory.memoryPuzzle.UnPause();
                        if (guiManager != null)
                        {
                            guiManager.SwitchPlayerModal(false);
                        }
                    }
                    else if (hit.name == "LoginTab")
                    {
                        // Tab 1 is the login tab. The login state is passed along, presumably so
                        // GuiManager can choose between the login and logged-in views.
                        guiManager.SwitchUserTab(1, AuthManager.LoggedIn());
                    }
                    else if (hit.name == "RegisterTab")
                    {
                        // The register tab opens only for players who are not logged in.
                        if (!AuthManager.LoggedIn())
                        {
                                guiManager.SwitchUserTab(2, AuthManager.LoggedIn());
                        }
                    }
                    else if (hit.name == "RegisterButton")
                    {
                        // Username and email are read from the inputs' Text children, which show
                        // what is displayed. The password is read from InputField.text because a
                        // password field displays masked characters.
                        GameObject statusText = guiManager.GetPlayerModal().transform.Find("Panel/RegisterCanvas/RegisterTextStatus").gameObject;
                        GameObject panel = guiManager.GetPlayerModal().transform.Find("Panel/RegisterCanvas").gameObject;
                        string username = panel.transform.Find("UsernameInput/Text").gameObject.GetComponent<Text>().text;
                        string password = panel.transform.Find("PasswordInput").gameObject.GetComponent<InputField>().text;
                        string email = panel.transform.Find("EmailInput/Text").gameObject.GetComponent<Text>().text;

                        statusText.GetComponent<Text>().enabled = true;
                        statusText.GetComponent<Text>().text = "Please wait...";
                        // A successful registration logs the player in at once: the token and user
                        // are stored, progress is synced from the response, and tab 1 is shown.
                        Action<bool, Response<LoginResponse>> responseAction = (success, response) =>
                        {
                            guiManager.SetLoggedIn(response.data.user.username);
                            statusText.GetComponent<Text>().enabled = false;
                            AuthManager.SaveSession(response.data.token, response.data.user);

                            playerState.DoSyncData(response.data.user);
                            guiManager.SwitchUserTab(1, AuthManager.LoggedIn());
                        };
                        // Status ERROR means the server answered with an error. Code 409 is
                        // reported as a taken username or email, and any other status is treated
                        // as a connection problem.
                        Action<bool, Error> responseErrorAction = (success, response) =>
                        {
                            if (response.status == "ERROR")
                            {
                                if (response.code == 409)
                                {
                                    statusText.GetComponent<Text>().text = "Username or email is already taken or email is invalid.";
                                } else
                                {
                                    statusText.GetComponent<Text>().text = "Registration error. Please try again later.";
                                }
                            } else
                            {
                                statusText.GetComponent<Text>().text = "Please check your internet connection or server currently not available. Please try again.";
                            }
                        };

                        // The current level and the level list are sent with the registration so
                        // progress made as a guest carries over to the new account.
                        RestClient.RegisterRequest(username, email, password, playerState.CurrentLevel, playerState.GetLevelsApi(), responseAction, responseErrorAction);
                    }
                    else if (hit.name == "LogoutButton")
                    {
                        // Logout goes to the server with the stored token, and the session is
                        // cleared locally only after a reply.
                        GameObject statusText = guiManager.GetPlayerModal().transform.Find("Panel/LoggedInCanvas/TextStatus").gameObject;
                        statusText.GetComponent<Text>().enabled = true;
                        statusText.GetComponent<Text>().text = "Please wait...";
                        Action<bool, Response<LogoutResponse>> responseAction = (success, response) =>
                        {
                           // DoLogout clears the session, switches the tab and flushes local
                           // progress.
                           DoLogout();
                        };
                        Action<bool, Error> responseErrorAction = (success, response) =>
                        {
                            // token is invalid, expired etc
                            if (response.code == 403)
                            {
                                // A 403 means the token is no longer accepted, so the player is
                                // logged out locally just as on success. The user tab is not
                                // switched here, unlike in DoLogout.
                                statusText.GetComponent<Text>().enabled = false;
                                AuthManager.Logout();
                                guiManager.SetLoggedOut();
                                playerState.FlushLocal();
                                UpdatePlayerGui();
                            }
                            else if (response.status == "ERROR")
                            {
                                statusText.GetComponent<Text>().text = "Loggout error. Please try again later.";
                            }
                            else
                            {
                                statusText.GetComponent<Text>().text = "Please check your internet connection or server currently not available. Please try again.";
                            }
                        };

                        // Uses the stored session token, which is the only credential this request
                        // sends.
                        RestClient.LogoutRequest(AuthManager.GetSessionToken(), responseAction, responseErrorAction);
                    }
                    else if (hit.name == "LoginButton")
                    { 
                        // Fire login request, if valid log in, if invalid credentails show error.
                        GameObject statusText = guiManager.GetPlayerModal().transform.Find("Panel/LoginCanvas/LoginTextStatus").gameObject;
                        // Same panel reading as for registration: the displayed username text and
                        // the raw password from the InputField.
                        GameObject panel = guiManager.GetPlayerModal().transform.Find("Panel/LoginCanvas").gameObject;
                        string username = panel.transform.Find("UsernameInput/Text").gameObject.GetComponent<Text>().text;
                        string password = panel.transform.Find("PasswordInput").gameObject.GetComponent<InputField>().text;

                        statusText.GetComponent<Text>().enabled = true;
                        statusText.GetComponent<Text>().text = "Please wait...";
                        // On success the session is saved, server progress replaces local
                        // progress, points are redrawn and the modal closes. ClosePlayerButton
                        // unpauses the puzzle, but this path does not.
                        Action<bool, Response<LoginResponse>> responseAction = (success, response) =>
                        {
                            guiManager.SetLoggedIn(response.data.user.username);
                            statusText.GetComponent<Text>().enabled = false;
                            AuthManager.SaveSession(response.data.token, response.data.user);
                            playerState.DoSyncData(response.data.user);
                            UpdatePlayerGui();
                            guiManager.SwitchPlayerModal(false);
                        };
                        Action<bool, Error> responseErrorAction = (success, response) =>
                        {
                            // Any server-reported error is shown as invalid credentials. Every
                            // other failure is shown as a connection problem.
                            if (response.status == "ERROR")
                            {
                                // invalid username/password
                                statusText.GetComponent<Text>().text = "Username/password invalid.";
                            }
                            else
                            {
                                statusText.GetComponent<Text>().text = "Please check your internet connection or server currently not available. Please try again.";
                            }
                        };

                        // Local level progress is sent with the login as well as with
                        // registration.
                        RestClient.LoginRequest(username, password, playerState.CurrentLevel, playerState.GetLevelsApi(), responseAction, responseErrorAction);
                    } else if (hit.name == "FrameNext")
                    {
                        // Frame navigation is handed to ScenariosManager, which keeps track of the
                        // open scenario.
                        ScenariosManager.NextFrame();                        
                    } else if (hit.name == "FramePrev")
                    {
                        ScenariosManager.PrevFrame();
                    }else if (hit.name == "FrameExit")
                    {
                         // Closing a scenario early still opens the waiting level. LevelResume is
                         // reset to 0 so a later exit does not reopen it.
                         ScenariosManager.CloseScenario();
                         bibleMemory.memoryPuzzle.UnPause();                        
                        if (LevelResume > 0) { 
                            OpenLevel(LevelResume);   
                            LevelResume = 0;                         
                        }
                    } else if (hit.name == "InfoButton")
                    {
                        // The About modal always opens on tab 0 and pauses the puzzle, and
                        // CloseAboutButton unpauses it.
                        bibleMemory.memoryPuzzle.Pause();
                        guiManager.SwitchModalAbout(true);
                        guiManager.SwitchAboutTab(0);
                    }
                    else if (hit.name == "CloseAboutButton")
                    {
                        bibleMemory.memoryPuzzle.UnPause();
                        guiManager.SwitchModalAbout(false);
                    } else if (hit.name == "AboutTab")
                    {
                        // About tab indices are 0 about, 1 credits, 2 donation and 3 thanks, as
                        // used by the buttons here.
                        guiManager.SwitchAboutTab(0);
                    } else if (hit.name == "CreditsTab")
                    {
                        guiManager.SwitchAboutTab(1);
                    } else if (hit.name == "DonationTab") 
                    {
                        guiManager.SwitchAboutTab(2);
                    } else if (hit.name == "ThanksTab")
                    {
                        guiManager.SwitchAboutTab(3);
                    } else if (hit.name == "OpenResetPassword")
                    {
                        // Index 4 is the reset-password tab of the user modal.
                        guiManager.SwitchUserTab(4, AuthManager.LoggedIn());
                    } else if (hit.name == "ResetPasswordButton")
                    {
                        GameObject statusText = guiManager.GetPlayerModal().transform.Find("Panel/ForgotCanvas/ResetTextStatus").gameObject;
                        GameObject panel = guiManager.GetPlayerModal().transform.Find("Panel/ForgotCanvas").gameObject;
                        string email = panel.transform.Find("EmailInput/Text").gameObject.GetComponent<Text>().text;
                        statusText.GetComponent<Text>().enabled = true;                        
                        // An empty email is not sent; the status text asks for one instead.
                        if (email.Length > 0)
                        {
                            statusText.GetComponent<Text>().text = "Please wait...";
                            Action<bool, Response<LoginResponse>> responseAction = (success, response) =>
                            {
                                statusText.GetComponent<Text>().text = "Password reset instructions are sent to your email.";
                               
                            };
                            Action<bool, Error> responseErrorAction = (success, response) =>
                            {
                                if (response.status == "ERROR")
                                {
                                    statusText.GetComponent<Text>().text = "Some error occurs. Try again later or contact us support@mail.example";
                                }
                                else
                                {
                                    statusText.GetComponent<Text>().text = "Please check your internet connection or server currently not available. Please try again.";
                                }
                            };
                        
                            RestClient.ResetPasswordRequest(email, responseAction, responseErrorAction);
                        } else
                        {
                            statusText.GetComponent<Text>().text = "Please enter your email.";
                        }
                    } else if (hit.name == "ExpireYesButton")
                    {
                         // Retrying after time runs out restarts the puzzle and reopens the same
                         // level, which recalculates and refills the sand watch.
                         bibleMemory.Restart();
                        guiManager.SwitchTimeExpire(false);
                        OpenLevel(levelManager.ActiveLevel);
                    } else if (hit.name == "ExpireNoButton")
                    {
                        // Giving up after time runs out leaves to the menu, the same way as the
                        // no-progress menu path.
                        bibleMemory.memoryPuzzle.CleanTurned();
                        bibleMemory.SwitchGame(false);
                        guiManager.SwitchTimeExpire(false);
                        OnMenuOpened();
                    } else if (hit.name == "PatreonButton")
                    {
                        // Link targets come from inspector fields, except the mailto address,
                        // which is built from EmailContact.
                        Application.OpenURL(PatreonUrl);
                    } else if (hit.name == "EmailButton")
                    {
                        Application.OpenURL("mailto:" + EmailContact);
                    } else if (hit.name == "QuanetecButton")
                    {
                        Application.OpenURL(QuanetecUrl);
                    } else if (hit.name == "CreditsCoateButton")
                    {
                        Application.OpenURL(CreditsCoateUrl);
                    } else if (hit.name == "CreditsImagesButton")
                    {
                        Application.OpenURL(CreditsImagesUrl);
                    } else if (hit.name == "CreditsMusicButton")
                    {
                        Application.OpenURL("http://harp-music.example");
                    } else if (hit.name == "TwitterCreditOne")
                    {
                        Application.OpenURL("https://twitter.com/credit_user_one");
                    } else if (hit.name == "TwitterCreditTwo")
                    {
                        Application.OpenURL("https://twitter.com/credit_user_two");
                    }
                }  
            }
        }

       
        if (playerState != null)
        {
            // Runs every frame, click or not, so level buttons follow playerState as soon as it
            // changes.
            levelManager.UpdateLevels(playerState);
        }

        if (AuthManager != null)
        {
            // The player icon is reassigned every frame from the login state. GetPlayerButton
            // caches the lookup so the tag search is not repeated.
            if (AuthManager.LoggedIn()) {
                GetPlayerButton().GetComponent<Image>().sprite = LoggedIn;                        
            } else
            {
                GetPlayerButton().GetComponent<Image>().sprite = LoggedOut;
            }
        }

        if (ScenariosManager != null)
        {
            // ScenariosManager is advanced every frame from here rather than updating itself.
            ScenariosManager.Update();
        }

        // The sand watch only runs after the first move and while no modal has paused the puzzle.
        if (playing && !bibleMemory.memoryPuzzle.IsPaused()) {
            SandWatchTickUpdate();
        }
        } catch (Exception e) {
            Debug.LogWarning("[GAME MANAGER] Main exception:" + e.ToString());
        }
    }

    /// <summary>
    /// Shared by a successful logout and an expired session at startup. SwitchUserTab receives
    /// LoggedIn() before Logout runs, so it still sees the logged-in state. Local progress is
    /// flushed after the session is cleared, and the points label is then recomputed.
    /// </summary>
    private void DoLogout()
    {
        GameObject statusText = guiManager.GetPlayerModal().transform.Find("Panel/LoggedInCanvas/TextStatus").gameObject;
        statusText.GetComponent<Text>().enabled = false;
        guiManager.SwitchUserTab(1, AuthManager.LoggedIn());
        AuthManager.Logout();
        guiManager.SetLoggedOut();
        playerState.FlushLocal();
        UpdatePlayerGui();
    }

    /// <summary>
    /// Cached player button. While it is null the tag lookup runs again on every call, so a button
    /// that appears later is still found.
    /// </summary>
    GameObject PlayerButton;
    private GameObject GetPlayerButton()
    {
        if (PlayerButton != null)
        {
            return PlayerButton;
        }
        PlayerButton = GameObject.FindGameObjectWithTag("user_button");
        return PlayerButton;
    }

    /// <summary>
    /// Appends the message to the debug canvas text, separated by a comma, so earlier messages stay
    /// visible.
    /// </summary>
    private void GuiDebugLog(string message)
    {
        Transform check = guiManager.GetDebugCanvas().transform.Find("Panel/Text");
        check.gameObject.GetComponent<Text>().text = check.gameObject.GetComponent<Text>().text + ", " + message;
    }

    /// <summary>
    /// Sends the whole player state with the session token, and only when logged in.
    /// </summary>
    private void TrySyncScores()
    {
        UnityEngine.Debug.Log("Try to Sync scores.");
        if (AuthManager.LoggedIn())
        {
            string token = AuthManager.GetSessionToken();
            RestClient.SyncScores(token, playerState);
        }
    }

    /// <summary>
    /// Scores reach the server only for logged-in players. Guests keep them only in playerState.
    /// </summary>
    private void SaveLevelScore(int level, LevelSolvedArgs args, int points)
    {
        UnityEngine.Debug.Log("Try to add scores.");
        if (AuthManager.LoggedIn())
        {
            string token = AuthManager.GetSessionToken();
            RestClient.AddScore(token, level, args, points);
        }
    }

    /// <summary>
    /// Stops the sand watch and hides the level layer before the finished panel shows. The score is
    /// then sent to the server, stored in playerState and saved locally, in that order.
    /// </summary>
    private void LevelSolvedHandler(LevelSolvedArgs args)
    {
        playing = false;
        CloseLevelActive();
        UnityEngine.Debug.Log("Solved handler: " + args.Moves + " (" + args.Seconds + ") Level solved:" + levelManager.ActiveLevel);

        bibleMemory.memoryPuzzle.Pause();
        guiManager.SwitchLevelFinished(true);
        // Formats from the saved template, since the title's own text was already overwritten by
        // the previous solve.
        levelFinishedTitle.text = string.Format(levelFinishedText, levelManager.ActiveLevel);
        int score = levelManager.CalculatePoints(levelManager.GetActiveLevel(), args);
        solvedText.text = string.Format(solvedTextPlaceholder, args.Moves, args.Seconds, score);
        SaveLevelScore(levelManager.ActiveLevel, args, score);
        // SetLevelState returns the point total used for the label. The moves count is stored as a
        // string, the same field that holds WATCHED- entries for scenarios.
        int points = playerState.SetLevelState(levelManager.ActiveLevel, args.Moves.ToString(), args.Seconds, score);
        RecalculatePoints(points);
        playerState.SetLevel(levelManager.ActiveLevel);
        playerState.Save();

        // On the last level the next button is disabled and the title is swapped for the
        // last-level text. The other branch undoes this for earlier levels.
        if (levelManager.HasNext())
        {
            guiManager.GetLevelFinished().transform.Find("Panel/NextLevelButton").gameObject.GetComponent<Button>().interactable = true;
            guiManager.GetLevelFinished().transform.Find("Panel/TextTitle").gameObject.GetComponent<Text>().enabled = true;
            guiManager.GetLevelFinished().transform.Find("Panel/LastLevelText").gameObject.GetComponent<Text>().enabled = false;
        } else
        {
            guiManager.GetLevelFinished().transform.Find("Panel/NextLevelButton").gameObject.GetComponent<Button>().interactable = false;
            guiManager.GetLevelFinished().transform.Find("Panel/TextTitle").gameObject.GetComponent<Text>().enabled = false;
            guiManager.GetLevelFinished().transform.Find("Panel/LastLevelText").gameObject.GetComponent<Text>().enabled = true;
        }

        // The puzzle is restarted behind the finished panel, so it is ready when the next level or
        // a retry opens.
        bibleMemory.Restart();
    }

    /// <summary>
    /// The countdown starts at the first move rather than when the level opens, so time spent
    /// looking at the board before playing does not count.
    /// </summary>
    private void FirstMovementHandler()
    {
        playing = true;
        UnityEngine.Debug.Log("FIRST MOVE");
       
    }

    /// <summary>
    /// Time scales with the number of cards. For example, 4x5 gives 20 cards at 2.5 s, so 50 s. 5x6
    /// gives 30 cards at 3.2 s, so 96 s. 6x8 gives 48 cards at 4 s, so 192 s. Exactly 40 cards
    /// still uses 3.2 s, giving 128 s.
    /// </summary>
    private void CalculateSandWatchTime()
    {
        Level activeLevel = levelManager.GetActiveLevel();
        int cardCount = activeLevel.Rows * activeLevel.Cols;
        float secondsPerCard = 2.5f;
        if (cardCount > 40)
        {
            secondsPerCard = 4f;
        } else if (cardCount >= 30)
        {
            secondsPerCard = 3.2f;
        }
        timeAvailable = cardCount * secondsPerCard; 
        // The remaining time restarts at the full amount each time a level opens.
        timeCurrent = timeAvailable;
    }

    /// <summary>
    /// Runs every frame while playing. For example, with 50 s available and 10 s elapsed, percent
    /// is 40 * 100 / 50 = 80 and the fill is 0.8. Once percent reaches 0 or below, the expiry modal
    /// shows and the puzzle pauses, and OnTimeExpire clears playing so this is not called again.
    /// </summary>
    private void SandWatchTickUpdate()
    {  
        timeCurrent -= Time.deltaTime;
        UnityEngine.Debug.Log("Sand Watch tick " + timeCurrent);
        float percent = timeCurrent * 100 / timeAvailable;
        float scaleFactor = percent / 100;
        if (percent > 0) {            
            guiManager.SetSandWatchFillPercentage(scaleFactor);
        } else
        {
            guiManager.SwitchTimeExpire(true);
            bibleMemory.memoryPuzzle.Pause();
            OnTimeExpire();
        }
    }

    /// <summary>
    /// Only the displayed fill is reset. timeCurrent is reset separately by CalculateSandWatchTime.
    /// </summary>
    private void ResetSandWatch()
    {
        guiManager.SetSandWatchFillPercentage(1);
    }

    private void OnTimeExpire()
    {
        playing = false;
    }

    /// <summary>
    /// The waiting level is opened first, so levelManager.ActiveLevel already refers to it when the
    /// watched points are stored. The result goes to the server and into playerState under a
    /// WATCHED- key, then the total is saved and the scenario is closed.
    /// </summary>
    private void ScenarioWatchedHandler(ScenarioWatchedArgs args)
    {
        bibleMemory.memoryPuzzle.UnPause();        
        if (LevelResume > 0) { 
            OpenLevel(LevelResume);   
            LevelResume = 0;                         
        }
        RestClient.AddWatchedScore(AuthManager.GetSessionToken(), args.Section, args.Points, args.Time);
        int points = playerState.SetLevelState(levelManager.ActiveLevel, "WATCHED-" + args.Section, args.Time, args.Points);
        RecalculatePoints(points);
        playerState.Save();
        ScenariosManager.CloseScenario();
    }

    /// <summary>
    /// Shows the given total as is on the exp_text label; the overload without arguments computes
    /// the total from playerState.
    /// </summary>
    private void RecalculatePoints(int points)
    {
        var expObj = GameObject.FindGameObjectWithTag("exp_text");
        expObj.GetComponent<Text>().text = points.ToString();
    }

    private void RecalculatePoints()
    {
        RecalculatePoints(playerState.CalculatePoints());
    }

    /// <summary>
    /// The only player GUI refresh is currently the points label.
    /// </summary>
    private void UpdatePlayerGui()
    {
        RecalculatePoints();
    }

    /// <summary>
    /// Clears playing so the sand watch waits for the first move of the new level. ActiveLevel and
    /// the puzzle's LevelSet are set before the pieces are built from the level. If lvl is missing
    /// from levels, TryGetValue leaves level null and it is passed on as is. Any exception is
    /// logged and the level is not shown.
    /// </summary>
    private void OpenLevel(int lvl)
    {        
        try { 
            playing = false;
            levelManager.ActiveLevel = lvl;
            bibleMemory.memoryPuzzle.LevelSet = levelManager.GetLevelSectionNumber(lvl);

            UnityEngine.Debug.Log("Try to set level:" + lvl);
            Level level;                    
            levelManager.levels.TryGetValue(lvl, out level);

            bibleMemory.Pieces(level);
            OnLevelOpened();
        } catch (Exception e)
        {
            UnityEngine.Debug.LogError("[OPEN LEVEL] Exception: " + e);
        }
    }

    /// <summary>
    /// Full return to the menu: the game and both overlays are closed, and the puzzle is restarted
    /// so the next level starts clean.
    /// </summary>
    private void OpenMenu()
    {
        playing = false;
        bibleMemory.SwitchGame(false);
        guiManager.SwitchWarningCanvas(false); 
        guiManager.SwitchLevelFinished(false);
        bibleMemory.Restart();
        OnMenuOpened();
    }

    /// <summary>
    /// Reads the level from ActiveLevel, so it must run after OpenLevel has set it. It unpauses the
    /// puzzle, shows the level layer with the formatted name and number, refills the sand watch and
    /// recomputes the time for this level's card count.
    /// </summary>
    private void OnLevelOpened()
    {
        bibleMemory.memoryPuzzle.UnPause();
        guiManager.GetLevelActiveLayer().GetComponent<Canvas>().enabled = true;
        Level level = levelManager.GetActiveLevel();
        activeLevelText.text = string.Format(activeLevelString, level.Name, level.Num);
        ResetSandWatch();
        CalculateSandWatchTime();
    }

    /// <summary>
    /// Hides the level layer and stops the countdown. The puzzle itself is switched off by the
    /// callers.
    /// </summary>
    private void OnMenuOpened()
    {
        playing = false;
        guiManager.GetLevelActiveLayer().GetComponent<Canvas>().enabled = false;
    }

    /// <summary>
    /// Same effect as OnMenuOpened, used when a level is solved before the finished panel opens.
    /// </summary>
    private void CloseLevelActive()
    {
        playing = false;
        guiManager.GetLevelActiveLayer().GetComponent<Canvas>().enabled = false;
    }

}
