using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A level file: Resources/Levels/NAME.xml under Application.dataPath.
/// </summary>
public class LevelData
{
	public class BlockData
	{
		public Vector2 position;
		public PuzzlePieceProperty.BlockType type;
		public int orientation;
	}

	public class InventoryItem
	{
		// the piece's prefab under Resources/Prefab/Blocks, maybe ending in ".prefab"
		public string gameObjectName;
		public int quantity;
		public int orientation;
	}

	public Vector2 positionCharacter;
	public Vector2 positionEnd;
	public BlockData[] blocks;
	public InventoryItem[] inventory;

	public static LevelData Load(string path)
	{
		using (FileStream stream = File.OpenRead(Path.Combine(Application.dataPath, path)))
		{
			return (LevelData)new XmlSerializer(typeof(LevelData)).Deserialize(stream);
		}
	}
}
