using UnityEngine;

/// <summary>
/// A behaviour that runs only in one state of the GameMode: st.
/// </summary>
public class GameState : MonoBehaviour
{
	public GameMode.States st;

	protected virtual void Start()
	{
		GameMode.instance.Register(this);
	}

	public virtual void OnStateEnable(GameMode.States previousState)
	{
	}

	protected virtual void OnDestroy()
	{
		if (GameMode.instance != null)
			GameMode.instance.Unregister(this);
	}
}
