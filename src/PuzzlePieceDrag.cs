/*
 * Drives one draggable puzzle piece through a state machine: a touch lifts it from the inventory
 * or the grid, Update animates it for its current state, and a release either snaps it to a grid
 * cell or sends it back to an inventory slot. Assigning GoingToGabage through statu runs
 * PreparreGarbage, which picks the slot and sets the static lockGarbage flag, blocking touches on
 * all pieces until some piece leaves that state. The static lockTouch lets only one touch hold a
 * piece at a time. The placement result from CheckPosition decides the next GameMode state.
 */
using UnityEngine;

public class PuzzlePieceDrag : TouchableAndRelease
{
	/// <summary>
	/// Shared by all pieces: OnTouch sets it once lockGarbage is clear, and every OnRelease and
	/// every piece's Start clear it.
	/// </summary>
	public static bool lockTouch = false;

	/// <summary>
	/// Shared by all pieces: true while a piece is heading to the inventory, and OnTouch refuses
	/// every piece meanwhile.
	/// </summary>
	protected static bool lockGarbage = false;
	public enum Estatut {WaitingInGarbage,WaitingPuzzleSpace,ClickingFromGarbage,ClickingFromPuzzleSpace,Draging,ReleaseInPuzzleSpace,ReleaseInGarbage,GoingToGabage};

	float growSpeed = 10;
	float goBackSpeed = 0.05f;

	float t;

	/*The larp time*/
	private float lerpTime =2f;
	private float currentLerpTime;
	private float startTime;
	public bool gravity = false;
	public bool desquashed = false;
	private int nbBlocks;
	private int nbPiecesInventoryTmp;

	float scale = 0.8f;

	public bool isPositioned = false;
	
	/// <summary>
	/// Inventory slot x positions filled in Start: slot i lies at -35 + 9*i, so slot 0 is -35 and
	/// slot 9 is 46.
	/// </summary>
	float[] positions = new float[10];
	
	Vector3 positionInGarbage = Vector3.zero;
	Vector3 destinationAngle;
	Vector3 originalAngle = Vector3.zero;
	
	Estatut mSt = Estatut.GoingToGabage;
	Estatut lastmSt = Estatut.GoingToGabage;

	PuzzlePiecePropertyMain meAsPuzzle;

	private Vector3 sizePrefab;

	Vector3 orginalScale;
	Vector3 offsetDraging;

	public AudioClip press, drag, drop;

	[HideInInspector]
	public GridManager grid;

	/// <summary>
	/// Leaving GoingToGabage releases the shared garbage lock; setting GoingToGabage, even when
	/// already in it, reruns PreparreGarbage, which takes the lock again.
	/// </summary>
	public Estatut statu
	{
		get{return mSt;}
		set{ 
			if(mSt == Estatut.GoingToGabage && value != mSt)
				lockGarbage = false;
			mSt = value;
			if(mSt == Estatut.GoingToGabage)
				PreparreGarbage();
		}
	}

	public override void OnStateEnable(GameMode.States previousState)
	{
		base.OnStateEnable(previousState);
	}

	protected override void Start ()
	{
		lockTouch = false;
		// nbBlocks sums the children of every sibling piece, giving the block count later used as
		// a divisor for the slot offset.
		foreach(Transform child in transform.parent)
		{
			nbBlocks += child.childCount;
		}
		for (int i = 0; i < positions.Length; i++)
		{
			positions[i] = -35 + 9 * i;
		}
		startTime = Time.time;
		isPositioned = false;
		base.st = GameMode.States.Preparation;
		// PreparreGarbage reads nbBlocks and positions, so both loops above must come first.
		statu = Estatut.GoingToGabage;
		meAsPuzzle = GetComponent<PuzzlePiecePropertyMain>();
		originalAngle = transform.rotation.eulerAngles;
		orginalScale = transform.localScale;
		base.Start ();
	}

