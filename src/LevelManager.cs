using System.Collections.Generic;
using System;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
	// attribute that represents the sprite of the objectif
	public Sprite ObjectToReachSprite;

	public string levelPath = "Resources/Levels/test.xml";

	// the reference to the script that acts as our avatar
	public PangoEnter pango;

	// the reference to the script that holds our level data structure
	public LevelMap map;

	// the reference to the script that manages the block and their behaviour on the screen
	public GridManager grid;

	// the menu where block to drag are stored
	public GameObject blocksMenu;

	public GameObject blocBase;
	public GameObject backGround;
	public GameObject margingLeft;
	public GameObject margingRigth;

	[HideInInspector]
	public GameObject ObjectToReach;

	public GameObject Inventory;

	public FloorCreator floor;
	//misc list
	public Sprite[] ObjectOnFloor;
	public Sprite[] ObjectInFloor;

	public Sprite OnFloorSprite;

	// testing purposes
	public float scaleRatio = 10;
	// scale reference for the marging
	public Color FloorColor;
	public Color InventoryColor;

	private List<GameObject> blocks; //collection of blocks used to display the level

	private List<GameObject> inventory;

	private int currentBlocPool = 0; // not used yet but representes the index in the 'blocks' of the last used gameObjects

	private SpriteSheetDB spriteDB;

	// sprite sheet's name must match
	public string spriteSheetName;

	public int idCurrentWorld;
	public int idCurrentLvl;

	/* CAMERA */
	private CameraFade cam;

	private Vector3 orginalPosition;
								// marging parent object and its 2 marging (also gameobject)
	private GameObject mr, ml;
	private GameObject bg;

	private string toEraze = ".prefab";

	private float initialCamSize;

	public bool isFollowing = false;

	[HideInInspector]
	public bool playStory = false;

	private bool tmpReposition = false;

	public void DestroyOnlyInventory()
    {
		if (inventory != null)
		{
			for (var i = 0; i < inventory.Count; i++)
			{
				if (inventory[i] != null)
				{
					Destroy(inventory[i]);
				}
			}
		}
    }

	public void DestroyObjects()
    {
		if (inventory != null)
		{
			for (var i = 0; i < inventory.Count; i++)
			{
				if (inventory[i] != null)
				{
					Destroy(inventory[i]);
				}
			}
		}

		if (blocks != null)
			ErasePreviousBlocks();
		else
			blocks = new List<GameObject>();

		if (mr != null)
		{
			Destroy(mr);
			mr = null;
		}
		if (ml != null)
		{
			Destroy(ml);
			ml = null;
		}
		if (bg != null)
		{
			Destroy(bg);
			bg = null;
		}
		if (ObjectToReach != null)
		{
			Destroy(ObjectToReach);
		}
	}

	public void PrepareLevel(string lvlPath, Action callBack)
	{
		// Somewhere we must destroy objects (inventory)
		if (inventory != null)
		{
			for (var i = 0; i < inventory.Count; i++)
			{
				if (inventory[i] != null)
				{
					Destroy(inventory[i]);
					
				}
			}
		}
		inventory = new List<GameObject>();


		spriteDB = SpriteSheetDB.LoadOrCreat();

		pango.currentLevel = this;

		if (blocks != null)
			ErasePreviousBlocks();
		else
			blocks = new List<GameObject>();

		if(mr != null)
		{
			Destroy(mr);
			mr = null;
		}
		if (ml != null)
		{
			Destroy(ml);
			ml = null;
		}
		if (bg != null)
		{
			Destroy(bg);
			bg = null;
		}
		if (ObjectToReach != null)
		{
			Destroy(ObjectToReach);
		}

		// LoadLevel must finish before the goal is placed, since map.positionExit is written
		// there.
		LoadLevel(lvlPath, DebugDOne);
		pango.LevelLoad(true);

		ObjectToReach = new GameObject("Objectif"); // Creation du gameobject
		ObjectToReach.AddComponent<SpriteRenderer>().sprite = ObjectToReachSprite; // recuperation du component sprite renderer
		ObjectToReach.GetComponent<SpriteRenderer>().sortingLayerName = "Grid"; 
		ObjectToReach.AddComponent<SendMessage>();
		ObjectToReach.GetComponent<SendMessage>().enabled = true;
		ObjectToReach.GetComponent<SendMessage>().target = pango.gameObject;
		ObjectToReach.GetComponent<SendMessage>().toCall = "WakeMeUp";
		ObjectToReach.GetComponent<SendMessage>().gameState = GameMode.States.Preparation;
		ObjectToReach.AddComponent<Objectif>();
		ObjectToReach.GetComponent<Objectif>().audioPango = pango.GetComponent<ResolvePath>().audioPango;
		ObjectToReach.GetComponent<Objectif>().objectifSound = pango.GetComponent<ResolvePath>().objectifSound;
		ObjectToReach.AddComponent<BoxCollider2D>();
		ObjectToReach.GetComponent<BoxCollider2D>().size = new Vector2(1,1);

		ObjectToReach.transform.position = grid.CoordinateToWorldPosition(map.positionExit);
		// Scaled by 10 to match the x10 world scale used by the margins and background (scaleRatio
		// defaults to 10).
		ObjectToReach.transform.localScale *= 10;

		pango.GetComponent<PangoSuccess>().goal = ObjectToReach;
		grid.objectif = ObjectToReach;

		// Relies on ml, the left margin created by CreatLevelBorders inside LoadLevel, so this
		// must come after LoadLevel.
		pango.gameObject.transform.position = GetMainCharacterOriginalPosition();

		PrepareFloor();

		callBack();
	}

	private void PrepareFloor()
    {
		floor.floorColor = FloorColor;
		floor.inventoryColor = InventoryColor;
		floor.grid = grid;
		floor.floorBackGroundTop = OnFloorSprite;
		floor.miscInFloor = ObjectInFloor;
		floor.miscOnFloor = ObjectOnFloor;

		floor.Prepare();
    }

	private void DebugDOne()
	{
	}

	// load the level passed in 'levelName' and build it
	public void LoadLevel(string levelName, Action callback)
	{
		ErasePreviousBlocks();

		map.Purge();

		LevelData levelData = LevelData.Load(levelName);
		
		grid.levelName = levelName;

		map.positionExit = levelData.positionEnd;
		map.positionEnter = levelData.positionCharacter;

		CreatLevelBorders(levelData);
		AddBlocks(levelData);
		AddInventory(levelData);

		callback();
	}

	// Create the inventory at the start of the level.
	// I create some blocspiece instance and add them in the list.
	// Remember to destroyobject at the end of the level.
	private void AddInventory(LevelData lvl) 
	{
		// There are many blocks type and each type has his own quantity.
		for (var i = 0; i < lvl.inventory.Length; i++)
		{
			// The blocks are created 'quantity' times
			for (var j = 0; j < lvl.inventory[i].quantity; j++)
			{
				// Entries may carry the ".prefab" extension, which Resources.Load does not accept,
				// so it is removed first.
				string name = lvl.inventory[i].gameObjectName.Replace(toEraze, string.Empty);
				UnityEngine.Object prefab = Resources.Load("Prefab/Blocks/" + name);
				// We just have to instantiate the GameObject. Its dynamic loading.
				GameObject res = Instantiate(prefab, new Vector3(0, -1, 0), Quaternion.identity) as GameObject;
				res.transform.parent = Inventory.transform;
				res.transform.localPosition = new Vector3(0, -40, 90);
				res.transform.localScale = new Vector3(grid.blockSizeX, grid.blockSizeY, 1);
				// Load values for the piece (like if it is attractor oe mirror)
				res.GetComponent<PuzzlePiecePropertyMain>().SetProperties(lvl.inventory[i]);
				// Send the grid to the scripts
				res.GetComponent<PuzzlePieceDrag>().grid = grid;
				inventory.Add(res);
			}
			
		}
		
	}

	private void AddBlocks(LevelData lvl)
	{
		// Create all of the gameObject levels to display the current level stored in the 'levelName' var
		for (int i = 0; i < lvl.blocks.Length; ++i)
		{
			var blocGameObject = GetBlock();
			blocGameObject.name = "Block " + lvl.blocks[i].position.x + "_" + lvl.blocks[i].position.y;
			var block = blocGameObject.GetComponent<PuzzlePieceProperty>();
			block.InitType(lvl.blocks[i].type);
			block.orientation = lvl.blocks[i].orientation;
			blocGameObject.transform.rotation = Quaternion.Euler(0, 0, -90 * block.orientation);
			// change the object position on the screen
			blocGameObject.transform.position = grid.CoordinateToWorldPosition(lvl.blocks[i].position);
			blocGameObject.transform.localScale = new Vector3(grid.blockSizeX, grid.blockSizeY, 1);

			map.SetPieceProperty(block, (int)lvl.blocks[i].position.x, (int)lvl.blocks[i].position.y);
		}

		var res = spriteDB.spriteSheets.Find(sp => sp.name == spriteSheetName);

		// Without the named sheet the method stops after placing the blocks, so they keep the
		// sprites set by InitType.
		if(res == null)
		{
			Debug.LogError("Sprite sheet named '" + spriteSheetName + "' isn't found. Please check it;");
			return;
		}

		// all blocks are new, we now have to update the sprite depending on the near blocks
		for (int i = 0; i < lvl.blocks.Length; i++)
		{
			// get the block at the position
			var block = map.GetBlockAt((int)lvl.blocks[i].position.x, (int)lvl.blocks[i].position.y);
			SpriteRenderer sr = block.GetComponent<SpriteRenderer>();

			// determining blocks around
			var left = map.GetBlockAt((int)lvl.blocks[i].position.x + 1, (int)lvl.blocks[i].position.y);
			var right = map.GetBlockAt((int)lvl.blocks[i].position.x - 1, (int)lvl.blocks[i].position.y);
			var top = map.GetBlockAt((int)lvl.blocks[i].position.x, (int)lvl.blocks[i].position.y + 1);
			var bottom = map.GetBlockAt((int)lvl.blocks[i].position.x, (int)lvl.blocks[i].position.y - 1);
			// Counts empty sides, from 0 (fully surrounded) to 4 (isolated); the branches below
			// pick a sprite by that count.
			int numEmptySides = 0;
			bool tb = false, rb = false, lb = false, bb = false;

			// empty sides around
			if (left == null)
			{
				lb = true;
			}
			if (right == null)
			{
				rb = true;
			}
			if (top == null)
			{
				tb = true;
			}
			if (bottom == null)
			{
				bb = true;
			}
			// the top border of the map doesn't count as an empty side
			if (tb && lvl.blocks[i].position.y == grid.Line - 1)
			{
				tb = false;
			}

			if (bb)
			{
				numEmptySides++;
			}
			if (tb)
			{
				numEmptySides++;
			}
			if (lb)
			{
				numEmptySides++;
			}
			if (rb)
			{
				numEmptySides++;
			}

			// End blocks keep the sprite set by InitType and are never retiled.
			if (block.blockType == PuzzlePieceProperty.BlockType.End)
			{
				continue;
			}
			else if (block.blockType == PuzzlePieceProperty.BlockType.Block)
			{
				// One empty side: mySprite[0] for an open top or bottom, turned 180 degrees when
				// the top is open; mySprite[5] for an open side, turned when the x - 1 side is
				// open.
				if (numEmptySides == 1)
				{
					if (tb || bb)
					{
						sr.sprite = res.mySprite[0];
						if(tb)
						{
							sr.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
						}
					}
					else
					{
						if(rb)
						{
							sr.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
						}
						sr.sprite = res.mySprite[5];
					}
				}
				else if (numEmptySides == 2)
				{
					// Two opposite empty sides use the straight tile mySprite[4]; two adjacent
					// ones use the corner tile mySprite[2], rotated by which pair is open.
					if ((tb && bb) || (lb && rb))
					{
						sr.sprite = res.mySprite[4];
						if (!bb)
						{
							sr.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
						}
					}
					else
					{
						sr.sprite = res.mySprite[2];
						if(!bb && !lb)
						{
							// The corner branch sets world rotation, while the other branches set
							// local rotation; both act on the block's own transform, parented to
							// the grid.
							sr.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
						}
						else if (!bb && lb)
						{
							sr.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
						}
						else if (bb && lb)
						{
							sr.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
						}
						else
						{
							sr.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
						}
					}
				}
				else if (numEmptySides == 3)
				{
					// Three empty sides: later checks override earlier ones, so only the last
					// matching missing side decides the rotation.
					sr.sprite = res.mySprite[3];
					if(!bb)
					{
						sr.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
					}
					if (!lb)
					{
						sr.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
					}
					if (!rb)
					{
						sr.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
					}
				}
				else if(numEmptySides == 4)
				{
					sr.sprite = res.mySprite[6];
				}
				else
				{
					// Zero empty sides, a fully surrounded block, uses mySprite[1].
					sr.sprite = res.mySprite[1];
				}
			}
			else if (block.blockType == PuzzlePieceProperty.BlockType.Start)
			{
				// Start blocks only vary their sprite by the count, with no rotation.
				if (numEmptySides == 3)
				{
					sr.sprite = res.mySprite[8];
				}
				else if (numEmptySides == 2)
				{
					sr.sprite = res.mySprite[9];
				}
				else
				{
					sr.sprite = res.mySprite[7];
				}
			}
		}
	}

	// this function create the background of the level
	// marging + any else from LevelList
	private void CreatLevelBorders(LevelData lvl)
	{
		mr = GameObject.Instantiate(margingRigth);
		ml = GameObject.Instantiate(margingLeft);
		bg = GameObject.Instantiate(backGround);

		mr.SetActive(true);
		ml.SetActive(true);
		bg.SetActive(true);
		
		mr.transform.parent = grid.transform.parent;
		ml.transform.parent = grid.transform.parent;
		bg.transform.parent = grid.transform.parent;

		mr.transform.localScale *= scaleRatio;
		ml.transform.localScale *= scaleRatio;
		bg.transform.localScale *= scaleRatio;


		Vector3 rep;

		/* bg */

		rep = bg.GetComponent<PrefabPositionReference>().offsetCenter * scaleRatio;
		bg.transform.position = grid.transform.position - rep; // offset
		
		/* left mg */

		rep = ml.GetComponent<PrefabPositionReference>().topRight * scaleRatio;

		// The left margin's top-right corner is pinned to the cell corner half a cell left and
		// above the character's start; the extra 5 on z sets its depth.
		ml.transform.position = grid.CoordinateToWorldPosition(new Vector2(lvl.positionCharacter.x - 0.5f, lvl.positionCharacter.y+0.5f))
								// ajustment => adding exact position of separation from the block
								- rep
								- new Vector3(0, 0, 5);

		/* right mg */

		rep = mr.GetComponent<PrefabPositionReference>().topLeft * scaleRatio;

		// The right margin's top-left corner is pinned half a cell right of and above the exit
		// cell.
		mr.transform.position = grid.CoordinateToWorldPosition(new Vector2(lvl.positionEnd.x + 0.5f, lvl.positionEnd.y + 0.5f))
								// ajustment
								- rep
								- new Vector3(0, 0, 5);
	}

	public void ErasePreviousBlocks()
	{
		// Clears every block object the manager made, then empties the list; blocks must be
		// non-null here.
		currentBlocPool = 0;
		// clear the display list
		for (int j = 0; j < blocks.Count; ++j)
		{
			Destroy(blocks[j]);
		}
		blocks.Clear();
	}

	//clone the "master bloc object" to make a new one
	GameObject GetBlock()
	{
		GameObject block = GameObject.Instantiate(blocBase);
		block.transform.parent = grid.transform;
		blocks.Add(block);
		blocks[blocks.Count - 1].SetActive(true);//set it active so Update will be called
		return blocks[blocks.Count - 1];
	}

	/* BLOCKS */

	//Get the original position of the main character in the Main character prefab
	public Vector3 GetMainCharacterOriginalPosition()
	{
		// Depends on ml being non-null, so it is only valid after a level has been built.
		return ml.transform.position + (Vector3)ml.GetComponent<PrefabPositionReference>().topLeft * scaleRatio;
	}

	public Vector3 GetEnterPositionIRL()
	{
		return grid.CoordinateToWorldPosition(LevelMap.instance.positionEnter + Vector2.up / 2);
	}

	public void LaunchNewLevel(bool reposition)
	{	
		// Stored because the fade calls LaunchNewLevelPreparation later with no arguments.
		tmpReposition = reposition;
		// Set to -1 before each fade, both here and in GoBackToMenu.
		grid.nbPiecesInventory = -1;
		cam.Intro(LaunchNewLevelPreparation, idCurrentLvl);
	}

	private void LaunchNewLevelPreparation()
	{
		// if the camera is in the arena mode ...
		if (tmpReposition == true)
		{
			if (Camera.main.orthographicSize != initialCamSize * 10)
			{
				Camera.main.orthographicSize = initialCamSize * 10;
			}
			// Multiplies by 10 each time it runs; GoBackToMenuFade divides by 10, so a launch and
			// a return must stay paired or the child's scale drifts.
			Camera.main.transform.GetChild(0).transform.localScale *= 10;

		}

		cam.ObjDectivation(0);
		cam.ObjActivation(1);
		PrepareLevel(levelPath, LevelIsReadyFadeOut);
	}

	public void LevelIsReadyFadeOut()
	{

		if (!isFollowing)
		{
			// Get the original position we we entered in the level.
			orginalPosition = Camera.main.transform.position;
			isFollowing = true;
		}
		// Set new position to follow the grid
		Camera.main.transform.position = new Vector3(grid.transform.position.x, grid.transform.position.y, Camera.main.transform.position.z) + grid.cameraOffset;
		pango.goBackButton.SetActive(false);
		cam.Outro(LevelIsReady);
	}

	public void LevelIsReady()
	{
		Debug.Log("CallBack, LevelIsReady");
		pango.goBackButton.SetActive(true);
	}

	private void Start()
	{
		cam = Camera.main.gameObject.GetComponent<CameraFade>();
		// Captured once at start; later camera size resets use this value or ten times it.
		initialCamSize = Camera.main.orthographicSize;
	}

	public void GoBackToMenu()
	{
		grid.nbPiecesInventory = -1;
		cam.Intro(GoBackToMenuFade, 1);
	}

	private void GoBackToMenuFade()
	{
		// Return to the origin position before follo
		if (Camera.main.orthographicSize != initialCamSize)
		{
			Camera.main.orthographicSize = initialCamSize;
		}
		// Undoes the x10 applied to the camera child in LaunchNewLevelPreparation, only when
		// tmpReposition was true and it was multiplied.
		if (tmpReposition == true)
			Camera.main.transform.GetChild(0).transform.localScale /= 10;
		if (playStory == true)
		{
			cam.Outro(null);
		}
		else
		{
			cam.Outro(pango.GetComponent<PangoEnter>().PrintButtons);
		}
		cam.ObjDectivation(1);
		cam.ObjActivation(0);
		Camera.main.transform.position = orginalPosition;
		WorldManager manager = FindObjectOfType<WorldManager>();
		// The story plays only after the last level of the current world (index + 1 equals the
		// level count) and when playStory was set; the flag is then cleared.
		if (manager.GetNbOfLevelPerWorld(idCurrentWorld) == (idCurrentLvl + 1) && playStory)
		{
			manager.PlayStory();
		}

		if (playStory == true)
		{
			playStory = false;
		}

	}

	// I disable all of the scripts on the new blocks created
	// in the inventory. I don't want to use them.
	// Its for the Arena. By using a disable script we could
	// choose to use them if we need it (for the story option for example)
	public void DisableBlocksScript()
	{
		// Disables every MonoBehaviour on each inventory piece, including drag and property
		// scripts.
		for (int i = 0; i < inventory.Count; i++)
		{
			MonoBehaviour[] scripts = inventory[i].GetComponents<MonoBehaviour>();
			for (var j = 0; j < scripts.Length; j++)
			{
				scripts[j].enabled = false;
			}
		}
	}
}
