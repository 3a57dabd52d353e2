using UnityEngine;

/// <summary>
/// One block of the level or of a piece: its type, its orientation in quarter turns clockwise (a
/// Stair at 0 slides down to the right, at 3 climbs up to the right) and a sprite per type.
/// </summary>
public class PuzzlePieceProperty : MonoBehaviour
{
	public enum BlockType { Block, Start, End, Stair };

	public BlockType blockType;
	public int orientation;

	public Sprite blockSprite;
	public Sprite startSprite;
	public Sprite endSprite;
	public Sprite stairSprite;

	public void InitType(BlockType type)
	{
		blockType = type;
		Sprite[] sprites = { blockSprite, startSprite, endSprite, stairSprite };
		GetComponent<SpriteRenderer>().sprite = sprites[(int)type];
	}
}
