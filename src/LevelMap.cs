using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's cells: the blocks of the level and those of the pieces placed on the grid, by
/// (x, y) with y growing downward.
/// </summary>
public class LevelMap : MonoBehaviour
{
	public static LevelMap instance;

	public Vector2 positionEnter;
	public Vector2 positionExit;

	private Dictionary<(int, int), PuzzlePieceProperty> cells = new Dictionary<(int, int), PuzzlePieceProperty>();

	private void Awake()
	{
		instance = this;
	}

	public void Purge()
	{
		cells.Clear();
	}

	// A null property empties the cell.
	public void SetPieceProperty(PuzzlePieceProperty property, int x, int y)
	{
		if (property == null)
			cells.Remove((x, y));
		else
			cells[(x, y)] = property;
	}

	public PuzzlePieceProperty GetBlockAt(int x, int y)
	{
		PuzzlePieceProperty block;
		cells.TryGetValue((x, y), out block);
		// A destroyed block reads as empty.
		return block == null ? null : block;
	}

	public PuzzlePieceProperty GetBlockAt(Vector2 position)
	{
		return GetBlockAt(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y));
	}

	// The pieces that have blocks on the map.
	public List<PuzzlePiecePropertyMain> GetPlacedPieces()
	{
		List<PuzzlePiecePropertyMain> pieces = new List<PuzzlePiecePropertyMain>();
		foreach (PuzzlePieceProperty block in cells.Values)
		{
			PuzzlePiecePropertyMain piece = block == null || block.transform.parent == null ? null : block.transform.parent.GetComponent<PuzzlePiecePropertyMain>();
			if (piece != null && !pieces.Contains(piece))
				pieces.Add(piece);
		}
		return pieces;
	}
}
