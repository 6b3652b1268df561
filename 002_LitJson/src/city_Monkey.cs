/*
 * Runs a coconut-paper-scissors mini game against a monkey inside a vignette. Each button click
 * starts a coroutine that picks the monkey's move, scores the round with MatchOutcome and plays
 * the hand, eye and slider animations. On a player win it raises a win counter, which is saved in
 * SceneState under WIN_COUNT and shown as lit markers. The buttons stay disabled while a round
 * plays, and that also blocks hints. A used hint sets a one-shot flag that makes GetMonkeysMove
 * pick the losing move for the next round, and three or more wins complete the puzzle.
 */
using System.Collections.Generic;

using System;
using UnityEngine;

public class city_Monkey : VignetteRoot
{
	/// <summary>
	/// Moves are cast from UnityEngine.Random.Range(0, 3), so this declared order maps the integers
	/// 0, 1 and 2 to COCONUT, PAPER and SCISSORS.
	/// </summary>
	private enum GameMoveTypes
	{
		COCONUT,
		PAPER,
		SCISSORS,
	}
	
	private enum GameResultTypes
	{
		PLAYER_WIN,
		MONKEY_WIN,
		TIE,
	}
	
	/// <summary>
	/// Each value is an index into sliderPieces, so that list must hold its pieces in exactly this
	/// order and have at least eight entries; frame (index 7) is shown alongside whichever result
	/// piece is chosen.
	/// </summary>
	private enum SliderOrder
	{
		playerLoseToCoconut,
		playerLoseToPaper,
		playerLoseToScissors,
		tie,
		playerWinWithCoconut,
		playerWinWithPaper,
		playerWinWithScissors,
		frame,
	}
	
	/// <summary>
	/// SceneState key under which the player's win total is saved as a string, so the count
	/// survives leaving and re-entering the vignette.
	/// </summary>
	public const string WIN_COUNT = "WIN_COUNT";
	
	public List<GameObject> UnlitCount;
	public List<GameObject> LitCount;
	public GameObject slider;
	public List<GameObject> sliderPieces;
	public GameObject HandEmpty;
	public GameObject HandCoconut;
	public GameObject HandPaper;
	public GameObject HandScissors;
	public GameObject NormalHead;
	public GameObject EyesGreen;
	public GameObject EyesYellow;
	public GameObject EyesRed;
	public GUIButton coconutButton;
	public GUIButton paperButton;
	public GUIButton scissorsButton;
	
	/// <summary>
	/// Scores one round from both moves when it is constructed: coconut beats scissors, scissors
	/// beats paper and paper beats coconut, and equal moves tie. For example, player PAPER against
	/// monkey COCONUT gives PLAYER_WIN, while the swapped pair gives MONKEY_WIN.
	/// </summary>
	private class MatchOutcome
	{
		public GameMoveTypes PlayerMove;
		public GameMoveTypes MonkeyMove;
		
		public GameResultTypes GameResult;
		
		public MatchOutcome(GameMoveTypes playerMove, GameMoveTypes monkeyMove)
		{
			PlayerMove = playerMove;	
			MonkeyMove = monkeyMove;
			
			if(playerMove == monkeyMove) {
				GameResult = GameResultTypes.TIE;
			}
			else if((playerMove == GameMoveTypes.COCONUT && monkeyMove == GameMoveTypes.SCISSORS)
				|| (playerMove == GameMoveTypes.SCISSORS && monkeyMove == GameMoveTypes.PAPER)
				|| (playerMove == GameMoveTypes.PAPER && monkeyMove == GameMoveTypes.COCONUT)) {
				GameResult = GameResultTypes.PLAYER_WIN;
			}
			else {
				GameResult = GameResultTypes.MONKEY_WIN;
			}
			
		}
	}
			
