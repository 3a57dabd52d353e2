using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While the map shows, a horizontal drag goes to the previous or next world, and the camera eases
/// to the current one.
/// </summary>
public class Swipe : MonoBehaviour
{
	public static int currentWorld;
	public int nbWorld;
	public GameObject transitionSwipe;
	[HideInInspector]
	public List<GameObject> instantiateWorld;
	public WorldManager worldManager;
	// the shortest drag, in pixels
	public float minDrag = 100f;

	private Vector3 pressPosition;

	public void Init()
	{
		instantiateWorld = worldManager.instantiateWorld;
		currentWorld = 0;
		Camera.main.transform.position = WorldPosition();
	}

	private Vector3 WorldPosition()
	{
		return new Vector3(instantiateWorld[currentWorld].transform.position.x, 19, -180);
	}

	private void Update()
	{
		if (instantiateWorld == null || instantiateWorld.Count == 0)
			return;
		if (Input.GetMouseButtonDown(0))
			pressPosition = Input.mousePosition;
		if (Input.GetMouseButtonUp(0))
		{
			float drag = Input.mousePosition.x - pressPosition.x;
			// a drag to the left brings the next world
			if (drag < -minDrag && currentWorld < nbWorld - 1)
				currentWorld++;
			else if (drag > minDrag && currentWorld > 0)
				currentWorld--;
		}
		Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, WorldPosition(), Time.deltaTime * 4);
	}
}
