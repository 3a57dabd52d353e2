using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's state machine: on a change, every registered GameState is enabled in its own state
/// and disabled in the others.
/// </summary>
public class GameMode : MonoBehaviour
{
	public enum States { Preparation, Gravity, Resolve, FinishAnimation };

	public static GameMode instance;

	public States state = States.Preparation;

	private List<GameState> gameStates = new List<GameState>();

	private void Awake()
	{
		instance = this;
	}

	public void Register(GameState gs)
	{
		if (!gameStates.Contains(gs))
			gameStates.Add(gs);
		gs.enabled = gs.st == state;
	}

	public void Unregister(GameState gs)
	{
		gameStates.Remove(gs);
	}

	public void ChangeState(States newState)
	{
		States previous = state;
		state = newState;
		foreach (GameState gs in gameStates.ToArray())
		{
			gs.enabled = gs.st == newState;
		}
		// Enabled states hear of the change once all of them are switched.
		foreach (GameState gs in gameStates.ToArray())
		{
			if (gs.st == newState && state == newState)
				gs.OnStateEnable(previous);
		}
	}
}
