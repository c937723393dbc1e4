/*
 * One level result as JSON: level number, time, score and the level's game data.
 */
using System;

namespace Assets.Scripts.Api.Request
{
    [Serializable]
    public class ScoreRequest
    {
        public int level;
        public float time;
        public int score;
        public string game_data;
    }
}
