using UnityEngine;

/// <summary>
/// The story's end frame: from 1 when it opens, its scale eases toward tMIN; once tMIN is 0 and
/// reached, the frame has closed and the story replays or ends.
/// </summary>
public class UpdateTransition : MonoBehaviour
{
	public float tMIN;
	public bool replaying;
	// scale units a second
	public float speed = 1f;

	private float t;

	private void OnEnable()
	{
		t = 1;
	}

	private void Update()
	{
		t = Mathf.MoveTowards(t, tMIN, Time.deltaTime * speed);
		transform.localScale = new Vector3(t, t, 1);
		if (tMIN == 0 && t == 0)
		{
			if (replaying)
				FindObjectOfType<WorldManager>().ReloadStory();
			else
				FindObjectOfType<WorldManager>().ExitStory();
		}
	}
}
