/*
 * Plans and plays the character's walk across the level. When Resolve is entered, CreatPath scans
 * the LevelMap one column at a time from the entry cell, building world waypoints and a list of
 * action names, and stops at the exit, at a gap or an obstacle, or after 100 steps. Update moves
 * the character toward each waypoint in turn, playing the matching animation and sound. Once past
 * the last waypoint it either enters FinishAnimation or plays the defeat sequence and returns to
 * Preparation.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class ResolvePath : GameState 
{
	/// <summary>
	/// actions[i] names the animation played while heading to lPath[i]; a final Fail or Balance
	/// adds a name but no waypoint, so actions can be one longer.
	/// </summary>
	List<string> actions;
	List<Vector3> lPath;

	public GridManager currentGrid;

	float curvePositionInTime;

	public float walkSpeed;

	public float stepAngleOrientation;

	public GameObject Fade;

	/*Sounds*/

    public AudioSource victoire;
	public AudioSource defaite;
    public AudioClip etonnement;
    public AudioClip sliding;
    public AudioClip peur;
    public AudioClip climb;
    public AudioClip marcher;
    public AudioClip triste;
    public AudioClip objectifSound;
    public AudioSource audioPango;
	/// <summary>
	/// Index of the waypoint being approached; reaching lPath.Count ends the movement.
	/// </summary>
	int indexPosition;

	bool isLevelFinish = false;
	/// <summary>
	/// Makes the end-of-path outcome run once per Resolve; reset on state enable and on disable.
	/// </summary>
	bool endLock = false;
	bool isSliding = false;
	bool isWalking = false;
	bool isClimbing = false;
	float speed;

	public bool IsEndLock
	{
		get
		{
			return endLock;
		}
	}

	Animator anim;

	protected override void Start()
	{
		st = GameMode.States.Resolve;
		anim = GetComponentInChildren<Animator>();
		base.Start();
	}

	public override void OnStateEnable(GameMode.States previousState)
	{
		base.OnStateEnable(previousState);
		// CreatPath also places the character at the entry, so playback starts from there.
		CreatPath();
		anim.Play(actions[0]);
		endLock = false;
	}

	public void OnDisable()
	{
		endLock = false;
	}
	void CreatPath()
	{
		isLevelFinish = false;

		lPath = new List<Vector3>();

		actions = new List<string>();
		LevelMap lm = LevelMap.instance;

		// The code treats actual + up as the supporting cell (the no-block-below test) and actual
		// as the cell being entered.
		Vector2 actual = lm.positionEnter;
		List<Vector2> lCalculatedPath = new List<Vector2>();
		// On commence par déterminer l'occupation du terrain
		indexPosition = 0;

		Vector2 previous = lm.positionEnter;

		bool isResolved = false;
		int safety = 0;
		// safety caps the scan at 100 columns, so a map with no stopping cell still ends.
		while (isResolved == false && safety < 100)
		{
			// Gestion de la méthode anti boucle sans fin
			safety++;

			// Récupération du bloc
			PuzzlePieceProperty blockUp = lm.GetBlockAt(actual + Vector2.up);
			PuzzlePieceProperty blockDown = lm.GetBlockAt(actual);

			// A block in the entered cell stops the walk unless it is an orientation-3 stair,
			// which then serves as support. Otherwise the last waypoint is moved according to what
			// the previous column held, e.g. previous + (0, 0.5) over a plain block, so Fail plays
			// against the obstacle.
			if (blockDown != null)
			{
				if (blockDown.blockType == PuzzlePieceProperty.BlockType.Stair && blockDown.orientation == 3)
				{
					blockUp = blockDown;
				}
				else
				{
					actions.Add("Fail");
					PuzzlePieceProperty.BlockType hauteur = PuzzlePieceProperty.BlockType.Block;
					if (lm.GetBlockAt(previous +  Vector2.up) != null)
						hauteur = lm.GetBlockAt(previous + Vector2.up).blockType;
					PuzzlePieceProperty ob = lm.GetBlockAt(previous);
					if (ob != null && ob.blockType == PuzzlePieceProperty.BlockType.Stair)
					{
						
						lPath[lPath.Count - 1] = currentGrid.CoordinateToWorldPosition(previous + Vector2.up  * -0.25f);
						
					}
					else if (hauteur == PuzzlePieceProperty.BlockType.Block)
					{
						lPath[lPath.Count - 1] = currentGrid.CoordinateToWorldPosition(previous + Vector2.up / 2f);
					}
					else if (hauteur == PuzzlePieceProperty.BlockType.Stair)
					{
						int or  = ob != null ? lm.GetBlockAt(previous).orientation : lm.GetBlockAt(previous + Vector2.up).orientation;
						if (or == 0 || or == 3)
						{
							lPath[lPath.Count - 1] = currentGrid.CoordinateToWorldPosition(previous + Vector2.up);
						}
						else
							lPath[lPath.Count - 1] = currentGrid.CoordinateToWorldPosition(previous + Vector2.up / 2f);
					}
					isResolved = true;
				}
			}
			if (!isResolved)
			{
				// An orientation-3 stair entered diagonally from previous + (1, -1) is dropped as
				// support, so the next test reports a gap.
				if (blockUp != null && blockUp != blockDown && blockUp.blockType == PuzzlePieceProperty.BlockType.Stair && blockUp.orientation == 3)
				{

					if (previous + new Vector2(1, -1) == actual)
					{
						blockUp = null;
					}
				}
				/*If no block below*/
				if (blockUp == null && actual.y != currentGrid.Line - 1)
				{
					actions.Add("Balance");
					isResolved = true;
				}
				else if (blockUp != blockDown && blockUp != null && blockUp.blockType == PuzzlePieceProperty.BlockType.Stair && blockUp.orientation == 3)
				{
					actions.Add("Balance");
					isResolved = true;
				}
				else if (actual == lm.positionExit)
				{
					actions.Add("Walk");
					isLevelFinish = true;
					isResolved = true;
					lPath.Add(currentGrid.CoordinateToWorldPosition(actual + Vector2.up / 2f));
					GetComponent<PangoAnims>().isStatic = true;
				}
				else if (blockUp != null && blockUp.blockType == PuzzlePieceProperty.BlockType.Stair && blockUp.orientation == 3 && lm.GetBlockAt(actual - Vector2.up) != null)
				{
					PuzzlePieceProperty temp = lm.GetBlockAt(actual - Vector2.up);
					if (temp != null)
					{
						actions.Add("Fail");
						isResolved = true;
					}
				}
				else 
				{
					// Each walkable column adds one waypoint half a cell right plus an offset by
					// support type: a plain block gives actual + (0.5, 0.5), an orientation-0
					// stair actual + (0.5, 1.5) with Slide, an orientation-3 stair actual + (0.5,
					// -0.5) with Walk_Up.
					if (actual.y == currentGrid.Line - 1 && blockDown != null && blockDown.blockType == PuzzlePieceProperty.BlockType.Stair)
					{
						lPath.Add(currentGrid.CoordinateToWorldPosition(actual - Vector2.up *0.5f+ Vector2.right / 2f)); 
						actions.Add("Walk_Up");
					}
					else if (actual.y == currentGrid.Line - 1 || blockUp.blockType == PuzzlePieceProperty.BlockType.Block)
					{
						lPath.Add(currentGrid.CoordinateToWorldPosition(actual + Vector2.up / 2f + Vector2.right / 2f));
						actions.Add("Walk");
					}
					else if (blockUp.orientation == 0) /*slide to bottom right*/
					{
						lPath.Add(currentGrid.CoordinateToWorldPosition(actual + Vector2.up * 1.5f + Vector2.right / 2f));
						actions.Add("Slide");
					}
					else if (blockUp.orientation == 3) /*walk to top right*/
					{
						lPath.Add(currentGrid.CoordinateToWorldPosition(actual  - Vector2.up *0.5f + Vector2.right/2f));
						actions.Add("Walk_Up");

					}
					else
					{
						lPath.Add(currentGrid.CoordinateToWorldPosition(actual + Vector2.up/2f + Vector2.right / 2f));
						actions.Add("Walk");

					}

					lCalculatedPath.Add(actual);
				}

			}
			
			// Advance one column right, also shifting y by +1 for an orientation-0 stair or -1 for
			// an orientation-3 one, matching the Slide and Walk_Up waypoints.
			previous = actual;
			if (!isResolved && blockUp == null)
			{
				actual = actual + Vector2.right;
			}
			else if (!isResolved && blockUp.blockType == PuzzlePieceProperty.BlockType.Block)
			{
				actual = actual + Vector2.right;

			}
			else if (!isResolved && blockUp.blockType == PuzzlePieceProperty.BlockType.Stair)
			{
				if (blockUp.orientation == 0)
				{
					actual = actual + Vector2.right + Vector2.up;
				}
				else if (blockUp.orientation == 3)
				{
					actual = actual + Vector2.right - Vector2.up;
				}
				else
				{
					actual = actual + Vector2.right;
				}
			}
		}
		transform.position = currentGrid.CoordinateToWorldPosition(lm.positionEnter + Vector2.up / 2 );
	}

	void AudioWalking()
	{
		if (audioPango.clip != marcher)
		{audioPango.clip = marcher;}
		audioPango.pitch = Random.Range(0.7f, 1.5f);
		audioPango.Play();
	}

	/// <summary>
	/// Starts the sliding clip only when not already sliding, then looks one action ahead, so a run
	/// of Slide steps plays the clip once.
	/// </summary>
	void AudioSliding()
	{
		if (!isSliding)
		{
			audioPango.clip = sliding;
			audioPango.Play();
		}
		if (actions[indexPosition + 1] == "Slide")
			isSliding=true;
		else
			isSliding=false;
	}

	void AudioClimbing()
	{
		if (audioPango.clip != climb)
		{audioPango.clip = climb;}
		audioPango.pitch = Random.Range(0.7f, 1.5f);
		audioPango.Play();
	}

	/// <summary>
	/// Picks the sound for the action just reached (peur for Balance, triste for Fail), then plays
	/// that action's animation.
	/// </summary>
	void CheckAudio()
	{
		if(actions[indexPosition] == "Balance")
		{
			audioPango.clip = peur;
			audioPango.Play();
		}
		if(actions[indexPosition] == "Walk")
		{
			AudioWalking();
		}
		if(actions[indexPosition] == "Fail")
		{
			audioPango.clip = triste;
			audioPango.Play();
		}
		if(actions[indexPosition] == "Slide")
		{
			AudioSliding();
		}
		anim.Play(actions[indexPosition]);
	}

	void Update ()
	{
		if (indexPosition < lPath.Count)
		{
			//SLIDE
			if (actions[indexPosition] == "Slide")
			{
				// Sliding accelerates by 5 units per second squared until speed reaches 4; any
				// other action resets speed to walkSpeed at once.
				if (speed < 4)
					speed += Time.deltaTime * 5;
			}
			else
				speed = walkSpeed;
			transform.position += (lPath[indexPosition] - transform.position).normalized * Time.deltaTime * speed;


			// A waypoint counts as reached within 0.1 units or once passed in x, so an overshoot
			// in a long frame still advances.
			if (Vector3.Distance(transform.position, lPath[indexPosition]) < 0.1f || transform.position.x > lPath[indexPosition].x)
			{
				indexPosition++;

				if (indexPosition < actions.Count)
				{
					// Walk_Up plays Climb and tilts the character by stepAngleOrientation; the
					// step after a Walk_Up restores rotation 0.
					if(actions[indexPosition] == "Walk_Up")
					{
						anim.Play("Climb");
						AudioClimbing();
						transform.rotation = Quaternion.AngleAxis(stepAngleOrientation, Vector3.forward);
					}
					else if(indexPosition > 0 && actions[indexPosition - 1] == "Walk_Up")
					{
						transform.rotation = Quaternion.AngleAxis(0, Vector3.forward);
						CheckAudio();
						anim.Play(actions[indexPosition]);
					}
					else
						CheckAudio();
				}
			}
		}
		else
		{
			// Runs once after the last waypoint, and not while PangoEnter reports exiting: a path
			// ending at the exit enters FinishAnimation, any other outcome plays defeat and starts
			// PreparreChangement.
			if (!endLock && GetComponent<PangoEnter>().isExiting == false)
			{
				endLock = true;
				if(isLevelFinish)
				{
					StartCoroutine(GetComponent<PangoEnter>().PauseInGameSoundLong());
					victoire.Play();
					GameMode.instance.ChangeState(GameMode.States.FinishAnimation);
				}
				else
				{
					StartCoroutine(GetComponent<PangoEnter>().PauseInGameSoundShort());
					defaite.Play();
					StartCoroutine(PreparreChangement());
				}
			}
		}
	}

	/// <summary>
	/// Defeat timing: 2 s pause, fade shown, 0.5 s, PangoEnter.LevelLoad(false), then 0.48 s before
	/// hiding the fade and returning to Preparation.
	/// </summary>
	IEnumerator PreparreChangement()
	{
		yield return new WaitForSeconds(2f);
		Fade.SetActive(true);
		Fade.GetComponent<Animation>().Play();
		yield return new WaitForSeconds(0.5f);
		GetComponent<PangoEnter>().LevelLoad(false);
		yield return new WaitForSeconds(0.48f);
		Fade.SetActive(false);
		GameMode.instance.ChangeState(GameMode.States.Preparation);
	}
	public void WakeMeUp()
	{
		GetComponent<PangoAnims>().switchAnim = false;
		GameMode.instance.ChangeState(GameMode.States.Resolve);
	}
}
