/*
 * Drives one level button. The isLocked, isDone and isShining setters each store their flag and
 * call CheckSprite, which turns the three flags into the Image sprite, the Button's interactable
 * state and the first child's visibility. Wait flashes the button through isShining. The two Edit
 * methods pass this level's data to the LevelManager on the grandparent object and then launch it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LevelInfo : MonoBehaviour
{
    public Sprite objectToReach;
    public Sprite iconOff;
    public Sprite iconOn;
    public int idCurrentLvl;
    public int idCurrentWorld;

    private bool locked;
    public bool isLocked {

        set { locked = value; CheckSprite(); }
        get { return locked; }
    }

    private bool done;
    public bool isDone {

        set { done = value; CheckSprite(); }
        get { return done; }
    }

    private bool shining;
    public bool isShining {

        set { shining = value; CheckSprite(); }
        get { return shining; }
    }

    private void Start()
    {
        // Writes the field rather than the setter, so CheckSprite runs only once, on the next
        // line.
        shining = false;
        CheckSprite();
    }

    /// <summary>
    /// Locked overrides everything else: iconOff, no clicks and the first child shown. An unlocked
    /// level shows iconOn when it is done or while it is shining, and iconOff otherwise. This needs
    /// an Image, a Button and at least one child on this object.
    /// </summary>
    private void CheckSprite()
    {
        if (isLocked)
        {
            GetComponent<Image>().sprite = iconOff;
            GetComponent<Button>().interactable = false;
            transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (!isLocked)
        {
            GetComponent<Button>().interactable = true;
            transform.GetChild(0).gameObject.SetActive(false);

            if (isDone)
                GetComponent<Image>().sprite = iconOn;
            else if (!isDone)
            {
                if (!isShining)
                {
                    GetComponent<Image>().sprite = iconOff;
                }
                else GetComponent<Image>().sprite = iconOn;
            }
        }
    }

    public void EditLevelManager()
    {
        // Clears the objects of every World-tagged child of the great-grandparent before the new
        // level loads.
        foreach (Transform child in transform.parent.parent.parent)
        {
            if (child.tag == "World")
                child.GetComponent<LevelManager>().DestroyObjects();
        }

        LevelManager lvlMan = transform.parent.parent.GetComponent<LevelManager>();
        // The object name picks the file, so a button named L3_Easy loads
        // Resources/Levels/L3_Easy.xml.
        lvlMan.levelPath = "Resources/Levels/" + transform.name + ".xml";
        lvlMan.ObjectToReachSprite = objectToReach;
        lvlMan.idCurrentLvl = idCurrentLvl;
        lvlMan.idCurrentWorld = idCurrentWorld;
        lvlMan.LaunchNewLevel(true);

    }

    /// <summary>
    /// Same setup as EditLevelManager, except that no world objects are cleared first and
    /// LaunchNewLevel receives false.
    /// </summary>
    public void EditNewLevelManager()
    {
        LevelManager lvlMan = transform.parent.parent.GetComponent<LevelManager>();
        lvlMan.levelPath = "Resources/Levels/" + transform.name + ".xml";
        lvlMan.ObjectToReachSprite = objectToReach;
        lvlMan.idCurrentLvl = idCurrentLvl;
        lvlMan.idCurrentWorld = idCurrentWorld;
        lvlMan.LaunchNewLevel(false);
    }

    /// <summary>
    /// Sets isShining on, off, on, off in 0.1 s steps, so an unlocked, unfinished level flashes
    /// iconOn twice. It only runs when started as a coroutine.
    /// </summary>
    public IEnumerator Wait()
    {
            isShining = true;
            yield return new WaitForSeconds(0.1f);
            isShining = false;
            yield return new WaitForSeconds(0.1f);
            isShining = true;
            yield return new WaitForSeconds(0.1f);
            isShining = false;
    }

}