	/// <summary>
	/// Rounds the player has won; it is loaded from SceneState on vignette load and compared
	/// against 3 to complete the puzzle.
	/// </summary>
	private int winCount = 0;
	#region hint handling
	/// <summary>
	/// Set by OnHintUsed and cleared by GetMonkeysMove after one use, so it forces the monkey to
	/// lose exactly the next round.
	/// </summary>
	private bool monkeyMustLoose = false;
	#endregion
	
	public AudioClip puzzleVictorySound;
	
	protected override void OnVignetteLoaded(SceneRoot curRoot)
	{
		base.OnVignetteLoaded(curRoot);
		
		SceneManager.CumulativeStats.LoadMonkeyWins();
		
		//init
		foreach(GameObject lit in LitCount){
			// Starts with every lit marker and slider piece hidden and no hand shown;
			// updateDisplay then lights markers to match the loaded win count.
			lit.active = false;	
		}		
		
		foreach(GameObject sliderPiece in sliderPieces) {
			sliderPiece.SetActiveRecursively(false);	
		}
		slider.active = false;
		
		NormalHead.SetActiveRecursively(true);
		EyesGreen.SetActiveRecursively(false);
		EyesRed.SetActiveRecursively(false);
		EyesYellow.SetActiveRecursively(false);
		
		HandEmpty.active = false;
		HandCoconut.active = false;
		HandPaper.active = false;
		HandScissors.active = false;
		
		
		// A missing key means no round has been won yet.
		if(SceneState.hasKey(WIN_COUNT)) {
			winCount = SceneState.getValueAsInt(WIN_COUNT);
		}
		else {
            winCount = 0;
		}
		
		updateDisplay();
		
		// With the autocomplete cheat on, the puzzle is completed right after it starts, without a
		// round being played.
		MiniGame.Start(vignetteName);
		if(CheatSystem.Instance.AutoCompletePuzzles)
		{
			MiniGame.Complete(vignetteName);
			Complete();
		}
	}
	
