using UnityEngine;

/// <summary>
/// Hands the pointer to the TouchableAndRelease under it: OnTouch on the press, and OnRelease to
/// that same one on the release, whatever OnTouch answered.
/// </summary>
public class TouchEventManager : MonoBehaviour
{
	public static TouchEventManager instance;

	private TouchableAndRelease touched;

	private void Awake()
	{
		instance = this;
	}

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			RaycastHit2D rc = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			if (rc.collider != null)
			{
				foreach (TouchableAndRelease t in rc.collider.GetComponents<TouchableAndRelease>())
				{
					if (t.enabled)
					{
						touched = t;
						t.OnTouch();
						break;
					}
				}
			}
		}
		if (Input.GetMouseButtonUp(0) && touched != null)
		{
			TouchableAndRelease released = touched;
			touched = null;
			released.OnRelease();
		}
	}

	public Vector3 GetInputPosition(TouchableAndRelease toucher)
	{
		return Input.mousePosition;
	}
}
