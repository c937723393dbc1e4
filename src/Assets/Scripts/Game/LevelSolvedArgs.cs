/*
 * Event data for a solved level: the move count and elapsed seconds that BibleMemory passes when
 * it raises OnLevelSolved.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game
{
    public class LevelSolvedArgs : EventArgs
    {
        public LevelSolvedArgs(int moves, float seconds)
        {
            Moves = moves;
            Seconds = seconds;
        }

        public int Moves { get; set; }

        public float Seconds { get; set; }
    }
}
