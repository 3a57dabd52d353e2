/*
 * On Escape, sends each configured method name to its target object, then deactivates every
 * toDisable object and activates every toEnable one, in that order, so an object in both lists
 * ends active.
 */
using UnityEngine;

public class GoBack : MonoBehaviour 
{
	[System.Serializable]
	public class BackDatas
	{
		public GameObject ob;
		public string methode;
	}
	public GameObject[] toEnable;
	public GameObject[] toDisable;

	public BackDatas[] goBack;
	
	private void LateUpdate()
	{
		if (Input.GetKeyDown (KeyCode.Escape))
		{	
			UnityEngine.UI.Button bq = GetComponent<UnityEngine.UI.Button>();
			Debug.Log("Click by escape");
			for (int j= 0; j < goBack.Length;j++)
			{
				goBack[j].ob.SendMessage(goBack[j].methode);
			}
			for (int j=0;j<toDisable.Length;j++)
			{
				toDisable[j].SetActive(false);
			}
			for (int j=0;j<toEnable.Length;j++)
			{
				toEnable[j].SetActive(true);
			}

		}
	}

}
