/*
 * Every frame while this object is active, buttonToLock's Button is kept non-interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockButton : MonoBehaviour
{
    public GameObject buttonToLock;

    private void Update()
    {
        if (gameObject.activeSelf == true)
        {
            buttonToLock.GetComponent<Button>().interactable = false;
        }
    }

}
