/*
 * Binds this GameState to Preparation before base startup runs.
 */
using UnityEngine;

public class GameInputManager : GameState {

	protected override void Start()
	{
		st = GameMode.States.Preparation;
		base.Start();
	}

	void Update ()
    {
		if (Input.GetMouseButtonDown(0))
		{

		}
	}
}
