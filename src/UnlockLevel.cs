/*
 * When this object is clicked, a point raycast at the cursor deactivates every child of nextLevel
 * if it hits any 2D collider.
 */
using UnityEngine;

public class UnlockLevel : MonoBehaviour {

    public GameObject nextLevel;

    public void OnMouseDown()
    {
        Vector3 clickOrigin = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        RaycastHit2D rc = Physics2D.Raycast(clickOrigin, Vector2.zero);

        if (rc.collider != null)
        {
            foreach (Transform child in nextLevel.transform)
            {
                child.gameObject.SetActive(false);
            }
        }
    }
}
