using UnityEngine;

/// <summary>
/// The FinishAnimation state: the goal squashes, the character walks out, the level is marked done
/// and the game goes back to the map.
/// </summary>
public class PangoSuccess : GameState
{
	[HideInInspector]
	public GameObject goal;

	protected override void Start()
	{
		st = GameMode.States.FinishAnimation;
		base.Start();
	}

	public override void OnStateEnable(GameMode.States previousState)
	{
		base.OnStateEnable(previousState);
		goal.GetComponent<Objectif>().CallSquash();
		GetComponent<PangoEnter>().LevelExit(LevelDone);
	}

	private void LevelDone()
	{
		LevelManager level = GetComponent<PangoEnter>().currentLevel;
		// The level's world lies in the worlds' container, whose child 0 holds the WorldManager.
		WorldManager manager = level.transform.parent.GetChild(0).GetComponent<WorldManager>();
		if (manager.UnlockLevel(level.idCurrentWorld, level.idCurrentLvl))
			level.playStory = true;
		if (level.idCurrentLvl + 1 < manager.GetNbOfLevelPerWorld(level.idCurrentWorld))
			StartCoroutine(manager.GetLevelInfo(level.idCurrentWorld, level.idCurrentLvl + 1).Wait());
		level.GoBackToMenu();
		GameMode.instance.ChangeState(GameMode.States.Preparation);
	}
}
