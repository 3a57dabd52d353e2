/*
 * At startup puts every direct child's MeshRenderer on the VeryBackGround sorting layer.
 */
using UnityEngine;

public class SortingLayerBackground : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		foreach (Transform child in transform)
		{
			child.GetComponent<MeshRenderer>().sortingLayerName ="VeryBackGround";
		}
	}
}
