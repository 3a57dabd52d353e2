using UnityEngine;

/// <summary>
/// Has no behaviour of its own; Start and Update are empty.
/// </summary>
public class BlocksMenu : MonoBehaviour
{
	

	// Use this for initialization
	void Start ()
	{
	}
	

	void Update () 
	{
	
	}
}
