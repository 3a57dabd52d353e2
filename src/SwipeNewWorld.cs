/*
 * NextWorld hides the swipe transition, records the camera position and advances
 * Swipe.currentWorld unless it is already the last world. Update then eases the camera toward that
 * world's x at y 19 and z -180.
 */
using UnityEngine;

public class SwipeNewWorld : MonoBehaviour {

    public GameObject swipe;
    public Vector3 originalPosition;

    public void NextWorld()
    {
        swipe.GetComponent<Swipe>().transitionSwipe.SetActive(false);
        originalPosition = Camera.main.gameObject.transform.position;
        if (Swipe.currentWorld < (swipe.GetComponent<Swipe>().nbWorld - 1))
            Swipe.currentWorld++;
    }

    public void Update()
    {
        Camera.main.gameObject.transform.position = Vector3.Lerp(Camera.main.gameObject.transform.position, new Vector3(swipe.GetComponent<Swipe>().instantiateWorld[Swipe.currentWorld].transform.position.x, 19, -180), Time.deltaTime * 4);
        // The object deactivates itself when the position recorded in NextWorld lies within 0.1 of
        // the target.
        if (Vector3.Distance(originalPosition, new Vector3(swipe.GetComponent<Swipe>().instantiateWorld[Swipe.currentWorld].transform.position.x, 19, -180)) < 0.1f)
        {
            gameObject.SetActive(false);
        }

    }




}
