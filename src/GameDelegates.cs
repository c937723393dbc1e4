/// <summary>
/// Delegate types for game events; LevelSolved carries the solved-level arguments.
/// </summary>
public delegate void FirstMovement();

public delegate void LevelSolved(Assets.Scripts.Game.LevelSolvedArgs levelSolved);
