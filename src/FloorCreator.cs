using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the floor under the grid: a tile under each column, tinted, with random things on and in
/// it; tints the inventory's background.
/// </summary>
public class FloorCreator : MonoBehaviour
{
	public Color floorColor;
	public Color inventoryColor;
	public GridManager grid;
	public Sprite floorBackGroundTop;
	public Sprite[] miscInFloor;
	public Sprite[] miscOnFloor;
	public SpriteRenderer inventoryBackground;

	private List<GameObject> tiles = new List<GameObject>();

	public void Prepare()
	{
		// replaces the floor drawn for the previous level
		for (int i = 0; i < tiles.Count; i++)
		{
			Destroy(tiles[i]);
		}
		tiles.Clear();

		for (int x = 0; x < grid.Column; x++)
		{
			GameObject tile = AddSprite("Floor " + x, floorBackGroundTop, transform, grid.CoordinateToWorldPosition(new Vector2(x, grid.Line)));
			tile.transform.localScale = new Vector3(grid.blockSizeX, grid.blockSizeY, 1);
			tile.GetComponent<SpriteRenderer>().color = floorColor;
			tiles.Add(tile);
			if (miscOnFloor != null && miscOnFloor.Length > 0 && Random.Range(0, 2) == 0)
				AddSprite("On floor", miscOnFloor[Random.Range(0, miscOnFloor.Length)], tile.transform, grid.CoordinateToWorldPosition(new Vector2(x, grid.Line - 0.5f)));
			if (miscInFloor != null && miscInFloor.Length > 0 && Random.Range(0, 2) == 0)
				AddSprite("In floor", miscInFloor[Random.Range(0, miscInFloor.Length)], tile.transform, tile.transform.position);
		}
		inventoryBackground.color = inventoryColor;
	}

	private GameObject AddSprite(string name, Sprite sprite, Transform parent, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<SpriteRenderer>().sprite = sprite;
		go.transform.SetParent(parent);
		go.transform.position = position;
		return go;
	}
}
