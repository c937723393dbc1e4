/*
 * Plays whole game flows through Play's typed commands and reads the printed screen, one line per
 * visible element in the form path: value. Saved progress passed to Play decides which levels
 * open: with level 1 saved, level 2 is open and level 3 is locked. Play.Solve and Play.Reveal
 * finish boards. The tests chain levels, stories, the timer, menus and modals as a player would
 * and check what each step leaves on screen and in playerData.dat.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The game's jobs, played through GameManager in the example's scene.
    /// </summary>
    public class GameTests
    {
        [Fact]
        public void StartShowsTheMenuWithEveryModalHidden()
        {
            using (Play play = new Play(level: 1, points: 40))
            {
                string screen = play.Show();
                Assert.Contains("Menu/Points: 40", screen);
                Assert.Contains("Menu/PlayerButton: [btn_user_loggedout]", screen);
                Assert.Contains("Menu/MusicButton: [music_on]", screen);
                // Every printed line starts with Menu/, so no modal, board or banner is visible at
                // start.
                Assert.All(screen.Trim().Split('\n'), line => Assert.StartsWith("Menu/", line));
            }
        }

        [Fact]
        public void ALockedLevelRefusesTheClickAndAnOpenOneShowsItsBoard()
        {
            using (Play play = new Play(level: 1))
            {
                Assert.Contains("Menu/3: locked", play.Show());
                // A locked level prints a refusal instead of opening.
                Assert.Equal("Can't click 3", play.Do("click 3").Trim());

                // The new board shows a full sand watch and 30 face-down cards, numbered Card1 to
                // Card30.
                string screen = play.Do("click 2", "show");
                Assert.Contains("LevelLayer/LevelText: Noah's Ark (level 2)", screen);
                Assert.Contains("LevelLayer/SandWatch: fill 1.00", screen);
                Assert.Contains("LevelLayer/Puzzle/Card30: [back]", screen);
                Assert.DoesNotContain("Card31", screen);
            }
        }

        [Fact]
        public void ASolvedLevelShowsItsResultUnlocksTheNextAndIsSaved()
        {
            using (Play play = new Play())
            {
                // FrameExit skips the level 1 story and goes to the board, so the menu total
                // afterwards holds only the level's result.
                play.Do("click 1", "click FrameExit");
                play.Solve();

                string screen = play.Do("wait 0.1", "show");
                Assert.Contains("LevelFinished/Panel/TextTitle: Level 1 solved!", screen);
                // The figure after "points: " on the result line must equal the menu total,
                // because this is the only scored level.
                string points = screen.Split('\n').Single(line => line.StartsWith("LevelFinished/Panel/TextResult:")).Split("points: ")[1].Trim();
                Assert.Contains("Menu/Points: " + points, screen);
                Assert.DoesNotContain("Menu/2: locked", screen);
                Assert.Contains("Banner: banner-LevelFinished", screen);
                // The result is written to playerData.dat. A restart on the same folder then shows
                // the same total and level 2 still open.
                Assert.True(File.Exists(Path.Combine(play.DataPath, "playerData.dat")));

                play.Do("quit");
                play.Restart();
                screen = play.Show();
                Assert.Contains("Menu/Points: " + points, screen);
                Assert.DoesNotContain("Menu/2: locked", screen);

                // Solved again, the level's new result replaces its first one in the total.
                play.Do("click 1", "click FrameExit");
                play.Solve();
                screen = play.Do("wait 0.1", "show");
                points = screen.Split('\n').Single(line => line.StartsWith("LevelFinished/Panel/TextResult:")).Split("points: ")[1].Trim();
                Assert.Contains("Menu/Points: " + points, screen);
            }
        }

        [Fact]
        public void TheResultPanelLeadsToTheNextLevelOrTheMenuAndTheLastHasNoNext()
        {
            using (Play play = new Play(level: 1))
            {
                play.Do("click 2");
                play.Solve();
                // NextLevelButton opens level 3 through its story, which FrameExit skips.
                Assert.Contains("LevelLayer/LevelText: Exodus (level 3)", play.Do("click NextLevelButton", "click FrameExit", "show"));
                play.Solve();
                string screen = play.Do("click ToMenuButton", "show");
                Assert.DoesNotContain("LevelLayer", screen);
                Assert.DoesNotContain("LevelFinished", screen);

                // Level 4 opens because level 3 was just solved. It is the last level, so the
                // panel shows the last-level text and a locked next button in place of the title.
                play.Do("click 4");
                play.Solve();
                screen = play.Show();
                Assert.Contains("LevelFinished/Panel/NextLevelButton: locked", screen);
                Assert.Contains("LevelFinished/Panel/LastLevelText: That was the last level!", screen);
                Assert.DoesNotContain("TextTitle", screen);
            }
        }

        [Fact]
        public void TheSandWatchRunsFromTheFirstMoveStopsUnderAModalAndExpires()
        {
            using (Play play = new Play(level: 1))
            {
                // No card has been turned yet, so 10 s go by without draining the sand watch.
                play.Do("click 2", "wait 10");
                Assert.Contains("SandWatch: fill 1.00", play.Show());
                // Time runs from the first card: 9.5 s of play leave the fill at 0.90.
                play.Do("click Card1", "wait 9.5");
                Assert.Contains("SandWatch: fill 0.90", play.Show());
                // The 20 s spent with the player modal open do not count.
                play.Do("click PlayerButton", "wait 20", "click ClosePlayerButton");
                Assert.Contains("SandWatch: fill 0.90", play.Show());

                // 90 more seconds run the sand out, and the expire modal opens with its banner.
                string screen = play.Do("wait 90", "show");
                Assert.Contains("TimeExpire/Text: The sand has run out. Try again?", screen);
                Assert.Contains("Banner: banner-TimeExpire", screen);
                // Yes restarts the same level from scratch: full sand and all 30 cards face down.
                screen = play.Do("click ExpireYesButton", "show");
                Assert.Contains("LevelLayer/LevelText: Noah's Ark (level 2)", screen);
                Assert.Contains("SandWatch: fill 1.00", screen);
                Assert.Equal(30, screen.Split('\n').Count(line => line.EndsWith(": [back]")));
                Assert.DoesNotContain("TimeExpire", screen);

                // No on the expire modal returns to the menu.
                screen = play.Do("click Card1", "wait 100", "click ExpireNoButton", "show");
                Assert.DoesNotContain("LevelLayer", screen);
                Assert.DoesNotContain("TimeExpire", screen);
            }
        }

        [Fact]
        public void TheMenuButtonAsksFirstOnlyWithAMatchedPair()
        {
            using (Play play = new Play(level: 1))
            {
                // Without a matched pair, the menu button leaves at once.
                Assert.DoesNotContain("LevelLayer", play.Do("click 2", "click MenuButton", "show"));

                play.Do("click 2");
                // Clicking both cards of the first face found leaves that pair matched, whether or
                // not the reveal had matched it already.
                var pair = play.Reveal().First();
                play.Do("click Card" + pair[0], "click Card" + pair[1]);
                string screen = play.Do("click MenuButton", "show");
                Assert.Contains("Warning/Text: Leave the level? Its matched pairs are lost.", screen);
                Assert.Contains("Banner: banner-Warning", screen);
                // No closes the warning, keeps the board as it was with the matched card still
                // face up, and unpauses it.
                screen = play.Do("click NoButton", "show");
                Assert.DoesNotContain("Warning", screen);
                Assert.Contains("LevelLayer/Puzzle/Card" + pair[0] + ": [" + play.Face(pair[0]) + "]", screen);
                Assert.False(play.Puzzle.IsPaused());

                // Yes on the same warning leaves the level.
                Assert.DoesNotContain("LevelLayer", play.Do("click MenuButton", "click YesButton", "show"));
            }
        }

        [Fact]
        public void AStoryPlaysBeforeItsLevelAndWatchedToItsEndAddsItsPoints()
        {
            using (Play play = new Play())
            {
                // Clicking level 1 opens its story first, not its board.
                string screen = play.Do("click 1", "show");
                Assert.Contains("Scenarios/Panel/PanelText/Text: In the beginning God created the heaven and the earth.", screen);
                Assert.DoesNotContain("LevelLayer", screen);
                // FrameNext and FramePrev step through the story's images.
                Assert.Contains("Scenarios/Panel/Image: [2]", play.Do("click FrameNext", "show"));
                Assert.Contains("Scenarios/Panel/Image: [1]", play.Do("click FramePrev", "show"));
                screen = play.Do("click FrameExit", "show");
                Assert.Contains("LevelLayer/LevelText: Creation (level 1)", screen);
                Assert.DoesNotContain("Scenarios", screen);

                // Watching to the end, after 9 s and three FrameNext clicks, adds 10 points and
                // opens the board without FrameExit.
                screen = play.Do("click MenuButton", "click 1", "wait 9", "click FrameNext", "click FrameNext", "click FrameNext", "show");
                Assert.Contains("Menu/Points: 10", screen);
                Assert.Contains("LevelLayer/LevelText: Creation (level 1)", screen);
                Assert.DoesNotContain("Scenarios", screen);
            }
        }

        [Fact]
        public void TheMusicButtonStopsAndPlaysTheMusic()
        {
            using (Play play = new Play())
            {
                Assert.Contains("Menu/MusicButton: [music_off]", play.Do("click MusicButton", "show"));
                Assert.Contains("Menu/MusicButton: [music_on]", play.Do("click MusicButton", "show"));
            }
        }

        [Fact]
        public void TheAboutModalShowsItsTabsOpensItsLinksAndCloses()
        {
            using (Play play = new Play())
            {
                Assert.Contains("About/AboutBody/Title: A memory game of Bible stories", play.Do("click InfoButton", "show"));
                string[][] links =
                {
                    new[] { "AboutTab", "EmailButton", "mailto:contact@mail.example" },
                    new[] { "AboutTab", "QuanetecButton", "https://quanetec.example" },
                    new[] { "CreditsTab", "CreditsCoateButton", "https://coate.example" },
                    new[] { "CreditsTab", "CreditsImagesButton", "https://images.example" },
                    new[] { "CreditsTab", "CreditsMusicButton", "http://harp-music.example" },
                    new[] { "DonationTab", "PatreonButton", "https://patreon.example/biblememory" },
                    new[] { "ThanksTab", "TwitterCreditOne", "https://twitter.com/credit_user_one" },
                    new[] { "ThanksTab", "TwitterCreditTwo", "https://twitter.com/credit_user_two" }
                };
                foreach (string[] link in links)
                {
                    // Each link click prints only the OpenURL line for its address, so switching
                    // tabs prints nothing.
                    Assert.Equal("OpenURL: " + link[2], play.Do("click " + link[0], "click " + link[1]).Trim());
                }
                string screen = play.Show();
                // The last tab clicked stays open and the other bodies are hidden.
                Assert.Contains("About/ThanksBody/Title: Thanks", screen);
                Assert.DoesNotContain("About/AboutBody", screen);

                Assert.DoesNotContain("About", play.Do("click CloseAboutButton", "show"));
            }
        }

        [Fact]
        public void ThePlayerModalSwitchesItsTabsAndCloses()
        {
            using (Play play = new Play())
            {
                string screen = play.Do("click PlayerButton", "show");
                Assert.Contains("Player/Panel/LoginCanvas/Title: Log in", screen);
                screen = play.Do("click RegisterTab", "show");
                Assert.Contains("Player/Panel/RegisterCanvas/Title: Register", screen);
                Assert.DoesNotContain("LoginCanvas", screen);
                // Going back to the login tab is needed before OpenResetPassword reaches the
                // forgot form.
                screen = play.Do("click LoginTab", "click OpenResetPassword", "show");
                Assert.Contains("Player/Panel/ForgotCanvas/Title: Forgot password", screen);
                Assert.DoesNotContain("Player/", play.Do("click ClosePlayerButton", "show"));
            }
        }

        [Fact]
        public void EachModalShowsABannerWhileItIsOpen()
        {
            using (Play play = new Play())
            {
                // Each modal's banner goes away when that modal closes.
                Assert.Contains("Banner: banner-Player", play.Do("click PlayerButton", "show"));
                Assert.DoesNotContain("Banner", play.Do("click ClosePlayerButton", "show"));
                Assert.Contains("Banner: banner-About", play.Do("click InfoButton", "show"));
                Assert.DoesNotContain("Banner", play.Do("click CloseAboutButton", "show"));
            }
        }
    }
}