	private void updateDisplay()
	{
		// Lights the first winCount markers and leaves the rest unlit; with winCount 2 and three
		// markers, indices 0 and 1 show lit and index 2 shows unlit. LitCount is read at the same
		// positions, so it needs at least as many entries as UnlitCount.
		for(int curCountIndex = 0; curCountIndex < UnlitCount.Count; curCountIndex++)
		{
            if(curCountIndex < winCount)
			{
				UnlitCount[curCountIndex].SetActiveRecursively(false);
				LitCount[curCountIndex].SetActiveRecursively(true);
			}
			else {
				UnlitCount[curCountIndex].SetActiveRecursively(true);
				LitCount[curCountIndex].SetActiveRecursively(false);
			}
		}		
	}
	#region input
	protected override void OnGUIButtonClicked(GUIButton b)
	{
		base.OnGUIButtonClicked(b);

		if(b == coconutButton)
		{			
			StartCoroutine(handlePlayGameSequence(GameMoveTypes.COCONUT));
		}
		else if(b == paperButton)
		{			
			StartCoroutine(handlePlayGameSequence(GameMoveTypes.PAPER));
		}
		else if(b == scissorsButton)
		{			
			StartCoroutine(handlePlayGameSequence(GameMoveTypes.SCISSORS));
		}
	}
	#endregion input
	/// <summary>
	/// Plays one full round in order: the empty hand animation, then the monkey's hand, then the
	/// eyes and slider for the result 1.2 seconds later. On a player win it saves and shows the new
	/// count, then waits for the slider clip, restores the idle state and re-enables the buttons.
	/// Completion is checked last.
	/// </summary>
	private System.Collections.IEnumerator handlePlayGameSequence(GameMoveTypes playerSelectedMove)
	{
		// Opens a busy period that ObjectFlyFinished closes near the end of the round.
		SceneObject.ObjectFlyStarted("I can't leave during a round");
		GameMoveTypes monkeySelectedMove = GetMonkeysMove(playerSelectedMove);
		MatchOutcome thisGameResult = new MatchOutcome(playerSelectedMove, monkeySelectedMove);
			
		// Disabling all three buttons stops a second round from starting mid-sequence and makes
		// OnHintUsed refuse hints until they are re-enabled.
		coconutButton.disabled = true;
		paperButton.disabled = true;
		scissorsButton.disabled = true;
			
		HandEmpty.active = true;
		HandEmpty.animation.Play();
			
		//wait for the head to go down...
		yield return new WaitForSeconds(HandEmpty.animation.clip.length);
			
		HandEmpty.active = false;
			
		GameObject currentHand;
			
		// The monkey's hand object is chosen by its move and stays shown until the round's
		// cleanup.
		switch(thisGameResult.MonkeyMove)
		{
				
		case GameMoveTypes.COCONUT:
			currentHand = HandCoconut;
			break;
				
		case GameMoveTypes.PAPER:
			currentHand = HandPaper;
			break;
				
		case GameMoveTypes.SCISSORS:
			currentHand = HandScissors;
			break;
				
		default:
			Debug.LogError("Um, err how did the MonkeyMove get to be something other then Coconut, Paper, or Scissors...");
			yield break;
				
		}
			
		currentHand.active = true;
		currentHand.animation.Play();
			
		//Wait until the monkey slaps his hand down
		yield return new WaitForSeconds(1.2f);
			
		GameObject eyeObjectToShow;
		GameObject sliderToShow;
			
		switch(thisGameResult.GameResult)
		{
				
		case GameResultTypes.TIE:
			eyeObjectToShow = EyesYellow;
			sliderToShow = sliderPieces[(int)SliderOrder.tie];
			break;
				
		case GameResultTypes.MONKEY_WIN:
			
				
			// Monkey wins are counted in CumulativeStats; the achievement is unlocked only by the
			// increment that lands exactly on monkeyWinThreshold.
			SceneManager.CumulativeStats.numberOfMonkeyWins++;
			if(SceneManager.CumulativeStats.numberOfMonkeyWins == SceneManager.CumulativeStats.monkeyWinThreshold) {
				AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.IVE_FINALLY_MET_MY_MATCH);
			}
			eyeObjectToShow = EyesGreen;
				
			// A loss shows the slider piece for the monkey's winning move.
			switch(thisGameResult.MonkeyMove)
			{
					
			case GameMoveTypes.COCONUT:
				sliderToShow = sliderPieces[(int)SliderOrder.playerLoseToCoconut];
				break;
					
			case GameMoveTypes.PAPER:
				sliderToShow = sliderPieces[(int)SliderOrder.playerLoseToPaper];
				break;
					
			case GameMoveTypes.SCISSORS:
				sliderToShow = sliderPieces[(int)SliderOrder.playerLoseToScissors];
				break;
					
			default:
				Debug.LogError("Um, err how did the MonkeyMove get to be something other then Coconut, Paper, or Scissors...");
				yield break;
					
			}
				
			break;
				
		case GameResultTypes.PLAYER_WIN:
				
			eyeObjectToShow = EyesRed;
				
			// A win shows the slider piece for the player's winning move.
			switch(thisGameResult.PlayerMove)
			{
					
			case GameMoveTypes.COCONUT:
				sliderToShow = sliderPieces[(int)SliderOrder.playerWinWithCoconut];
				break;
					
			case GameMoveTypes.PAPER:
				sliderToShow = sliderPieces[(int)SliderOrder.playerWinWithPaper];
				break;
					
			case GameMoveTypes.SCISSORS:
				sliderToShow = sliderPieces[(int)SliderOrder.playerWinWithScissors];
				break;
					
			default:
				Debug.LogError("Um, err how did the PlayerMove get to be something other then Coconut, Paper, or Scissors...");
				yield break;
					
			}
				
			break;
				
		default:
			Debug.LogError("Um, how did we get to a state where we didn't win, we didn't lose, and we didn't tie...");
			yield break;
				
				
		}
			
		eyeObjectToShow.SetActiveRecursively(true);
		eyeObjectToShow.animation.Play();