	void Update()
	{
		if (statu == Estatut.GoingToGabage)
		{
			// Shrinks by a factor of (1 - 10*deltaTime) per frame, clamped at scale times the
			// original size; scale is 0.7 once PreparreGarbage has run.
			transform.localScale -= transform.localScale * growSpeed * Time.deltaTime;

			if (transform.localScale.x < scale * orginalScale.x)
			{
				transform.localScale = orginalScale * scale;
			}

			currentLerpTime += Time.deltaTime;
			if (currentLerpTime >= lerpTime)
			{
				currentLerpTime = lerpTime;
			}

			// Sine ease-out of the elapsed fraction of lerpTime (2 s): after 1 s perc = sin(pi/4),
			// about 0.71. The lerp starts from the current position every frame, so the approach
			// speeds up quickly.
			float perc = currentLerpTime / lerpTime;
			perc = Mathf.Sin(perc * Mathf.PI * 0.5f);

			transform.position = Vector3.Lerp(transform.position, positionInGarbage, perc);


			// Arrival needs the piece within 0.1 units and its x scale at most seven times the
			// original; it then settles at inventory size, and a Gravity change deferred by a drop
			// outside the grid is sent now.
			if (Vector3.Distance(transform.position, positionInGarbage) < 0.1f)
			{
				if (transform.localScale.x <= 7 * orginalScale.x)
				{
					transform.localScale = orginalScale * scale;
					statu = Estatut.WaitingInGarbage;
					currentLerpTime = 0;
					if (gravity)
					{
						GameMode.instance.ChangeState(GameMode.States.Gravity);
						gravity = false;
					}
				}
			}

			transform.localRotation = Quaternion.Euler(0, 0, originalAngle.z);
		}
		else if (statu == Estatut.ClickingFromGarbage)
		{
			// Grows back toward the original scale, clamped there, while creeping toward the
			// pointer plus grab offset at goBackSpeed; dragging starts only once the scale equals
			// the original exactly.
			transform.localScale += transform.localScale * growSpeed * Time.deltaTime;
			
			if (transform.localScale.x > orginalScale.x)
			{
				transform.localScale = orginalScale;
			}
			
			Vector3 targetpos = Camera.main.ScreenToWorldPoint( MyMousePosition() ) + offsetDraging;
			
			transform.position += (targetpos - transform.position).normalized * goBackSpeed * Time.deltaTime;
			
			if (transform.localScale == orginalScale)
			{
				statu = Estatut.Draging;
			}
			// The interpolation factor is scale*original/current x scale, for example 1 at
			// inventory size and 0.7 at full size.
			transform.localRotation = Quaternion.Euler(Vector3.Lerp(transform.localRotation.eulerAngles, originalAngle, scale * orginalScale.x/transform.localScale.x));
		}
		else if (statu == Estatut.Draging)
		{
			Vector3 dragPosition = Camera.main.ScreenToWorldPoint( MyMousePosition() );
			dragPosition.z = transform.position.z;
			// Keeps the offset captured in OnTouch, so the piece holds its relative place under
			// the pointer; z is then forced to -1.
			transform.position = dragPosition + offsetDraging;

			transform.position = new Vector3(transform.position.x, transform.position.y, -1f);
		}
		else if (statu == Estatut.ReleaseInPuzzleSpace)
		{
			// Snaps to the world position of the grid cell under the piece and restores its
			// original rotation.
			Vector2 target = grid.WorldPositionToCoordinate(transform.position);
			transform.position = grid.CoordinateToWorldPosition(target) ;
			transform.rotation = Quaternion.Euler(originalAngle);
			statu = Estatut.WaitingPuzzleSpace;
		}
	}
	
	/// <summary>
	/// Clears the touch lock and plays the drop clip on every release, even when nothing was
	/// dragged. Only a release in Draging can place the piece; any other state sends it back to the
	/// inventory.
	/// </summary>
	public override bool OnRelease()
	{
        lockTouch = false;
		transform.parent.GetComponent<AudioSource>().clip = drop;
		transform.parent.GetComponent<AudioSource>().Play();
		if (statu == Estatut.Draging)
		{
            if (grid.isInGrid(transform.position))
			{
                transform.position = new Vector3(transform.position.x, transform.position.y, -1f); // Pièce toujours au premier plan
				Vector2 target = grid.WorldPositionToCoordinate(transform.position);
				// InGame leaves the piece where it was released, GravityFailed and Droped snap it
				// and request Gravity, and any other result returns it to the inventory.
				PuzzlePiecePropertyMain.PiecePlacement testPlacement = meAsPuzzle.CheckPosition((int)target.x, (int)target.y);
				
				if (testPlacement == PuzzlePiecePropertyMain.PiecePlacement.InGame)
				{
					Debug.Log("no possible");
				}
				else if (testPlacement == PuzzlePiecePropertyMain.PiecePlacement.GravityFailed)
				{
					// Only x and z are snapped here; y stays where the piece was released.
					Vector3 test = grid.CoordinateToWorldPosition(target) ;
					transform.position = new Vector3( test.x, transform.position.y, test.z);
					statu = Estatut.ReleaseInPuzzleSpace;
					SwitchSortingLayer("Default");
                    GameMode.instance.ChangeState(GameMode.States.Gravity);
				}
				else if (testPlacement == PuzzlePiecePropertyMain.PiecePlacement.Droped)
				{
					transform.position = grid.CoordinateToWorldPosition(target) ;
					statu = Estatut.ReleaseInPuzzleSpace;
					SwitchSortingLayer("Default");
                    GameMode.instance.ChangeState(GameMode.States.Gravity);
				}
				else
				{
					// BadPlacement also triggers the NopNop feedback before the piece is sent
					// back.
					if (testPlacement == PuzzlePiecePropertyMain.PiecePlacement.BadPlacement)
					{
						NopNop.instance.SayNopNop();
					}
					statu = Estatut.GoingToGabage;
					GameMode.instance.ChangeState(GameMode.States.Gravity);
				}
			}
			else
			{
				// Inside the inventory area the slot becomes the drop x at the fixed inventory
				// height. Setting gravity defers the Gravity state change until Update sees the
				// piece arrive.
				if (grid.isInInventory(transform.position, sizePrefab, transform.childCount))
				{
					positionInGarbage = transform.position;
					positionInGarbage.y= ((grid.bottomInventoryLimitation.y - grid.bottomRightLimitation.y) / 2) - 120f;
				}
				statu = Estatut.GoingToGabage;
				gravity = true;
			}
		}
		else
		{
			statu = Estatut.GoingToGabage;
		}
		return true;
	}

