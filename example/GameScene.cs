/*
 * Builds the game's object tree in code, naming, tagging and nesting objects the way the scripts
 * and Commands.Find look them up. The level buttons are made from LevelManager's table, so they
 * come after that component is added. Small helpers do each part. One creates a named, tagged
 * object under an optional parent and can add a component. Another makes a modal, a root object
 * with a Canvas and an AdDelivery. The rest make tab buttons with a Text label, tab bodies whose
 * Canvas starts on or off, and input fields with or without a Text child.
 */
using Assets.Scripts;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds in code the scene that Unity loads from its scene file: the objects, tags and texts
    /// that the scripts look up. Every modal starts active; GameManager.Start hides it.
    /// </summary>
    public static class GameScene
    {
        /// <summary>
        /// Returns the Game object, which holds GameManager and the scripts beside it.
        /// </summary>
        public static GameObject Build()
        {
            // Drops banners listed by an earlier build, so Commands.Show lists only this scene's
            // banners.
            BannerView.Shown.Clear();
            GameObject game = new GameObject("Game");
            GameObject menu = Add(null, "Menu");
            menu.AddComponent<Canvas>();
            GameObject levelLayer = Add(null, "LevelLayer", "level_active_layer");
            // The level layer starts with its Canvas off.
            levelLayer.AddComponent<Canvas>().enabled = false;
            // A format template with two placeholders, not final text.
            Add<Text>(levelLayer, "LevelText").text = "{0} (level {1})";
            Add<Button>(levelLayer, "MenuButton", "menu_button");
            Add<Image>(levelLayer, "SandWatch", "sandwatch_fill");
            GameObject puzzle = Add(levelLayer, "Puzzle");
            // BibleMemoryPuzzle.Enable adds its cards under this object, so they get paths such as
            // "LevelLayer/Puzzle/Card1".
            puzzle.AddComponent<BibleMemoryPuzzle>();

            GameManager manager = game.AddComponent<GameManager>();
            manager.PatreonUrl = "https://patreon.example/biblememory";
            manager.EmailContact = "contact@mail.example";
            manager.QuanetecUrl = "https://quanetec.example";
            manager.CreditsCoateUrl = "https://coate.example";
            manager.CreditsImagesUrl = "https://images.example";
            // BibleMemory is given the board object to work with.
            game.AddComponent<BibleMemory>().puzzle = puzzle;
            game.AddComponent<LevelManager>();
            game.AddComponent<RestClient>();
            game.AddComponent<Configuration>();
            game.AddComponent<AudioSource>().Play();

            // One button per key of LevelManager.levels, named by its number so UpdateLevels can
            // parse it back; with the table shown, that is four buttons under Menu, each with an
            // Image as well.
            foreach (int level in game.GetComponent<LevelManager>().levels.Keys)
            {
                Add<Button>(menu, level.ToString(), "button_level").gameObject.AddComponent<Image>();
            }
            Add<Button>(menu, "RankTab");
            Add<Image>(menu, "PlayerButton", "user_button");
            Add<Button>(menu, "InfoButton");
            Add<Image>(menu, "MusicButton", "music_button");
            Add<Text>(menu, "Points", "exp_text");
            Add(null, "Overlay", "level_canvas").AddComponent<Animator>();

            GameObject warning = Modal("Warning", "modal_warning");
            Add<Text>(warning, "Text").text = "Leave the level? Its matched pairs are lost.";
            Add<Button>(warning, "YesButton");
            Add<Button>(warning, "NoButton");

            GameObject expire = Modal("TimeExpire", "modal_time_expire");
            Add<Text>(expire, "Text").text = "The sand has run out. Try again?";
            Add<Button>(expire, "ExpireYesButton");
            Add<Button>(expire, "ExpireNoButton");

            GameObject finished = Modal("LevelFinished", "modal_level_finished");
            GameObject finishedPanel = Add(finished, "Panel");
            Add<Text>(finishedPanel, "TextTitle").text = "Level {0} solved!";
            Add<Text>(finishedPanel, "TextResult").text = "Moves: {0}, time: {1:0} s, points: {2}";
            Add<Text>(finishedPanel, "LastLevelText").text = "That was the last level!";
            Add<Button>(finishedPanel, "NextLevelButton");
            Add<Button>(finished, "ToMenuButton");

            // Not made with Modal, so it has no AdDelivery. RangListManager writes to
            // "Panel/ListText" under this object, so that nesting must stay.
            GameObject rank = Add(null, "Rank", "rang_canvas");
            rank.AddComponent<Canvas>();
            rank.AddComponent<RangListManager>();
            GameObject rankPanel = Add(rank, "Panel");
            Add<Text>(rankPanel, "StatusText");
            Add<Text>(rankPanel, "ListText");
            Add<Button>(rank, "RangCloseButton");

            GameObject player = Modal("Player", "modal_player");
            Tab(player, "LoginTab", "user_tab_button", "Login");
            Tab(player, "RegisterTab", "user_tab_button", "Register");
            Add<Button>(player, "ClosePlayerButton");
            GameObject playerPanel = Add(player, "Panel");
            // Only the login body starts shown. Child names such as UsernameInput repeat across
            // bodies, so commands need a longer path, such as "RegisterCanvas/UsernameInput", to
            // reach the hidden ones.
            GameObject login = Body(playerPanel, "LoginCanvas", "user_tab_body", true, "Log in");
            Field(login, "UsernameInput", true);
            // No Text child, so typed passwords are not copied to a label.
            Field(login, "PasswordInput", false);
            Add<Text>(login, "LoginTextStatus");
            Add<Button>(login, "LoginButton");
            Add<Button>(login, "OpenResetPassword");
            GameObject register = Body(playerPanel, "RegisterCanvas", "user_tab_body", false, "Register");
            Field(register, "UsernameInput", true);
            Field(register, "PasswordInput", false);
            Field(register, "EmailInput", true);
            Add<Text>(register, "RegisterTextStatus");
            Add<Button>(register, "RegisterButton");
            GameObject loggedIn = Body(playerPanel, "LoggedInCanvas", "user_tab_body", false, "Account");
            Add<Text>(loggedIn, "LoggedInText").text = "Welcome {0}";
            Add<Text>(loggedIn, "TextStatus");
            Add<Button>(loggedIn, "LogoutButton");
            GameObject forgot = Body(playerPanel, "ForgotCanvas", "user_tab_body", false, "Forgot password");
            Field(forgot, "EmailInput", true);
            Add<Text>(forgot, "ResetTextStatus");
            Add<Button>(forgot, "ResetPasswordButton");

            // Also built without Modal, so it has no banner.
            GameObject scenarios = Add(null, "Scenarios", "scenarios_modal");
            scenarios.AddComponent<Canvas>();
            GameObject scenarioPanel = Add(scenarios, "Panel");
            Add<Image>(scenarioPanel, "Image");
            Add<Text>(Add(scenarioPanel, "PanelText"), "Text");
            Add<Button>(scenarios, "FrameNext");
            Add<Button>(scenarios, "FramePrev");
            Add<Button>(scenarios, "FrameExit");

            GameObject about = Modal("About", "modal_about");
            Tab(about, "AboutTab", "about_tab_btn", "About");
            Tab(about, "CreditsTab", "about_tab_btn", "Credits");
            Tab(about, "DonationTab", "about_tab_btn", "Donation");
            Tab(about, "ThanksTab", "about_tab_btn", "Thanks");
            // Only AboutBody starts with its Canvas on; the other three bodies start hidden.
            GameObject aboutBody = Body(about, "AboutBody", "about_tab_bdy", true, "A memory game of Bible stories");
            Add<Button>(aboutBody, "EmailButton");
            Add<Button>(aboutBody, "QuanetecButton");
            GameObject credits = Body(about, "CreditsBody", "about_tab_bdy", false, "Credits");
            Add<Button>(credits, "CreditsCoateButton");
            Add<Button>(credits, "CreditsImagesButton");
            Add<Button>(credits, "CreditsMusicButton");
            GameObject donation = Body(about, "DonationBody", "about_tab_bdy", false, "Support the game");
            Add<Button>(donation, "PatreonButton");
            GameObject thanks = Body(about, "ThanksBody", "about_tab_bdy", false, "Thanks");
            Add<Button>(thanks, "TwitterCreditOne");
            Add<Button>(thanks, "TwitterCreditTwo");
            Add<Button>(about, "CloseAboutButton");
            return game;
        }

        /// <summary>
        /// "Untagged" is Unity's built-in default tag; with a null parent the object stays at the
        /// root.
        /// </summary>
        private static GameObject Add(GameObject parent, string name, string tag = "Untagged")
        {
            GameObject item = new GameObject(name) { tag = tag };
            if (parent != null)
            {
                item.transform.SetParent(parent.transform);
            }
            return item;
        }

        /// <summary>
        /// Returns the new component, not the object; callers use .gameObject to nest more objects
        /// under it.
        /// </summary>
        private static T Add<T>(GameObject parent, string name, string tag = "Untagged") where T : Component, new()
        {
            return Add(parent, name, tag).AddComponent<T>();
        }

        private static GameObject Modal(string name, string tag)
        {
            GameObject modal = Add(null, name, tag);
            modal.AddComponent<Canvas>();
            // For example "banner-Warning"; AdDelivery.ShowBanner passes this id to the BannerView
            // it creates.
            modal.AddComponent<AdDelivery>().adUnitId = "banner-" + name;
            return modal;
        }

        private static void Tab(GameObject parent, string name, string tag, string label)
        {
            // A tab is an Image, not a Button, with its label in a child named Text.
            Add<Text>(Add<Image>(parent, name, tag).gameObject, "Text").text = label;
        }

        private static GameObject Body(GameObject parent, string name, string tag, bool shown, string title)
        {
            GameObject body = Add(parent, name, tag);
            // Hidden bodies stay active objects; only their Canvas is turned off.
            body.AddComponent<Canvas>().enabled = shown;
            Add<Text>(body, "Title").text = title;
            return body;
        }

        private static void Field(GameObject parent, string name, bool label)
        {
            // With label true, a child named Text is added, which Commands' type command also
            // updates.
            GameObject field = Add<InputField>(parent, name).gameObject;
            if (label)
            {
                Add<Text>(field, "Text");
            }
        }
    }
}
