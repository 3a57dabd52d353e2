/*
 * Pauses this object's AudioSource while MainMenu and ButtonsMenu are both hidden, and resumes it
 * once either one shows again.
 */
using UnityEngine;

public class ThemePangoBlocks : MonoBehaviour {

    private bool firstPlaying;
    public GameObject MainMenu;
    public GameObject ButtonsMenu;
    

	// Use this for initialization
	void Start () {
        firstPlaying = true;
	}
	
	// Update is called once per frame
	void Update () {
        if(!MainMenu.activeSelf && !ButtonsMenu.activeSelf)
        {
            firstPlaying = false;
            GetComponent<AudioSource>().Pause();
        }

        if (MainMenu.activeSelf || ButtonsMenu.activeSelf)
        {
            // firstPlaying makes UnPause run once per return to a menu rather than every frame.
            if (!firstPlaying)
            {
                firstPlaying = true;
                GetComponent<AudioSource>().UnPause();
            }
        }
	}
}
