/*
 * Holds the player's progress, the highest level reached plus a list of per-level results, and
 * keeps it in playerData.dat under Application.persistentDataPath as JSON through the Data
 * wrapper. SetLevelState and SetLevel change the state in memory, Load and Save read and write the
 * file, and DoSyncData overwrites everything with the account's server data and then saves. Server
 * calls go through RestClient and are made only while AuthManager reports a stored session token.
 */
using Assets.Scripts.Api;
using Assets.Scripts.Api.Request;
using Assets.Scripts.Game.Player;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Game
{
    public class PlayerState
    {

        private int _currentLevel = 0;
        private List<PlayerLevelState> levelsState = new List<PlayerLevelState>();
        private RestClient RestClient;
        private AuthManager AuthManager;
        private int _points = 0;

        public PlayerState(RestClient restClient, AuthManager authManager)
        {
            RestClient = restClient;
            AuthManager = authManager;
        }

        public int CurrentLevel
        {
            get
            {
                return _currentLevel;
            }
            set
            {
                _currentLevel = value;
            }
        }

        /// <summary>
        /// Requests the account only when a session token is stored; otherwise it returns without
        /// calling either callback.
        /// </summary>
        public void ApiSync(Action<bool, Response<User>> successCallback, Action<bool, Error> errorCallback)
        {
            if (AuthManager.LoggedIn())
            {
                RestClient.GetUser(AuthManager.GetSessionToken(), successCallback, errorCallback);
            }
        }

        /// <summary>
        /// Server data replaces local data rather than merging with it: each score row becomes one
        /// entry, with time mapped to Seconds and score to Points. Local results the server lacks
        /// are dropped before the file is rewritten.
        /// </summary>
        public void DoSyncData(User user)
        {
            List<PlayerLevelState> ApiLevelsState = new List<PlayerLevelState>();
            foreach (ScoreRequest score in user.scores)
            {
                ApiLevelsState.Add(new PlayerLevelState(score.level, score.game_data, score.time, score.score));
            }
            levelsState = ApiLevelsState;
            foreach (PlayerData data in user.app_data)
            {
                if (data.name == "current_level")
                {
                    // A value that fails to parse sets the level to 0, and if several
                    // current_level entries exist the last one wins. Unlike SetLevel, this can
                    // lower the level.
                    int value; int.TryParse(data.value, out value);
                    CurrentLevel = value;
                }
            }
            Save();
        }

        /// <summary>
        /// GetLevelsApi
        /// </summary>
        /// <returns>List</returns>
        public List<ScoreRequest> GetLevelsApi()
        {
            // Reverses the DoSyncData mapping into new ScoreRequest objects; the stored entries
            // themselves are not handed out.
            List<ScoreRequest> ApiLevelsState = new List<ScoreRequest>();
            foreach (PlayerLevelState state in levelsState)
            {
                ApiLevelsState.Add(new ScoreRequest()
                {
                    level = state.Level,
                    game_data = state.GameData,
                    score = state.Points,
                    time = state.Seconds
                });
            }
            return ApiLevelsState;
        }
        public void FlushLocal()
        {
            // Resets to level 0 with no results and rewrites the file, so the reset persists; the
            // PlayerPrefs session keys are left untouched.
            CurrentLevel = 0;
            levelsState = new List<PlayerLevelState>();
            Save();
        }

        public void Save()
        {
            try
            {
                Debug.Log("Save data to :" + GetFilePath());
                // File.Create truncates an existing file, so each save replaces the whole file.
                // Any exception is only logged, so callers never learn that a write failed.
                using (StreamWriter writer = new StreamWriter(File.Create(GetFilePath())))
                {
                    Data data = new Data();
                    data.Level = CurrentLevel;
                    data.LevelsState = levelsState;
                    writer.Write(JsonUtility.ToJson(data));
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Player state save exception:" + e.Source + " " + e.Message);
            }
        }

        private string GetFilePath()
        {
            //We'll set the whole path here
            string fileName = "playerData.dat";
            return Application.persistentDataPath + Path.DirectorySeparatorChar + fileName;
        }


        /// <summary>
        ///  Load Player State
        /// </summary>
        public void Load()
        {
            try
            {
                Debug.Log("Player state load from file: " + GetFilePath() + ":" + File.Exists(GetFilePath()));
                // A missing file leaves the in-memory state as it was. A read or parse error is
                // logged and also leaves it unchanged, because the fields are assigned only after
                // parsing succeeds.
                if (File.Exists(GetFilePath()))
                {
                    using (StreamReader reader = new StreamReader(File.Open(GetFilePath(), FileMode.Open)))
                    {
                        Data data = JsonUtility.FromJson<Data>(reader.ReadToEnd());
                        levelsState = data.LevelsState;
                        CurrentLevel = data.Level;
                        Debug.Log("Loaded level: " + data.Level);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Player state load exception:" + e.Source);
            }
        }

        private int Points
        {
            get
            {
                return _points;
            }
            set
            {
                _points = value;
            }
        }

        /// <summary>
        /// GetLevels
        /// </summary>
        /// <returns>List of PlayerLevelState</returns>
        public List<PlayerLevelState> GetLevels()
        {
            // Returns the live list, not a copy, so changes made through it alter what Save writes
            // and what CalculatePoints sums.
            return levelsState;
        }

        /// <summary>
        /// SetLevelState
        /// </summary>
        /// <param name="level">Level number</param>
        /// <param name="game_data">Game data</param>
        /// <param name="seconds">Seconds</param>
        /// <param name="points">Points</param>
        /// <returns>points</returns>
        public int SetLevelState(int level, string game_data, float seconds, int points)
        {
            // A level keeps one entry for its game and one for its watched scene; playing either
            // again replaces that entry's state, so its points are counted once.
            PlayerLevelState state = levelsState.Find(item => item.Level == level && item.GameData.StartsWith("WATCHED-") == game_data.StartsWith("WATCHED-"));
            // Example: level 3 holds a game entry worth 10 and a WATCHED- entry worth 5.
            // SetLevelState(3, "abc", 20, 12) replaces the game entry and returns 17 plus the
            // points of all other levels.
            if (state == null)
            {
                levelsState.Add(new PlayerLevelState(level, game_data, seconds, points));
            }
            else
            {
                state.SetState(game_data, seconds, points);
            }
            return this.CalculatePoints();
        }

        /// <summary>
        /// Calculate points based on the levels completed and the points for each level.
        /// </summary>
        /// <returns>int Points</returns>
        public int CalculatePoints()
        {
            // Sums Points over every stored entry, so a level with both a game entry and a watched
            // entry counts both; an empty list gives 0.
            int total = 0;

            foreach (PlayerLevelState item in levelsState)
            {
                total = total + item.Points;
            }
            return total;
        }

        /// <summary>
        /// SetLevel
        /// </summary>
        /// <param name="level"></param>
        public void SetLevel(int level)
        {
            // Only moves forward: SetLevel(2) after reaching 5 does nothing. No Save happens here,
            // so the new level reaches the file only on a later Save.
            if (CurrentLevel < level)
            {
                CurrentLevel = level;
                if (AuthManager.LoggedIn())
                {
                    // No callbacks are passed, so the result of this server update is not checked
                    // here.
                    RestClient.SetPlayerData(AuthManager.GetSessionToken(),
                                             "current_level",
                                             level.ToString());
                }
            }

        }


    }
}
