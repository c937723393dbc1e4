/*
 * Drives account features through the game's typed commands against a real Server that each test
 * starts on its own port. Register and Login fill the player modal's forms and return the printed
 * screen. Separate Play instances have their own data folders but share that server, so a test can
 * create an account from one folder and log in from another. Some tests dispose or replace the
 * server partway through to see how the game acts when no answer comes back or the server has
 * forgotten a session. The server field is reassigned on replacement, so Dispose closes whichever
 * server is current.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts;
using Assets.Scripts.Api;
using Assets.Scripts.Game;
using ApiServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Accounts and scores, played against the server stand-in on a free port.
    /// </summary>
    public class AccountTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own port and server.
        /// FreePort binds port 0 on loopback, reads the port the system assigned, and releases it
        /// for the Server to take.
        /// </summary>
        private readonly int port = Play.FreePort();
        private Server server;

        public AccountTests()
        {
            server = new Server(port);
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Every account registers with the password secret, which Login and the tests rely on. The
        /// trailing show makes the returned text the screen after the register click.
        /// </summary>
        private static string Register(Play play, string username, string email)
        {
            return play.Do("click PlayerButton", "click RegisterTab", "type RegisterCanvas/UsernameInput " + username, "type RegisterCanvas/PasswordInput secret",
                "type RegisterCanvas/EmailInput " + email, "click RegisterButton", "show");
        }

        private static string Login(Play play, string username, string password)
        {
            // The screen is read only after a short wait that follows the login click.
            return play.Do("click PlayerButton", "type LoginCanvas/UsernameInput " + username, "type LoginCanvas/PasswordInput " + password, "click LoginButton", "wait 0.1", "show");
        }

        private static string Rank(Play play)
        {
            return play.Do("click RankTab", "show");
        }

        [Fact]
        public void RegisteringTakesTheLocalProgressAlongAndRefusesATakenNameOrABadEmail()
        {
            // Level 1 and 50 points are written to this folder's playerData.dat before start, so
            // the rank list can show 50 only if registering carries the local progress over to the
            // account.
            using (Play play = new Play(port, level: 1, points: 50))
            {
                string screen = Register(play, "Zoë", "ann@mail.example");
                Assert.Contains("Player/Panel/LoggedInCanvas/LoggedInText: Welcome Zoë", screen);
                Assert.Contains("Rank/Panel/ListText: 1. Zoë 50", Rank(play));
            }
            // This fresh folder still shares the server. The name is refused even with a new
            // email, and an email without @ gets the same combined message.
            using (Play play = new Play(port))
            {
                const string taken = "RegisterTextStatus: Username or email is already taken or email is invalid.";
                Assert.Contains(taken, Register(play, "Zoë", "other@mail.example"));
                Assert.Contains(taken, Register(play, "bob", "bob.mail.example"));
            }
        }

        [Fact]
        public void LoggingInChecksThePasswordAndLoadsTheAccountsProgress()
        {
            // The account is created from a folder holding level 2 and 40 points.
            using (Play play = new Play(port, level: 2, points: 40))
            {
                Register(play, "ann", "ann@mail.example");
            }
            // Logging in from an empty folder must bring back the 40 points. With level 2 reached,
            // level 3 must also be unlocked.
            using (Play play = new Play(port))
            {
                Assert.Contains("LoginTextStatus: Username/password invalid.", Login(play, "ann", "wrong"));
                string screen = Login(play, "ann", "secret");
                // A successful login closes the player modal, so no Player/ line is printed.
                Assert.DoesNotContain("Player/", screen);
                Assert.Contains("Menu/PlayerButton: [btn_user_loggedin]", screen);
                Assert.Contains("Menu/Points: 40", screen);
                Assert.DoesNotContain("Menu/3: locked", screen);
                Assert.Contains("LoggedInText: Welcome ann", play.Do("click PlayerButton", "show"));
            }
        }

        [Fact]
        public void LoggingOutEndsTheSessionAlsoWhenTheServerNoLongerKnowsIt()
        {
            using (Play play = new Play(port, level: 1, points: 50))
            {
                Register(play, "ann", "ann@mail.example");
                // Logging out resets the menu total to 0.
                string screen = play.Do("click LogoutButton", "wait 0.1", "show");
                Assert.Contains("Menu/PlayerButton: [btn_user_loggedout]", screen);
                Assert.Contains("Menu/Points: 0", screen);

                Login(play, "ann", "secret");
                // A new server on the same port has no record of ann's session. Logout must still
                // end the local session and print no status text.
                server.Dispose();
                server = new Server(port);
                server.Start();
                screen = play.Do("click PlayerButton", "click LogoutButton", "wait 0.1", "show");
                Assert.Contains("Menu/PlayerButton: [btn_user_loggedout]", screen);
                Assert.Contains("Menu/Points: 0", screen);
                Assert.DoesNotContain("TextStatus:", screen);
            }
        }

        [Fact]
        public void ResettingThePasswordNeedsAKnownEmail()
        {
            using (Play play = new Play(port))
            {
                Register(play, "ann", "ann@mail.example");
            }
            using (Play play = new Play(port))
            {
                play.Do("click PlayerButton", "click OpenResetPassword");
                Assert.Contains("ResetTextStatus: Please enter your email.", play.Do("click ResetPasswordButton", "show"));
                Assert.Contains("ResetTextStatus: Some error occurs.", play.Do("type ForgotCanvas/EmailInput bob@mail.example", "click ResetPasswordButton", "show"));
                Assert.Contains("ResetTextStatus: Password reset instructions are sent to your email.", play.Do("type ForgotCanvas/EmailInput ann@mail.example", "click ResetPasswordButton", "show"));
            }
        }

        [Fact]
        public void TheRankListOrdersTheAccountsByPoints()
        {
            using (Play play = new Play(port))
            {
                // Before any account exists, the rank tab shows a status line instead of a list.
                Assert.Contains("Rank/Panel/StatusText: No scores yet.", Rank(play));
            }
            using (Play play = new Play(port, level: 1, points: 50))
            {
                Register(play, "ann", "ann@mail.example");
            }
            using (Play play = new Play(port, level: 1, points: 80))
            {
                Register(play, "bob", "bob@mail.example");
                // Entries run from the highest points down, one per line, numbered from 1.
                Assert.Contains("Rank/Panel/ListText: 1. bob 80\n2. ann 50", Rank(play));
                server.Dispose();
                // With the server gone, closing and reopening the rank tab asks again and shows
                // the error instead of the earlier list.
                Assert.Contains("Rank/Panel/StatusText: Error fetching data.", play.Do("click RangCloseButton", "click RankTab", "show"));
            }
        }

        [Fact]
        public void ASavedSessionFetchesTheAccountAtStartAndNoAnswerLogsOut()
        {
            using (Play play = new Play(port, level: 1, points: 50))
            {
                Register(play, "ann", "ann@mail.example");
                play.Do("quit");
                // Removing the local progress after quitting means the 50 points seen after
                // restart can only come from fetching the account with the saved session.
                File.Delete(Path.Combine(play.DataPath, "playerData.dat"));
                play.Restart();
                string screen = play.Do("wait 0.1", "show");
                Assert.Contains("Menu/PlayerButton: [btn_user_loggedin]", screen);
                Assert.Contains("Menu/Points: 50", screen);

                play.Do("quit");
                // With no server, the fetch at start gets no answer, and the game ends up logged
                // out with 0 points.
                server.Dispose();
                play.Restart();
                screen = play.Do("wait 0.1", "show");
                Assert.Contains("Menu/PlayerButton: [btn_user_loggedout]", screen);
                Assert.Contains("Menu/Points: 0", screen);
            }
        }

        [Fact]
        public void SolvedLevelsWatchedStoriesAndNewLevelsReachTheAccount()
        {
            using (Play play = new Play(port))
            {
                Register(play, "ann", "ann@mail.example");
                // Waiting 9 s and clicking FrameNext three times watches the level 1 story to its
                // end before its board, which Solve then clears.
                play.Do("click ClosePlayerButton", "click 1", "wait 9", "click FrameNext", "click FrameNext", "click FrameNext");
                play.Solve();
                // The menu total is the text between "Menu/Points: " and the line end. The rank
                // list must show the same figure for ann, so the story and level points reached
                // the account.
                string points = play.Do("wait 0.1", "show").Split("Menu/Points: ")[1].Split('\n')[0];
                Assert.Contains("ListText: 1. ann " + points, Rank(play));
            }
            using (Play play = new Play(port))
            {
                // Logging in from a fresh folder shows level 2 unlocked, so the solved level was
                // stored on the account.
                string screen = Login(play, "ann", "secret");
                Assert.DoesNotContain("Menu/2: locked", screen);
            }
        }

        [Fact]
        public void RestClientGivesOkErrorWithItsCodeOrNoAnswer()
        {
            using (Play play = new Play(port, level: 1, points: 50))
            {
                Register(play, "ann", "ann@mail.example");
                RestClient client = play.Commands.Game.GetComponent<RestClient>();
                // A new AuthManager gives the token of the session that Register saved.
                string token = new AuthManager().GetSessionToken();
                PlayerState state = new PlayerState(client, new AuthManager());
                // This state holds only level 2 with 70 points. After the sync, the account has
                // one score of 70, as the first expected answer shows.
                state.SetLevelState(2, "20", 50, 70);
                client.SyncScores(token, state);

                List<string> answers = new List<string>();
                // Each callback appends one line. The ok callback records status, score count and
                // first score; the error callback records status and code.
                Action<bool, Response<User>> ok = (success, response) => answers.Add(response.status + " " + response.data.scores.Count + " " + response.data.scores[0].score);
                Action<bool, Error> error = (success, response) => answers.Add(response.status + " " + response.code);
                client.GetUser(token, ok, error);
                // An unknown token reaches the error callback with code 403.
                client.GetUser("unknown", ok, error);
                play.Do("wait 0.1");
                server.Dispose();
                // With the server disposed, the error callback still runs, with an empty status
                // and code 0.
                client.GetUser(token, ok, error);
                play.Do("wait 0.1");
                Assert.Equal(new[] { "OK 1 70", "ERROR 403", " 0" }, answers);
            }
        }
    }
}
