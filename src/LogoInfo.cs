/*
 * Locks or unlocks a world's end button according to whether its sibling levels are done. Start
 * finds the levels list by its Levels tag and wires the click to PlayStory on the WorldManager of
 * parent.parent's first child. It then starts locked and runs one check at once. Update repeats
 * the check every frame, and the isLocked setter applies the result through CheckSprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogoInfo : MonoBehaviour
{
    public GameObject ListLevels;

    private bool locked;
    public bool isLocked
    {
        set { locked = value; CheckSprite(); }
        get { return locked; }
    }

    private LevelInfo[] _levelInfo;
    private Sprite tmpDisable;
    private Button _bt;

    private void Start()
    {
        _bt = gameObject.GetComponent<Button>();
        tmpDisable = _bt.spriteState.disabledSprite;
        foreach (Transform child in transform.parent)
        {
            if (child.gameObject.tag == "Levels")
            {
                ListLevels = child.gameObject;
            }
        }

        _bt.onClick.AddListener(() =>
        {
            transform.parent.parent.GetChild(0).GetComponent<WorldManager>().PlayStory();
        });


        isLocked = true;
        _levelInfo = ListLevels.GetComponentsInChildren<LevelInfo>();

        Update();
    }

    /// <summary>
    /// Any unfinished level relocks the button. With no levels the loop never runs, so the button
    /// stays locked. Example: done flags true, true, false lock the button at i = 2.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < _levelInfo.Length; ++i)
        {
            if (_levelInfo[i].isDone == false)
            {
                if (isLocked == false)
                    this.isLocked = true;
                break;
            }
            // Unlocks only once the last level is found done too.
            if (isLocked == true && i == _levelInfo.Length - 1)
                this.isLocked = false;
        }
    }

    private void CheckSprite()
    {
        if (locked)
        {
            // SpriteSwap while locked, so the Button's disabledSprite is shown. Once unlocked, the
            // transition switches to Animation.
            _bt.transition = Selectable.Transition.SpriteSwap;
            GetComponent<Button>().interactable = false;
            transform.GetChild(0).gameObject.SetActive(true);
            Debug.Log("_bt is now lock " + transform.parent.name);
        }
        else
        {
            Debug.Log("_bt is now unlock " + transform.parent.name);
            GetComponent<Button>().interactable = true;
            _bt.transition = Selectable.Transition.Animation;

            transform.GetChild(0).gameObject.SetActive(false);
        }
    }


}
