/*
 * Builds the world and level selection objects from the inspector worldInfos and the player's
 * saved profile, plays each world's story pages and writes progress back. CreateWorlds must run
 * first: it fills instantiateWorld, gives each world a LevelManager and a Levels child, and sets
 * each LevelInfo from the profile. Save, UnlockLevel and LogoInfo depend on that child's name and
 * tag. The story methods read Swipe.currentWorld and share indexStory. UnlockLevel updates level
 * flags and then calls Save, which reloads the profile file and overwrites it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class WorldManager : MonoBehaviour
{
    /// <summary>
    /// Per-level settings read by CreateWorlds. multiDifficulty adds an _Easy or _Hard suffix to
    /// the level object name, and LevelInfo turns that name into the level file path.
    /// </summary>
    [System.Serializable]
    public class LevelsInfos
    {
        public string levelName;
        public Sprite iconOn;
        public Sprite iconOff;
        public bool defaultLocked;
        public Sprite objectToReach;
        public bool multiDifficulty;
    }
    
    [System.Serializable]
    public class WorldInfos
    {
        public string worldName;
        public GameObject story;
        public Sprite imageBase;
        /// <summary>
        /// Filled at runtime by CreateWorlds with the LevelManager it adds to the world object.
        /// </summary>
        [NonSerialized]
        public LevelManager levelManager;
        public LevelsInfos[] levelsInfos;
        public Sprite iconEndOn;
        public Sprite iconEndOff;

        public GameObject BackGround;
        public GameObject MargingLeft;
        public GameObject MargingRight;
        public Sprite[] ObjectInFloor;
        public Sprite[] ObjectOnFloor;
        public Sprite floor;

        public Color floorColor;
        public Color inventoryColor;

        public string spriteSheetName;
    }

    public WorldInfos[] worldInfos;
    public GameObject worldPrefab;
    public GameObject levelPrefab;
    private GameObject listLevels;
    public GameObject swipe;
    public GameObject Button;
    public ProfileData profileInfos;
    public GameObject ButtonsMenu;
    public GameObject ButtonBack;
    public GameObject ButtonsStory;

    /// <summary>
    /// Filled by CreateWorlds in world order, so index i matches worldInfos[i] and
    /// Swipe.currentWorld.
    /// </summary>
    [NonSerialized]
    public  List<GameObject> instantiateWorld;
    public PangoEnter pango;
    public LevelMap map;
    public GameObject cadreHistoire;
    public GameObject transitionSwipe;
    public GridManager grid;

    public GameObject blocRef;

    public FloorCreator realFloor;

    public GameObject inventory;

    public bool playStory;
    /// <summary>
    /// The active page of the current world's story. PlayStory and ExitStory reset it to 0.
    /// </summary>
    public int indexStory;

    /// <summary>
    /// 0 for easy and 1 for hard; used as the index into profileInfos.difficultyData.
    /// </summary>
    private int difficulty;

    //RETURN LE LEVELINFO DU LEVEL PASSE EN PARAMETRE
    public LevelInfo GetLevelInfo(int worldID, int levelID)
    {
        // Child 1 of a world object is its levels list, and the levels keep their creation order,
        // so levelID is the n used in CreateWorlds.
        return instantiateWorld[worldID].transform.GetChild(1).GetChild(levelID).GetComponent<LevelInfo>();
    }

    //RETURN LE NOMBRE DE LVL ASSOCIE AU WORLD PASSE EN PARAMETRE
    public int GetNbOfLevelPerWorld(int worldID)
    {
        return worldInfos[worldID].levelsInfos.Length;
    }

    //CREE LES DIFFERENTS WORLDS, LES DIFFERENTS LEVELS PER WORLD
    public void CreateWorlds()
    {
        // nbWorld is set before Swipe.Init runs at the end. The profile is chosen by the text on
        // Button's first child, so text P1 reads Profiles/P1.xml under persistentDataPath.
        swipe.GetComponent<Swipe>().nbWorld = worldInfos.Length;
        ButtonsStory.SetActive(false);
        //STOCKE LES INFOS DU PROFILE

        profileInfos = ProfileData.Load(Application.persistentDataPath + "/Profiles/" +
            Button.transform.GetChild(0).GetComponent<Text>().text +
            ".xml");

        instantiateWorld = new List<GameObject>();
        LevelInfo lvlInfos = null;

        for (int i = 0; i < worldInfos.Length; ++i)
        {
            //CREATION DES WORLDS
            GameObject go = Instantiate(worldPrefab);
            go.transform.name = worldInfos[i].worldName;
            // The World tag lets DestroyWorlds and LevelInfo.EditLevelManager find every world
            // among its siblings.
            go.gameObject.tag = "World";
            go.transform.SetParent(transform.parent);
            // Worlds are placed 1.8 local units apart, so world 2 sits at x 3.6.
            go.transform.localPosition = new Vector3(i * 1.8f, 0f, 90f);
            go.transform.localScale = new Vector3(1f, 1f, 1f);

            //RENSEIGNEMENT DES INFORMATIONS DANS LE PREFAB
            go.transform.GetChild(0).name = "BD " + worldInfos[i].worldName;
            go.transform.GetChild(0).GetComponent<Image>().sprite = worldInfos[i].imageBase;
            go.transform.GetChild(0).localScale = new Vector3(1.2f, 1.2f, 1);

            go.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
            {
                ButtonsMenu.gameObject.SetActive(false);
                ButtonBack.gameObject.SetActive(false);
            });

            // Each world gets its own LevelManager, which each LevelInfo later reaches as a
            // component of its grandparent.
            worldInfos[i].levelManager = go.AddComponent<LevelManager>();
            worldInfos[i].levelManager.idCurrentWorld = i;

            instantiateWorld.Add(go);
            listLevels = go.transform.GetChild(1).gameObject;
            // Save matches this name against "Levels" plus the saved world name, so changing it
            // breaks the link between these objects and the profile data. LogoInfo finds the list
            // by its tag.
            listLevels.transform.name = "Levels" + worldInfos[i].worldName;
            listLevels.tag = "Levels";

            GameObject goStory = Instantiate(worldInfos[i].story);
            // The Story tag is how PlayStory, ChangeStory and ExitStory find this instance. It
            // starts hidden.
            goStory.tag = "Story";
            goStory.transform.parent = instantiateWorld[i].transform;
            goStory.transform.localPosition = new Vector3(0f, 0f,90f);
            goStory.transform.localScale = new Vector3(0.14f, 0.14f, 1f);
            goStory.SetActive(false);

            //GESTION DU BOUTON DE FIN
            go.transform.GetChild(2).localScale = new Vector3(0.007f, 0.007f, 90);
            go.transform.GetChild(2).GetChild(0).localScale = new Vector3(0.35f, 0.35f, 90);
            // SpriteState is a struct, so the copy is edited and then assigned back. Editing the
            // copy alone would leave the Button unchanged.
            SpriteState tmpSprite = go.transform.GetChild(2).GetComponent<Button>().spriteState;
            tmpSprite.disabledSprite = worldInfos[i].iconEndOff;
            tmpSprite.highlightedSprite = worldInfos[i].iconEndOn;
            tmpSprite.pressedSprite = worldInfos[i].iconEndOn;
            go.transform.GetChild(2).GetComponent<Button>().spriteState = tmpSprite;

            go.transform.GetChild(2).GetComponent<Image>().sprite = worldInfos[i].iconEndOn;

           

            //CONFIGURATION DES LEVELS

            int j = 0;

            // Every LevelManager shares the same scene objects but receives its own world's
            // visuals and colours.
            LevelManager lm = worldInfos[i].levelManager;
            lm.pango = pango;
            lm.grid = grid;
            lm.map = map;
            lm.backGround = worldInfos[i].BackGround;
            lm.margingLeft = worldInfos[i].MargingLeft;
            lm.margingRigth = worldInfos[i].MargingRight;
            lm.ObjectInFloor = worldInfos[i].ObjectInFloor;
            lm.ObjectOnFloor = worldInfos[i].ObjectOnFloor;
            lm.OnFloorSprite = worldInfos[i].floor;
            lm.FloorColor = worldInfos[i].floorColor;
            lm.InventoryColor = worldInfos[i].inventoryColor;
            lm.spriteSheetName = worldInfos[i].spriteSheetName;
            lm.blocBase = blocRef;
            lm.floor = realFloor;
            lm.Inventory = inventory;

            for (int n = 0; n < worldInfos[i].levelsInfos.Length; ++n)
            {
                //CONFIGURATION DU PREFAB LEVEL
                GameObject go2 = Instantiate(levelPrefab);

                // Levels are spread over 8 local units. With 4 levels the spacing is 2, giving x
                // positions -4.1, -2.1, -0.1 and 1.9.
                float levelSpacing = 8f / worldInfos[i].levelsInfos.Length;

                go2.transform.SetParent(listLevels.transform);
                go2.transform.localPosition = new Vector3(-4.1f + (levelSpacing * n), 1.2f, 0f);
                go2.transform.localScale = new Vector3(0.018f, 0.018f, 0f);

                if (worldInfos[i].levelsInfos[n].multiDifficulty)
                    go2.transform.name = worldInfos[i].levelsInfos[n].levelName + (profileInfos.isEasy ? "_Easy" : "_Hard");
                else
                    go2.transform.name = worldInfos[i].levelsInfos[n].levelName;

                go2.GetComponent<Button>().onClick.AddListener(() =>
                {
                    ButtonsMenu.gameObject.SetActive(false);
                    ButtonBack.gameObject.SetActive(false);
                });


                //CONFIGURATION DU SCRIPT LEVELINFO
                lvlInfos = go2.GetComponent<LevelInfo>();
                // These values reach LevelManager later, when the button's Edit methods run.
                lvlInfos.iconOff = worldInfos[i].levelsInfos[n].iconOff;
                lvlInfos.iconOn = worldInfos[i].levelsInfos[n].iconOn;
                lvlInfos.idCurrentLvl = n;
                lvlInfos.idCurrentWorld = i;
                lvlInfos.objectToReach = worldInfos[i].levelsInfos[n].objectToReach;

                //LOCK OU UNLOCK SUIVANT LA DIFFICULTE
                if (profileInfos.isEasy)
                {
                    difficulty = 0;
                }
                else
                {
                    difficulty = 1;
                }
                // Saved flags are only ever used to switch lock and done on, so a level with no
                // matching saved world keeps its prefab defaults. infosLevels must have at least
                // as many entries as the world has levels. Each setter also refreshes the button
                // sprite.
                for (int l = 0; l < profileInfos.difficultyData[difficulty].worldData.Count; l++)
                {
                    if (worldInfos[i].worldName == profileInfos.difficultyData[difficulty].worldData[l].worldName)
                    {
                        if (profileInfos.difficultyData[difficulty].worldData[l].infosLevels[j].isLocked)
                            lvlInfos.isLocked = true;
                        if (profileInfos.difficultyData[difficulty].worldData[l].infosLevels[j].isDone)
                            lvlInfos.isDone = true;
                    }
                }

                // j tracks n, the level's index in the saved infosLevels list.
                ++j;
            }
        }
        // Swipe is initialised only after every world exists.
        swipe.GetComponent<Swipe>().Init();


    }

    public void PlayStory()
    {
        int i = Swipe.currentWorld;
        // The camera x is 10.8 * i + 0.2, so world 2 gives 21.8.
        Camera.main.gameObject.transform.position = new Vector3(10.8f * i + 0.2f, 19, -180);
        playStory = true;
        indexStory = 0;
        // tMIN is 0.6 during the story; BTNBack and BTNReplay set it to 0.
        cadreHistoire.GetComponent<UpdateTransition>().tMIN = 0.6f;
        // Shows the story child with only page 0 active and swaps the menu buttons for the story
        // buttons. Every other child of the world object is hidden.
        foreach (Transform child in instantiateWorld[i].transform)
        {
            if(child.gameObject.tag == "Story")
            {
                child.gameObject.SetActive(true);
                ButtonsMenu.SetActive(false);
                ButtonBack.SetActive(false);
                ButtonsStory.SetActive(true);
                int j = 0;
                foreach (Transform bloc in child)
                {
                    if (j == indexStory)
                        bloc.gameObject.SetActive(true);
                    else
                        bloc.gameObject.SetActive(false);
                   
                    ++j;
                }
            }
            else
            {
                 child.gameObject.SetActive(false);
            }
        }
        // The story starts with child 0 of ButtonsStory shown and child 1 hidden; ChangeStory
        // swaps them near the end.
        ButtonsStory.transform.GetChild(0).gameObject.SetActive(true);
        ButtonsStory.transform.GetChild(1).gameObject.SetActive(false);
    }

    public void ChangeStory()
    {

        // Turning child 0 off and then on fires its OnDisable and OnEnable, so anything it sets up
        // there restarts on each page.
        ButtonsStory.transform.GetChild(0).gameObject.SetActive(false);
        ButtonsStory.transform.GetChild(0).gameObject.SetActive(true);
        
        int i = Swipe.currentWorld;
        indexStory++;

        foreach (Transform child in instantiateWorld[i].transform)
        {
            if (child.gameObject.tag == "Story")
            {
                int j = 0;
                foreach (Transform transforms in child)
                {
                    if (j == indexStory)
                        transforms.gameObject.SetActive(true);
                    else
                        transforms.gameObject.SetActive(false);

                    ++j;
                }

                // After the loop, j is the page count. With 5 pages the swap happens when
                // indexStory reaches 3, showing cadreHistoire and child 1 instead of child 0.
                if (indexStory == j-2)
                {
                    cadreHistoire.SetActive(true);
                    ButtonsStory.transform.GetChild(0).gameObject.SetActive(false);
                    ButtonsStory.transform.GetChild(1).gameObject.SetActive(true);
                }
            }
        }
    }

    public void ReloadStory()
    {
        cadreHistoire.SetActive(false);
        // Hides the frame first, then restarts the story from page 0.
        PlayStory();
    }

    public void BTNBack()
    {
        // Makes sure cadreHistoire is active before its UpdateTransition fields are written.
        // BTNReplay sets replaying to true where this sets it to false.
        if (!cadreHistoire.activeSelf)
            cadreHistoire.SetActive(true);
        cadreHistoire.GetComponent<UpdateTransition>().replaying = false;
        cadreHistoire.GetComponent<UpdateTransition>().tMIN = 0;
    }

    public void BTNReplay()
    {
        cadreHistoire.GetComponent<UpdateTransition>().replaying = true;
        cadreHistoire.GetComponent<UpdateTransition>().tMIN = 0;
    }

    public void ExitStory()
    {
        int i = Swipe.currentWorld;
        playStory = false;
        indexStory = 0;
        // Reverses PlayStory. Pages are reset so page 0 is active next time, the story is hidden,
        // the world's other children and the menus are shown, and transitionSwipe is activated.
        foreach (Transform child in instantiateWorld[i].transform)
        {
            if (child.gameObject.tag == "Story")
            {
                ButtonsMenu.SetActive(true);
                ButtonBack.SetActive(true);
                ButtonsStory.SetActive(false);
                cadreHistoire.SetActive(false);
                int j = 0;
                foreach (Transform bloc in child)
                {
                    if (j == indexStory)
                        bloc.gameObject.SetActive(true);
                    else
                        bloc.gameObject.SetActive(false);

                    ++j;
                }
                child.gameObject.SetActive(false);
            }
            else
            {
                child.gameObject.SetActive(true);
            }
        }
        transitionSwipe.SetActive(true);
    }

    //SAUVEGARDE LES INFORMATIONS
    public void Save()
    {

        // Reloads the profile from disk first, so only the lock and done flags of levels found
        // here change. The file is then written back to the same path.
        profileInfos = ProfileData.Load(Application.persistentDataPath + "/Profiles/" +
            Button.transform.GetChild(0).GetComponent<Text>().text +
            ".xml");

        if (profileInfos.isEasy)
        {
            difficulty = 0;
        }
        else
        {
            difficulty = 1;
        }

        for (int i = 0; i < instantiateWorld.Count; ++i)
        {
            foreach (Transform child in instantiateWorld[i].transform)
            {
                if (child.gameObject.tag == "Levels")
                {
                    int j = 0;
                    // j is the level's position in the Levels child, which matches the infosLevels
                    // index that CreateWorlds reads.
                    foreach (Transform level in child)
                    {
                        //SAUVEGARDE DES INFORMATIONS DE LOCKED
                        if (level.GetComponent<LevelInfo>().isLocked == true)
                        {
                            // Lock flags are written both ways, but done is only ever written as
                            // true, so a level saved as finished stays finished.
                            for (int k = 0; k < profileInfos.difficultyData[difficulty].worldData.Count; k++)
                            {
                                if (child.gameObject.name == "Levels" + profileInfos.difficultyData[difficulty].worldData[k].worldName)
                                {
                                    profileInfos.difficultyData[difficulty].worldData[k].infosLevels[j].isLocked = true;
                                }
                            }
                        }
                        else if (level.GetComponent<LevelInfo>().isLocked == false)
                        {
                            for (int k = 0; k < profileInfos.difficultyData[difficulty].worldData.Count; k++)
                            {
                                if (child.gameObject.name == "Levels" + profileInfos.difficultyData[difficulty].worldData[k].worldName)
                                {
                                    profileInfos.difficultyData[difficulty].worldData[k].infosLevels[j].isLocked = false;
                                }
                            }
                        }


                        //SAUVEGARDE DES INFORMATIONS DE DONE
                        if (level.GetComponent<LevelInfo>().isDone)
                        {
                            for (int k = 0; k < profileInfos.difficultyData[difficulty].worldData.Count; k++)
                            {
                                if (child.gameObject.name == "Levels" + profileInfos.difficultyData[difficulty].worldData[k].worldName)
                                {
                                    profileInfos.difficultyData[difficulty].worldData[k].infosLevels[j].isDone = true;
                                }
                            }
                        }





                        ++j;

                    }
                }
            }
        }

        profileInfos.Save(Application.persistentDataPath + "/Profiles/" +
            Button.transform.GetChild(0).GetComponent<Text>().text +
            ".xml");

    }

    /// <summary>
    /// Marks idLevel done, unlocks idLevel + 1 if that level exists, saves, and returns whether
    /// every level of the world is now done. Example with three levels done true, false, false:
    /// UnlockLevel(w, 1) unlocks level 2, which is still not done, so the result is false.
    /// </summary>
    public bool UnlockLevel(int idWorld, int idLevel)
    {
        bool worldDone = true;

        foreach (Transform child in instantiateWorld[idWorld].transform)
        {
            if (child.gameObject.tag == "Levels")
            {
                int j = 0;
                foreach (Transform level in child)
                {
                    if (j == idLevel)
                    {
                        level.GetComponent<LevelInfo>().isDone = true;
                    }
                    if (j == idLevel + 1)
                    {
                        level.GetComponent<LevelInfo>().isLocked = false;
                    }

                    ++j;

                    // This check runs after the isDone write, so the level just finished counts as
                    // done.
                    if (!level.GetComponent<LevelInfo>().isDone)
                        worldDone = false;
                }
            }
        }

        Save();

        return worldDone;

    }


    public void DestroyWorlds()
    {
        //ON DETRUITS TOUS LES LEVELS DU JEU
        foreach (Transform child in transform.parent)
        {
            // Each World-tagged sibling first clears its LevelManager's objects; after that every
            // created world object is destroyed.
            if (child.tag == "World")
                child.GetComponent<LevelManager>().DestroyObjects();
        }

        for (int i = 0; i < instantiateWorld.Count; ++i)
        {
            Destroy(instantiateWorld[i]);
        }
        
    }



}
