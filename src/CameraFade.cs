using System;
using UnityEngine;

/// <summary>
/// On the main camera: fades its child 0, a picture over the screen, in and out, and shows or
/// hides the objects of the map (0) and of the level (1).
/// </summary>
public class CameraFade : MonoBehaviour
{
	public Sprite[] fadePictures;
	public GameObject[] objects;
	public float duration = 0.5f;

	private float alpha = 0;
	private float target = 0;
	private bool fading = false;
	private Action done;

	// From clear to opaque over the picture, then done.
	public void Intro(Action done, int picture)
	{
		Screen().sprite = fadePictures[picture % fadePictures.Length];
		Fade(1, done);
	}

	// Back to clear, then done when not null.
	public void Outro(Action done)
	{
		Fade(0, done);
	}

	private void Fade(float to, Action callBack)
	{
		transform.GetChild(0).gameObject.SetActive(true);
		target = to;
		done = callBack;
		fading = true;
	}

	private SpriteRenderer Screen()
	{
		return transform.GetChild(0).GetComponent<SpriteRenderer>();
	}

	private void Update()
	{
		if (!fading)
			return;
		alpha = Mathf.MoveTowards(alpha, target, Time.deltaTime / duration);
		Screen().color = new Color(1, 1, 1, alpha);
		if (alpha == target)
		{
			fading = false;
			if (alpha == 0)
				transform.GetChild(0).gameObject.SetActive(false);
			Action callBack = done;
			done = null;
			if (callBack != null)
				callBack();
		}
	}

	public void ObjActivation(int i)
	{
		objects[i].SetActive(true);
	}

	public void ObjDectivation(int i)
	{
		objects[i].SetActive(false);
	}
}
