using UnityEngine;

/// <summary>
/// Touched in its gameState, it sends toCall to target.
/// </summary>
public class SendMessage : TouchableAndRelease
{
	public GameObject target;
	public string toCall;
	public GameMode.States gameState;

	protected override void Start()
	{
		st = gameState;
		base.Start();
	}

	public override bool OnTouch()
	{
		target.SendMessage(toCall);
		return true;
	}
}
