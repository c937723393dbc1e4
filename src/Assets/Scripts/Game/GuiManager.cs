/*
 * Gives game code one place to find and toggle UI objects in the loaded scene. Each getter looks
 * its object up by tag on first use and keeps the result in a field. The Switch methods show or
 * hide an object by setting both its active flag and its Canvas's enabled flag; on most modals
 * they also show or hide the banner of an AdDelivery component. SwitchUserTab and SwitchAboutTab
 * restyle the tab buttons and pick the visible tab body. SetLoggedIn and SetLoggedOut swap the
 * player modal between its login and logged-in panels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    public class GuiManager
    {
        /// <summary>
        /// Cached UI objects. Each starts null and is filled by its getter's first tag search; a
        /// field already set is returned as is.
        /// </summary>
        public GameObject warningCanvas;
        public GameObject ExpireCanvas;
        public GameObject levelFinishedGameObject;
        public GameObject menuButton;
        public GameObject levelActiveLayer;
        public GameObject SandWatchFill;
        public GameObject rangCanvas;
        public GameObject PlayerModal;
        public GameObject DebugCanvas;
        public GameObject ScenariosModal;
        public GameObject AboutModal;
        private String LoggedInText;
        private GameObject MusicButton;

        /// <summary>
        /// Returns the cached object if set; otherwise it searches by tag and stores the result. A
        /// null result is stored too, so the next call searches again. Unity's tag search only sees
        /// active objects, so the cached reference is what lets a modal hidden with
        /// SetActive(false) be found again to reactivate it. The other getters here follow the same
        /// pattern.
        /// </summary>
        public GameObject GetWarningCanvas()
        {
            if (warningCanvas != null)
            {
                return warningCanvas;
            }
            warningCanvas = GameObject.FindGameObjectWithTag("modal_warning");
            return warningCanvas;
        }

        /// <summary>
        /// Sets the GameObject's active state and its Canvas's enabled flag together, then shows
        /// the ad banner when opening and hides it when closing. The tagged object must carry both
        /// a Canvas and an AdDelivery component, or GetComponent returns null and the call throws.
        /// </summary>
        public void SwitchWarningCanvas(bool state)
        {
            var canvas = GetWarningCanvas();

            canvas.SetActive(state);
            canvas.GetComponent<Canvas>().enabled = state;

            if (state)
            {
                canvas.GetComponent<AdDelivery>().ShowBanner();

            }
            else
            {
                canvas.GetComponent<AdDelivery>().HideBanner();
            }
        }

        public GameObject GetTimeExpireCanvas()
        {
            if (ExpireCanvas != null)
            {
                return ExpireCanvas;
            }
            ExpireCanvas = GameObject.FindGameObjectWithTag("modal_time_expire");
            return ExpireCanvas;
        }

        /// <summary>
        /// Same show, hide and banner handling as SwitchWarningCanvas, here for the time-expired
        /// modal.
        /// </summary>
        public void SwitchTimeExpire(bool state)
        {
            var canvas = GetTimeExpireCanvas();

            canvas.SetActive(state);
            canvas.GetComponent<Canvas>().enabled = state;

            if (state)
            {
                canvas.GetComponent<AdDelivery>().ShowBanner();

            }
            else
            {
                canvas.GetComponent<AdDelivery>().HideBanner();
            }
        }

        public GameObject GetLevelFinished()
        {
            if (levelFinishedGameObject != null)
            {
                return levelFinishedGameObject;
            }
            levelFinishedGameObject = GameObject.FindGameObjectWithTag("modal_level_finished");
            return levelFinishedGameObject;
        }

        /// <summary>
        /// Toggles the level-finished modal; the tagged object also needs both a Canvas and an
        /// AdDelivery component.
        /// </summary>
        public void SwitchLevelFinished(bool state)
        {
            var canvas = GetLevelFinished();
            canvas.SetActive(state);
            canvas.GetComponent<Canvas>().enabled = state;

            if (state)
            {
                canvas.GetComponent<AdDelivery>().ShowBanner();

            }
            else
            {
                canvas.GetComponent<AdDelivery>().HideBanner();
            }
        }

        public GameObject GetMenuButton()
        {
            if (menuButton != null)
            {
                return menuButton;
            }
            menuButton = GameObject.FindGameObjectWithTag("menu_button");
            return menuButton;
        }

        public GameObject GetLevelActiveLayer()
        {
            if (levelActiveLayer != null)
            {
                return levelActiveLayer;
            }
            levelActiveLayer = GameObject.FindGameObjectWithTag("level_active_layer");
            return levelActiveLayer;
        }


        public GameObject GetSandWatchFill()
        {
            if (SandWatchFill != null)
            {
                return SandWatchFill;
            }
            SandWatchFill = GameObject.FindGameObjectWithTag("sandwatch_fill");
            return SandWatchFill;
        }

        /// <summary>
        /// fillAmount is a fraction, so 0.25 fills a quarter of the sand-watch image. Unity's Image
        /// keeps the value within 0 to 1, so passing 50 shows the image full.
        /// </summary>
        public void SetSandWatchFillPercentage(float percentage)
        {
            GetSandWatchFill().GetComponent<Image>().fillAmount = percentage;
        }

        public GameObject GetRangCanvas()
        {
            if (rangCanvas != null)
            {
                return rangCanvas;
            }
            rangCanvas = GameObject.FindGameObjectWithTag("rang_canvas");
            return rangCanvas;
        }

        public GameObject GetDebugCanvas()
        {
            if (DebugCanvas != null)
            {
                return DebugCanvas;
            }
            DebugCanvas = GameObject.FindGameObjectWithTag("debug_canvas");
            return DebugCanvas;
        }

        /// <summary>
        /// Unlike the modal switches, this leaves any ad banner alone. Both lookups go through the
        /// cached getter.
        /// </summary>
        public void SwitchRangCanvas(bool state)
        {
            GetRangCanvas().SetActive(state);
            GetRangCanvas().GetComponent<Canvas>().enabled = state;
        }

        public GameObject GetPlayerModal()
        {
            if (PlayerModal != null)
            {
                return PlayerModal;
            }
            PlayerModal = GameObject.FindGameObjectWithTag("modal_player");
            return PlayerModal;
        }

        /// <summary>
        /// Toggles the player modal and its banner. SetLoggedIn and SetLoggedOut find their panels
        /// inside the same cached object.
        /// </summary>
        public void SwitchPlayerModal(bool state)
        {
            var playerModal = GetPlayerModal();
            playerModal.SetActive(state);
            playerModal.GetComponent<Canvas>().enabled = state;

            if (state)
            {
                playerModal.GetComponent<AdDelivery>().ShowBanner();

            }
            else
            {
                playerModal.GetComponent<AdDelivery>().HideBanner();
            }
        }

        public GameObject GetScenariosModal()
        {
            if (ScenariosModal != null)
            {
                return ScenariosModal;
            }
            ScenariosModal = GameObject.FindGameObjectWithTag("scenarios_modal");
            return ScenariosModal;
        }

        /// <summary>
        /// Does nothing when no active object carries the tag and none is cached. This modal has no
        /// banner handling.
        /// </summary>
        public void SwitchScenariosModal(bool state)
        {
            if (GetScenariosModal() != null)
            {
                GetScenariosModal().SetActive(state);
                GetScenariosModal().GetComponent<Canvas>().enabled = state;
            }
        }


        /// <summary>
        /// Restyles the user tabs and chooses which body canvas is enabled. tabNum is 1-based
        /// against the order of the button array. Which body shows depends on the canvas names and
        /// on loggedIn, not on the body's position.
        /// </summary>
        public void SwitchUserTab(int tabNum, bool loggedIn)
        {

            GameObject[] tabButtons = GameObject.FindGameObjectsWithTag("user_tab_button");
            GameObject[] tabBodies = GameObject.FindGameObjectsWithTag("user_tab_body");
            // Active and inactive colours differ only in alpha, 255 against 150, so unselected
            // tabs are drawn faded.
            Color32 inActivePanelColor = new Color32(255, 255, 255, 150);
            Color32 activePanelColor = new Color32(255, 255, 255, 255);
            Color32 activeFontColor = new Color32(60, 60, 60, 255);
            Color32 inActiveFontColor = new Color32(60, 60, 60, 150);

            // Example: tabNum 2 with three buttons gives the second button full alpha and the
            // first and third alpha 150.
            int i = 1;
            foreach (var tab in tabButtons)
            {
                Color32 panelColor;
                Color32 fontColor;
                // Each button needs a child named Text that has a Text component; otherwise
                // transform.Find returns null and reading .gameObject throws.
                Text ButtonText = tab.transform.Find("Text").gameObject.GetComponent<Text>();
                if (i == tabNum)
                {
                    panelColor = activePanelColor;
                    fontColor = activeFontColor;
                }
                else
                {
                    panelColor = inActivePanelColor;
                    fontColor = inActiveFontColor;
                }
                tab.GetComponent<Image>().color = panelColor;
                ButtonText.color = fontColor;
                i++;
            }
            i = 1;
            foreach (var body in tabBodies)
            {

                var bodyCanvas = body.GetComponent<Canvas>();

                if (tabNum == 1)
                {
                    // && binds tighter than ||, so on tab 1 LoginCanvas is enabled whether or not
                    // loggedIn, while LoggedInCanvas is enabled only when loggedIn. Every other
                    // body is disabled.
                    if (loggedIn && bodyCanvas.name == "LoggedInCanvas" || bodyCanvas.name == "LoginCanvas")
                    {
                        bodyCanvas.enabled = true;
                    }
                    else
                    {
                        bodyCanvas.enabled = false;
                    }
                }
                else if (tabNum == 4)
                {
                    // Tab 4 shows ForgotCanvas only for a logged-out player; when logged in, all
                    // bodies are disabled.
                    if (!loggedIn && bodyCanvas.name == "ForgotCanvas")
                    {
                        bodyCanvas.enabled = true;
                    }
                    else
                    {
                        bodyCanvas.enabled = false;
                    }
                }
                else
                {
                    // Any other tab number enables RegisterCanvas only on tab 2; tab 3, for
                    // example, disables every body.
                    if (bodyCanvas.name == "RegisterCanvas" && tabNum == 2)
                    {
                        bodyCanvas.enabled = true;
                    }
                    else
                    {
                        bodyCanvas.enabled = false;
                    }
                }


                i++;
            }
        }

        /// <summary>
        /// Hides the login panel by deactivating its GameObject but shows the logged-in panel by
        /// enabling its Canvas, so the two panels use different toggles; SetLoggedOut reverses
        /// both. Both paths are relative to the modal returned by GetPlayerModal.
        /// </summary>
        public void SetLoggedIn(String username)
        {

            var LoginCanvas = GetPlayerModal().transform.Find("Panel/LoginCanvas").gameObject;
            LoginCanvas.SetActive(false);
            var LoggedInCanvas = GetPlayerModal().transform.Find("Panel/LoggedInCanvas").gameObject;
            LoggedInCanvas.GetComponent<Canvas>().enabled = true;
            var WelcomeText = LoggedInCanvas.transform.Find("LoggedInText").gameObject;

            // The label's first text is kept as a format template, so later calls format from it
            // and not from a greeting already filled in.
            if (LoggedInText == null)
            {
                LoggedInText = WelcomeText.GetComponent<Text>().text;
            }

            // Example: if the label first reads Hi {0}, SetLoggedIn("ana") shows Hi ana, and a
            // later call with "bo" shows Hi bo.
            WelcomeText.GetComponent<Text>().text = String.Format(LoggedInText, username);
        }

        public void SetLoggedOut()
        {
            var LoginCanvas = GetPlayerModal().transform.Find("Panel/LoginCanvas").gameObject;

            LoginCanvas.SetActive(true);

            var LoggedInCanvas = GetPlayerModal().transform.Find("Panel/LoggedInCanvas").gameObject;

            LoggedInCanvas.GetComponent<Canvas>().enabled = false;

        }

        public GameObject GetModalAbout()
        {
            if (AboutModal != null)
            {
                return AboutModal;
            }
            AboutModal = GameObject.FindGameObjectWithTag("modal_about");
            return AboutModal;
        }


        /// <summary>
        /// Toggles the about modal and its banner like the other modal switches, fetching the
        /// object through the cached getter each time.
        /// </summary>
        public void SwitchModalAbout(bool state)
        {
            GetModalAbout().SetActive(state);
            GetModalAbout().GetComponent<Canvas>().enabled = state;

            if (state)
            {
                GetModalAbout().GetComponent<AdDelivery>().ShowBanner();

            }
            else
            {
                GetModalAbout().GetComponent<AdDelivery>().HideBanner();
            }
        }

        /// <summary>
        /// Cached like the public getters but private; only SetMusicButtonSprite uses it.
        /// </summary>
        private GameObject GetMusicButton()
        {
            if (MusicButton != null)
            {
                return MusicButton;
            }
            MusicButton = GameObject.FindGameObjectWithTag("music_button");
            return MusicButton;
        }

        /// <summary>
        /// Replaces the sprite on the music button's Image component, which the tagged object must
        /// have.
        /// </summary>
        public void SetMusicButtonSprite(Sprite sprite)
        {
            var musicButton = GetMusicButton();
            musicButton.GetComponent<Image>().sprite = sprite;
        }

        /// <summary>
        /// Same styling as SwitchUserTab, but tabNum is 0-based here and bodies are chosen by
        /// position. For example, tabNum 0 highlights the first button and enables the first body
        /// in the array.
        /// </summary>
        public void SwitchAboutTab(int tabNum)
        {

            GameObject[] tabButtons = GameObject.FindGameObjectsWithTag("about_tab_btn");
            GameObject[] tabBodies = GameObject.FindGameObjectsWithTag("about_tab_bdy");
            Color32 inActivePanelColor = new Color32(255, 255, 255, 150);
            Color32 activePanelColor = new Color32(255, 255, 255, 255);
            Color32 activeFontColor = new Color32(60, 60, 60, 255);
            Color32 inActiveFontColor = new Color32(60, 60, 60, 150);

            int i = 0;
            foreach (var tab in tabButtons)
            {
                Color32 panelColor;
                Color32 fontColor;
                Text ButtonText = tab.transform.Find("Text").gameObject.GetComponent<Text>();
                if (i == tabNum)
                {
                    panelColor = activePanelColor;
                    fontColor = activeFontColor;
                }
                else
                {
                    panelColor = inActivePanelColor;
                    fontColor = inActiveFontColor;
                }
                tab.GetComponent<Image>().color = panelColor;
                ButtonText.color = fontColor;
                i++;
            }
            i = 0;
            foreach (var body in tabBodies)
            {

                Canvas bodyCanvas = body.GetComponent<Canvas>();


                // Buttons and bodies are paired only by their array positions, so each body's
                // index must line up with its button's.
                if (i == tabNum)
                {
                    bodyCanvas.enabled = true;
                }
                else
                {
                    bodyCanvas.enabled = false;
                }

                i++;
            }
        }
    }
}
