using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece of the inventory: its blocks are its children's PuzzlePieceProperty. It tells where
/// it may be placed and puts its blocks in the LevelMap.
/// </summary>
public class PuzzlePiecePropertyMain : MonoBehaviour
{
	public enum PiecePlacement { InGame, GravityFailed, Droped, BadPlacement };

	// the cell of the piece while its blocks are on the map
	[HideInInspector]
	public int cellX, cellY;
	private bool onMap = false;

	public void SetProperties(LevelData.InventoryItem item)
	{
		transform.rotation = Quaternion.Euler(0, 0, -90 * item.orientation);
		foreach (PuzzlePieceProperty block in GetComponentsInChildren<PuzzlePieceProperty>(true))
		{
			block.orientation = (block.orientation + item.orientation) % 4;
		}
	}

	// The cell of each block with the piece on (x, y); a child's local position counts in cells.
	private Dictionary<PuzzlePieceProperty, Vector2> Cells(int x, int y)
	{
		Dictionary<PuzzlePieceProperty, Vector2> cells = new Dictionary<PuzzlePieceProperty, Vector2>();
		foreach (Transform child in transform)
		{
			PuzzlePieceProperty block = child.GetComponent<PuzzlePieceProperty>();
			Vector3 offset = transform.rotation * child.localPosition;
			if (block != null)
				cells[block] = new Vector2(x + Mathf.RoundToInt(offset.x), y + Mathf.RoundToInt(-offset.y));
		}
		return cells;
	}

	public PiecePlacement CheckPosition(int x, int y)
	{
		GridManager grid = GetComponent<PuzzlePieceDrag>().grid;
		LevelMap map = LevelMap.instance;
		Dictionary<PuzzlePieceProperty, Vector2> cells = Cells(x, y);
		foreach (Vector2 cell in cells.Values)
		{
			if (!grid.isInGrid(grid.CoordinateToWorldPosition(cell)) || map.GetBlockAt(cell) != null)
				return PiecePlacement.BadPlacement;
		}
		Vector2 goal = grid.WorldPositionToCoordinate(grid.objectif.transform.position);
		foreach (Vector2 cell in cells.Values)
		{
			if (cell == map.positionEnter || cell == goal)
				return PiecePlacement.InGame;
		}
		foreach (KeyValuePair<PuzzlePieceProperty, Vector2> block in cells)
		{
			map.SetPieceProperty(block.Key, (int)block.Value.x, (int)block.Value.y);
		}
		cellX = x;
		cellY = y;
		onMap = true;
		return IsHeld() ? PiecePlacement.Droped : PiecePlacement.GravityFailed;
	}

	// Held when a block of it lies on the bottom row or over a block of the level or of another piece.
	public bool IsHeld()
	{
		GridManager grid = GetComponent<PuzzlePieceDrag>().grid;
		foreach (Vector2 cell in Cells(cellX, cellY).Values)
		{
			PuzzlePieceProperty under = LevelMap.instance.GetBlockAt(cell + Vector2.up);
			if (cell.y == grid.Line - 1 || (under != null && under.transform.parent != transform))
				return true;
		}
		return false;
	}

	public void RemoveFromMap()
	{
		if (!onMap)
			return;
		foreach (KeyValuePair<PuzzlePieceProperty, Vector2> block in Cells(cellX, cellY))
		{
			if (LevelMap.instance.GetBlockAt(block.Value) == block.Key)
				LevelMap.instance.SetPieceProperty(null, (int)block.Value.x, (int)block.Value.y);
		}
		onMap = false;
	}
}
