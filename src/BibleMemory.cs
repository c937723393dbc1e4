/*
 * Links the level flow to the BibleMemoryPuzzle component. Pieces sizes the puzzle grid from a
 * Level and starts play. SwitchGame enables or disables the puzzle and drives the level overlay's
 * fade. OnGUI polls the puzzle's flags to raise OnFirstMovement and OnLevelSolved.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game;

public class BibleMemory : MonoBehaviour {
	public Texture guiTitle;
	public Texture guiMenu;
	public Texture guiMenuPieces;
	public Texture guiMenuRestart;

	public GameObject puzzle;

	public BibleMemoryPuzzle memoryPuzzle;

	public event LevelSolved OnLevelSolved;
	public event FirstMovement OnFirstMovement;

	// Use this for initialization
	void Start () {
		if (puzzle != null) {
			// memoryPuzzle stays null if puzzle is unset or lacks the component, and OnGUI then
			// logs an error on every call.
			memoryPuzzle = puzzle.GetComponent ("BibleMemoryPuzzle") as BibleMemoryPuzzle;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SwitchGame(bool state){
		GameObject Overlay = GameObject.FindGameObjectWithTag("level_canvas");
		if (state) {
			memoryPuzzle.Enable ();



			memoryPuzzle.gameState = true;
			if(Overlay != null){
				Animator anim = Overlay .GetComponent<Animator>();
				anim.SetBool("DoFadeOut", true);
			}
		} else {
			memoryPuzzle.Disable ();
			memoryPuzzle.gameState = false;

			if(Overlay != null){
				Animator anim = Overlay.GetComponent<Animator>();
				anim.SetBool("DoFadeOut",false);
			}
		}
	}

	public void Pieces(Level level) {

		// x takes Rows and y takes Cols, so a level with 2 rows and 4 columns gives (2, 4).
		memoryPuzzle.size = new Vector2(level.Rows,level.Cols);
		SwitchGame (true);
	}

	public void Restart() {
		memoryPuzzle.Restart();
	}

	public void HandleLevelSolved(int moves, float seconds)
	{
		if (OnLevelSolved != null) {
			OnLevelSolved (new LevelSolvedArgs(moves, seconds));
		}
	}

	public void HandleFirstMovement()
	{
		if (OnFirstMovement != null) {
			OnFirstMovement ();
		}
	}

	void OnGUI() {
		if (memoryPuzzle == null) {
			Debug.LogError ("MemoryPuzzle not found!");	
			return;
		}

		// solved is not reset here, so OnLevelSolved fires on every unpaused OnGUI pass while the
		// flag stays true. firstMovement is cleared after firing, so that event fires only once.
		if (!memoryPuzzle.IsPaused () && memoryPuzzle.solved) {
			HandleLevelSolved (memoryPuzzle.moves, memoryPuzzle.time);
		}

		if (!memoryPuzzle.IsPaused () && memoryPuzzle.firstMovement) {
			HandleFirstMovement ();
			memoryPuzzle.firstMovement = false;
		}
	}
}
