/*
 * Top-level object that PlayerState.Save writes as JSON: the current level plus the per-level
 * states.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Game;

namespace Assets.Scripts.Game.Player
{
    [Serializable]
    public class Data
    {
        public int Level;
        public List<PlayerLevelState> LevelsState;
    }
}