	/// <summary>
	/// Returns false while any piece heads to the inventory or another touch holds lockTouch. Only
	/// a waiting piece is lifted off the map and starts growing; an enabled piece in another state
	/// still claims the touch and returns true.
	/// </summary>
	public override bool OnTouch()
	{
		if (lockGarbage)
			return false;
		if (lockTouch)
			return false;
		lockTouch = true;
		// Vérif si lock
		if (statu == Estatut.GoingToGabage || lockGarbage)
			return false;
		if(enabled)
		{
			lastmSt = statu;
			if(statu == Estatut.WaitingInGarbage || statu == Estatut.WaitingPuzzleSpace)
			{
				transform.parent.GetComponent<AudioSource>().clip= drag;
				transform.parent.GetComponent<AudioSource>().Play();
				SwitchSortingLayer("Ground");
				/*Able to drag the piece*/
				meAsPuzzle.RemoveFromMap();
				statu = Estatut.ClickingFromGarbage;
				
				// Calcul offset
				Vector3 clickPos = MyMousePosition();
				Vector3 dragPosition = Camera.main.ScreenToWorldPoint(clickPos);
				offsetDraging = transform.position - dragPosition;
				// Calcul offset FIN
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Takes the garbage lock each time, but picks an inventory slot only while isPositioned is
	/// false; later returns reuse positionInGarbage, which OnRelease may have overwritten.
	/// </summary>
	void PreparreGarbage()
	{
		SwitchSortingLayer("Ground");
		lockGarbage = true;
		sizePrefab = GetComponent<Collider2D>().bounds.size * 4.6f;


		scale = 0.7f;
		if (!isPositioned)
		{
			// nbPiecesInventory is a running block total on the grid; this piece's slot index is
			// that total minus a correction chosen by name prefix and the quaternion z component.
			// Example: with 3 blocks already counted, a two-block Blockx2_Escalier( piece raises
			// the total to 5 and takes slot 4.
			grid.nbPiecesInventory += transform.childCount;
			nbPiecesInventoryTmp = grid.nbPiecesInventory;
			Debug.Log("ROTATION : " + transform.rotation.z);
			if (transform.name.StartsWith("Blockx2_Escalier("))
			{
				--nbPiecesInventoryTmp;
			}
			else if (transform.name.StartsWith("Blockx2_Escalier_"))
			{
				--nbPiecesInventoryTmp;
			}
			else if (transform.name.StartsWith("Blockx3_Escalier_") && (transform.rotation.z > - 1.1f && transform.rotation.z < - 0.9f))
			{
				// keeps the running count as its slot
			}
			else if (transform.name.StartsWith("Blockx3_Escalier_"))
			{
				nbPiecesInventoryTmp -= 2;
			}
			else if (transform.name.StartsWith("Blockx3_Escalier(") && (transform.rotation.z < - 1.1f || transform.rotation.z > - 0.9f))
			{
				nbPiecesInventoryTmp -= 2;
			}
			else if (transform.name.StartsWith("Blockx3_Escalier("))
			{
				Debug.Log("TESTTTT");
				--nbPiecesInventoryTmp;
				grid.nbPiecesInventory--;
			}
			Debug.Log("POSITION : " + nbPiecesInventoryTmp);
			// Slot x is positions[index] + 50/nbBlocks in integer division; index 4 with 10 blocks
			// gives -35 + 36 + 5 = 6. The index must stay within 0..9.
			positionInGarbage = new Vector3(positions[nbPiecesInventoryTmp] + 50/nbBlocks, (grid.bottomInventoryLimitation.y - grid.bottomRightLimitation.y) / 2 - 120f, -1f);
			isPositioned = true;
		}
		destinationAngle = originalAngle + new Vector3(0,0,Random.Range(-20f,20f));

	}

	/// <summary>
	/// Moves every renderer in the children onto the named layer; sorting order becomes 10 on both
	/// branches.
	/// </summary>
	void SwitchSortingLayer(string st)
	{
		Renderer[] rArray = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < rArray.Length; i++)
		{
			rArray[i].sortingLayerName = st;
			if (st == "Default")
			{
				rArray[i].sortingOrder = 10;
			}
			else
				rArray[i].sortingOrder = 10;
		}
	}

	Vector3 MyMousePosition()
	{
		// Pointer position as reported by TouchEventManager for this touchable, used for both the
		// grab offset and dragging.
		return TouchEventManager.instance.GetInputPosition(this);
	}
}
