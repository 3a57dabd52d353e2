using UnityEngine;

/// <summary>
/// The grid's geometry, cell (0, 0) centred on the transform and y growing downward, and the
/// Gravity state: placed pieces that nothing holds fall a cell at a time.
/// </summary>
public class GridManager : GameState
{
	public int Column = 10;
	public int Line = 6;
	public float blockSizeX = 10;
	public float blockSizeY = 10;
	public Vector3 cameraOffset;
	// their y bound the inventory area: the grid's bottom edge, then the inventory's
	public Vector2 bottomRightLimitation;
	public Vector2 bottomInventoryLimitation;

	[HideInInspector]
	public string levelName;
	[HideInInspector]
	public GameObject objectif;
	[HideInInspector]
	public int nbPiecesInventory = -1;

	protected override void Start()
	{
		st = GameMode.States.Gravity;
		base.Start();
	}

	public Vector3 CoordinateToWorldPosition(Vector2 coordinate)
	{
		return transform.position + new Vector3(coordinate.x * blockSizeX, -coordinate.y * blockSizeY, 0);
	}

	// The nearest cell.
	public Vector2 WorldPositionToCoordinate(Vector3 position)
	{
		Vector3 local = position - transform.position;
		return new Vector2(Mathf.RoundToInt(local.x / blockSizeX), Mathf.RoundToInt(-local.y / blockSizeY));
	}

	public bool isInGrid(Vector3 position)
	{
		Vector2 cell = WorldPositionToCoordinate(position);
		return cell.x >= 0 && cell.x < Column && cell.y >= 0 && cell.y < Line;
	}

	public bool isInInventory(Vector3 position, Vector3 size, int blockCount)
	{
		return position.y <= bottomRightLimitation.y && position.y >= bottomInventoryLimitation.y;
	}

	void Update()
	{
		bool moved = false;
		foreach (PuzzlePiecePropertyMain piece in LevelMap.instance.GetPlacedPieces())
		{
			if (!piece.IsHeld())
			{
				piece.RemoveFromMap();
				piece.CheckPosition(piece.cellX, piece.cellY + 1);
				piece.transform.position = CoordinateToWorldPosition(new Vector2(piece.cellX, piece.cellY)) + new Vector3(0, 0, piece.transform.position.z - transform.position.z);
				moved = true;
			}
		}
		if (!moved)
			GameMode.instance.ChangeState(GameMode.States.Preparation);
	}
}
