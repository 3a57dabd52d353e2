using UnityEngine;
using System.Collections;

public class Objectif : MonoBehaviour
{
	public AudioSource audioPango;
	public AudioClip objectifSound;

	private Vector3 originalScale;

	// The base scale is captured once, after LevelManager sized the goal, so calling again
	// mid-squash does not take the enlarged scale as the new base.
	private void Start()
	{
		originalScale = transform.localScale;
	}

	public void CallSquash()
    {
		audioPango.clip = objectifSound;
		audioPango.pitch = 1.0f;
		audioPango.Play();
		StartCoroutine(Squash());
    }

	/// <summary>
	/// Grows by 2, shrinks to 1 below the base, then restores, 0.08 seconds per step.
	/// </summary>
	public IEnumerator Squash()
    {
		transform.localScale = originalScale + new Vector3(2, 2, 2);
		yield return new WaitForSeconds(0.08f);
		transform.localScale = originalScale + new Vector3(-1, -1, -1);
		yield return new WaitForSeconds(0.08f);
		transform.localScale = originalScale;
	}
}
