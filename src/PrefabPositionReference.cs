using UnityEngine;

/// <summary>
/// Reference points of a margin or background prefab, in its own units.
/// </summary>
public class PrefabPositionReference : MonoBehaviour
{
	public Vector2 offsetCenter;
	public Vector2 topRight;
	public Vector2 topLeft;
}
