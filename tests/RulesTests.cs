/*
 * Checks PlayerState, AuthManager and LevelManager directly, with no scene. Each test has its own
 * instance, so the constructor hands Host.Reset a fresh temp folder and Dispose deletes it. The
 * PlayerState tests pass null as the client and use Save, Load and FlushLocal on that folder. The
 * LevelManager tests check its fixed table of sections and points.
 */
using System;
using System.IO;
using Assets.Scripts.Api;
using Assets.Scripts.Game;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules that need no scene: progress, session and level table.
    /// </summary>
    public class RulesTests : IDisposable
    {
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "biblememory-" + Guid.NewGuid().ToString("N"));

        public RulesTests()
        {
            Host.Reset(dataPath);
        }

        public void Dispose()
        {
            Directory.Delete(dataPath, true);
        }

        [Fact]
        public void PlayerStateKeepsItsProgressInPlayerData()
        {
            PlayerState state = new PlayerState(null, new AuthManager());
            // SetLevel keeps the highest level reached: after 2 and then 1, the loaded level is 2.
            state.SetLevel(2);
            state.SetLevel(1);
            state.SetLevelState(1, "12", 30.5f, 90);
            // The watched-story entry sits beside the level's own result, so the total is 90 + 10
            // = 100.
            Assert.Equal(100, state.SetLevelState(1, "WATCHED-1", 9, 10));
            state.Save();

            PlayerState loaded = new PlayerState(null, new AuthManager());
            loaded.Load();
            Assert.Equal(2, loaded.CurrentLevel);
            Assert.Equal(100, loaded.CalculatePoints());
            Assert.Equal("12", loaded.GetLevels()[0].GameData);
            Assert.Equal(30.5f, loaded.GetLevels()[0].Seconds);

            // FlushLocal clears the saved progress, so a new load finds level 0 and no level
            // states.
            loaded.FlushLocal();
            PlayerState flushed = new PlayerState(null, new AuthManager());
            flushed.Load();
            Assert.Equal(0, flushed.CurrentLevel);
            Assert.Empty(flushed.GetLevels());
        }

        [Fact]
        public void AuthManagerKeepsTheSessionUntilLogout()
        {
            AuthManager auth = new AuthManager();
            // A bare token is not a login; it takes SaveSession with a user.
            auth.SaveToken("x");
            Assert.False(auth.LoggedIn());

            auth.SaveSession("token", new User() { username = "ann", email = "ann@mail.example" });
            // A separate AuthManager sees the session, so it is kept outside the instance.
            Assert.True(new AuthManager().LoggedIn());
            Assert.Equal("ann", auth.GetUsername());
            Assert.Equal("token", auth.GetSessionToken());

            auth.Logout();
            Assert.False(auth.LoggedIn());
            Assert.Equal(string.Empty, auth.GetUsername());
        }

        [Fact]
        public void LevelManagerCountsSectionsAndTheLastLevel()
        {
            LevelManager levels = new LevelManager();
            // Level 2 is in section 1, and levels 3 and 4 are in section 2.
            Assert.Equal(1, levels.GetLevelSectionNumber(2));
            Assert.Equal(2, levels.GetLevelSectionNumber(3));
            Assert.Equal(2, levels.GetLevelSectionNumber(4));

            levels.ActiveLevel = 3;
            Assert.True(levels.HasNext());
            levels.ActiveLevel = 4;
            // Level 4 is the last, so it has no next level.
            Assert.False(levels.HasNext());
        }

        [Fact]
        public void PointsFallWithMovesAndSecondsAndNeverGoNegative()
        {
            LevelManager levels = new LevelManager();
            Level level = levels.levels[1];
            // levels[1] with 14 moves in 40 s scores 90. One more move or one more second scores
            // less, and 100 moves in 300 s is held at 0.
            int points = levels.CalculatePoints(level, new LevelSolvedArgs(14, 40));
            Assert.Equal(90, points);
            Assert.True(levels.CalculatePoints(level, new LevelSolvedArgs(15, 40)) < points);
            Assert.True(levels.CalculatePoints(level, new LevelSolvedArgs(14, 41)) < points);
            Assert.Equal(0, levels.CalculatePoints(level, new LevelSolvedArgs(100, 300)));
        }
    }
}
