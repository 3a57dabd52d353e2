using UnityEngine;

/// <summary>
/// A GameState that the TouchEventManager touches when the pointer presses it and releases after.
/// </summary>
public class TouchableAndRelease : GameState
{
	public virtual bool OnTouch()
	{
		return false;
	}

	public virtual bool OnRelease()
	{
		return false;
	}
}