		sliderToShow.SetActiveRecursively(true);
		// The frame piece is shown with every result piece and hidden again with it after the
		// slider animation.
		sliderPieces[(int)SliderOrder.frame].SetActiveRecursively(true);
		slider.active = true;
		slider.animation.Play();

		NormalHead.SetActiveRecursively(false);

		// Only a win changes the count, and the new value is written to SceneState and shown on
		// the markers before the slider finishes.
		if(thisGameResult.GameResult == GameResultTypes.PLAYER_WIN)
		{
			winCount++;
			SceneState.AddObject(WIN_COUNT, winCount.ToString());
			updateDisplay();
		}
			
		// Holds the result on screen for the slider clip's length before the normal head is
		// restored and everything shown for this round is hidden.
		yield return new WaitForSeconds(slider.animation.clip.length);
			
		NormalHead.SetActiveRecursively(true);
		slider.active = false;
		sliderToShow.SetActiveRecursively(false);
		sliderPieces[(int)SliderOrder.frame].SetActiveRecursively(false);
		eyeObjectToShow.SetActiveRecursively(false);

		currentHand.active = false;
			
		coconutButton.disabled = false;
		paperButton.disabled = false;
		scissorsButton.disabled = false;

		coconutButton.OnButtonDepressed();
		paperButton.OnButtonDepressed();
		scissorsButton.OnButtonDepressed();
			
		SceneObject.ObjectFlyFinished();
			
		// Checked after cleanup, so the last round's animation plays out before the victory sound
		// and completion; any count of 3 or more completes.
		if(winCount >= 3) {
			AudioSource.PlayClipAtPoint(puzzleVictorySound, Vector3.zero);
			MiniGame.Complete(vignetteName);
			Complete();
		}
	}
	
	#region monkey's move calculation
	/// <summary>
	/// Picks a random move; Random.Range with int arguments excludes the upper bound, so it yields
	/// 0 to 2. When a hint has set monkeyMustLoose, that pick is replaced with the move the
	/// player's move beats (player SCISSORS makes the monkey play PAPER), and the flag is cleared
	/// so only one round is forced.
	/// </summary>
	private GameMoveTypes GetMonkeysMove(GameMoveTypes playerSelectedMove)
	{
		
		
		
		//The monkey will select a random move
		GameMoveTypes monkeySelectedMove = (GameMoveTypes)UnityEngine.Random.Range(0, 3);
		
		//If we are forcing the monkey to loose
		if(monkeyMustLoose)
		{
			
			switch(playerSelectedMove)
			{
			case GameMoveTypes.COCONUT:
				monkeySelectedMove = GameMoveTypes.SCISSORS;
				break;
				
			case GameMoveTypes.PAPER:
				monkeySelectedMove = GameMoveTypes.COCONUT;
				break;
				
			case GameMoveTypes.SCISSORS:
				monkeySelectedMove = GameMoveTypes.PAPER;
				break;
			}
			
			//Yep I know it's dumb, but it works until the hint changes...
			monkeyMustLoose = false;
		} 
		
		return monkeySelectedMove;		
	}
	#endregion
	
	#region hint handling
	protected override bool OnHintUsed()
	{
		bool hintUsed = false;
		
		//If any of the buttons are disabled then a hint is already happening from a previous hint
		if(coconutButton.disabled == false && paperButton.disabled == false && scissorsButton.disabled == false)
		{
			
			// The forced loss applies to the round started next, whose player move is itself
			// random, so a hint plays and wins one round for the player.
			monkeyMustLoose = true;
			
			StartCoroutine(handlePlayGameSequence((GameMoveTypes)UnityEngine.Random.Range(0, 3)));
			
			// The hint is decremented and reported as used only when every button was enabled and
			// a round was started.
			HUD.Instance.DecHint();
			hintUsed = true;
			
		}
		
		
		
		return hintUsed;
	}
	
	/// <summary>
	/// Hints are always offered here; OnHintUsed alone decides whether one is spent.
	/// </summary>
	protected override bool HasHints()
	{
		return true;
	}
	#endregion
}
