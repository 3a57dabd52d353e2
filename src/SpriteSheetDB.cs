using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sprite sheets of the worlds' blocks: ten tiles a sheet, found by the sheet's name.
/// </summary>
public class SpriteSheetDB : Object
{
	[System.Serializable]
	public class SpriteSheet
	{
		public string name;
		public Sprite[] mySprite = new Sprite[10];
	}

	public List<SpriteSheet> spriteSheets = new List<SpriteSheet>();

	public static SpriteSheetDB LoadOrCreat()
	{
		SpriteSheetDB db = Resources.Load("SpriteSheetDB") as SpriteSheetDB;
		return db ?? new SpriteSheetDB();
	}
}
