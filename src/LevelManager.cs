using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level table, the level being played and the points a solved level gives.
/// </summary>
public class LevelManager : MonoBehaviour
{
    // A level built with section true opens the next section, and with it the next face set.
    public Dictionary<int, Level> levels = new Dictionary<int, Level>()
    {
        { 1, new Level(1, "Creation", 4, 5) },
        { 2, new Level(2, "Noah's Ark", 5, 6) },
        { 3, new Level(3, "Exodus", 4, 5, true) },
        { 4, new Level(4, "The Kings", 6, 8) }
    };

    public int ActiveLevel;

    public Level GetActiveLevel()
    {
        return levels[ActiveLevel];
    }

    public int GetNextLevel()
    {
        return ActiveLevel + 1;
    }

    public bool HasNext()
    {
        return levels.ContainsKey(GetNextLevel());
    }

    /// <summary>
    /// Sections count from 1; each level with Section true up to this one opens the next.
    /// </summary>
    public int GetLevelSectionNumber(int level)
    {
        return 1 + levels.Values.Count(item => item.Section && item.Num <= level);
    }

    /// <summary>
    /// Each card is worth 10 points, each move costs 5 and each second 1, never below 0: a 4x5
    /// board solved in 14 moves and 40 seconds gives 200 - 70 - 40 = 90 points.
    /// </summary>
    public int CalculatePoints(Level level, LevelSolvedArgs solved)
    {
        int points = level.Rows * level.Cols * 10 - solved.Moves * 5 - Mathf.RoundToInt(solved.Seconds);
        return Math.Max(points, 0);
    }

    /// <summary>
    /// A level button, named by its level number, opens while its level is at most one past the
    /// player's current level.
    /// </summary>
    public void UpdateLevels(PlayerState playerState)
    {
        foreach (GameObject button in GameObject.FindGameObjectsWithTag("button_level"))
        {
            int level;
            int.TryParse(button.name, out level);
            button.GetComponent<Button>().interactable = level <= playerState.CurrentLevel + 1;
        }
    }
}
