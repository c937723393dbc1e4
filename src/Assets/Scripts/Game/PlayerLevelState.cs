/*
 * One saved result for a level: its game data, seconds and points. The fields are public so
 * JsonUtility stores them. SetState replaces all three values while Level stays fixed.
 */
using System;

namespace Assets.Scripts.Game
{
    [Serializable]
    public class PlayerLevelState
    {

        public PlayerLevelState(int level, string game_data, float seconds, int points)
        {
            Level = level;
            SetState(game_data, seconds, points);
        }

        public int Level;
        public string GameData;
        public float Seconds;
        public int Points;

        public void SetState(string game_data, float seconds, int points)
        {
            GameData = game_data;
            Seconds = seconds;
            Points = points;
        }

    }
}
