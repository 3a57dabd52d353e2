using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The character's walks in and out of a level, and the level's music around the end sounds.
/// </summary>
public class PangoEnter : MonoBehaviour
{
	[HideInInspector]
	public LevelManager currentLevel;
	public GameObject goBackButton;
	public GameObject buttonsMenu;
	public GameObject buttonBack;
	public AudioSource levelMusic;

	public float walkSpeed = 30f;
	// how far right the character walks out after a win
	public float exitDistance = 40f;
	// how long the victory and the defeat sounds last
	public float longSound = 4f;
	public float shortSound = 2f;

	[HideInInspector]
	public bool isExiting = false;

	private bool isWalking = false;
	private Vector3 destination;
	private Action arrived;

	// true walks in from where LevelManager puts the character, false puts it back at the entry.
	public void LevelLoad(bool enter)
	{
		transform.rotation = Quaternion.identity;
		if (enter)
		{
			WalkTo(currentLevel.GetEnterPositionIRL(), () =>
			{
				Idle();
				GameMode.instance.ChangeState(GameMode.States.Preparation);
			});
		}
		else
		{
			isWalking = false;
			transform.position = currentLevel.GetEnterPositionIRL();
			Idle();
		}
	}

	// Walks off to the right, then done.
	public void LevelExit(Action done)
	{
		isExiting = true;
		WalkTo(transform.position + Vector3.right * exitDistance, () =>
		{
			isExiting = false;
			done();
		});
	}

	private void WalkTo(Vector3 target, Action onArrival)
	{
		GetComponent<PangoAnims>().switchAnim = false;
		transform.GetChild(0).GetComponent<Animator>().Play("Walk");
		destination = target;
		arrived = onArrival;
		isWalking = true;
	}

	private void Idle()
	{
		transform.GetChild(0).GetComponent<Animator>().Play("Static_1");
		GetComponent<PangoAnims>().lastTime = Time.time;
		GetComponent<PangoAnims>().switchAnim = true;
	}

	private void Update()
	{
		if (!isWalking)
			return;
		transform.position += (destination - transform.position).normalized * Mathf.Min(walkSpeed * Time.deltaTime, Vector3.Distance(destination, transform.position));
		if (Vector3.Distance(destination, transform.position) < 0.01f)
		{
			isWalking = false;
			arrived();
		}
	}

	public IEnumerator PauseInGameSoundLong()
	{
		return PauseInGameSound(longSound);
	}

	public IEnumerator PauseInGameSoundShort()
	{
		return PauseInGameSound(shortSound);
	}

	private IEnumerator PauseInGameSound(float seconds)
	{
		levelMusic.Pause();
		yield return new WaitForSeconds(seconds);
		levelMusic.UnPause();
	}

	// Shows again the map's buttons that a level button hid.
	public void PrintButtons()
	{
		buttonsMenu.SetActive(true);
		buttonBack.SetActive(true);
	}
}
