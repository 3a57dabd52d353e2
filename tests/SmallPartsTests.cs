/*
 * Exercises several small components through the Play harness: the character's idle cycle until a
 * press wakes it, a carousel that picks a block from its rotation, locking and unlocking buttons,
 * a background moved to another sorting layer, and the level manager clearing the inventory.
 * Objects are built by hand with Make, and private arrays are filled by reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SmallPartsTests
{
    /// <summary>
    /// Creates an empty named object under the given parent, or at the scene root when the parent
    /// is null.
    /// </summary>
    static GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    [Fact]
    public void TheCharacterIdlesInTurnUntilWoken()
    {
        using var play = new Play();
        play.Open("W1_L1");
        Animator body = play.Get<Animator>("Body");
        AudioSource voice = play.Get<AudioSource>("Pango");
        // Takes six samples, each five seconds apart, of the body's animation state plus the voice
        // clip's name. The expected values show the clip staying set after its state ends, so a
        // later state can still show the earlier clip's name.
        var seen = Enumerable.Range(0, 6).Select(_ =>
        {
            play.Do("wait 5");
            return body.state + (voice.clip == null ? "" : " " + voice.clip.name);
        }).ToArray();
        Assert.Equal(new[] { "Static_1", "Static_2 brasCroises", "Static_1 brasCroises", "Static_3 coucou", "Static_1 coucou", "Static_4 montreDoigt" }, seen);
        // A press and release at this point must interrupt the idle cycle, leaving the body
        // walking with no animation switch pending.
        play.Do("press 45 -105", "release", "wait 1");
        Assert.Equal("Walk", body.state);
        Assert.False(play.Get<PangoAnims>("Pango").switchAnim);
    }

    [Fact]
    public void TheCarouselFollowsItsRotation()
    {
        using var play = new Play();
        GameObject wheel = Make("Carousel");
        PlaceBlocks carousel = wheel.AddComponent<PlaceBlocks>();
        // The fifteen quads lie one unit apart on x, so a block's x position shows which quad it
        // was placed on.
        GameObject[] quads = Enumerable.Range(0, 15).Select(i => Make("Quad " + i)).ToArray();
        for (int i = 0; i < 15; i++)
            quads[i].transform.position = new Vector3(i, 0, 0);
        GameObject[] blocks = Enumerable.Range(0, 6).Select(i => Make("Block " + i)).ToArray();
        typeof(PlaceBlocks).GetField("quads", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(carousel, quads);
        typeof(PlaceBlocks).GetField("blocks", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(carousel, blocks);

        // Sets only the z rotation and then waits briefly so the component can update before the
        // selected pack is read.
        int Turn(float angle)
        {
            wheel.transform.eulerAngles = new Vector3(0, 0, angle);
            play.Do("wait 0.03");
            return carousel.ReturnPack();
        }
        Assert.Equal(3, Turn(50));          // 48 degrees: quad 13
        Assert.Equal(new Vector3(13, 0, 0), blocks[3].transform.position);
        Assert.Equal(new Vector3(11, 0, 0), blocks[1].transform.position);
        Assert.Equal(4, Turn(20));          // 24 degrees: quad 14
        Assert.Equal(5, Turn(359));         // 0: quad 0, across the wrap
        Assert.Equal(new Vector3(1, 0, 0), blocks[0].transform.position);
        // Turning back to a smaller angle gives 4 again, so the result follows the present angle
        // rather than counting turns.
        Assert.Equal(4, Turn(30));          // back to quad 14
    }

    [Fact]
    public void LockButtonUnlockLevelAndSortingLayerBackground()
    {
        using var play = new Play();
        GameObject locker = Make("Locker");
        locker.AddComponent<LockButton>().buttonToLock = Make("Locked").AddComponent<Button>().gameObject;

        GameObject next = Make("Next level");
        Make("A", next.transform);
        Make("B", next.transform);
        GameObject unlock = Make("Unlocker");
        unlock.AddComponent<BoxCollider2D>();
        unlock.AddComponent<UnlockLevel>().nextLevel = next;
        unlock.transform.position = new Vector3(3, 19, 0);

        GameObject background = Make("Background");
        Make("Far", background.transform).AddComponent<MeshRenderer>();
        Make("Farther", background.transform).AddComponent<MeshRenderer>();
        background.AddComponent<SortingLayerBackground>();

        // This press lands at x 0, away from the unlocker's collider at x 3, yet afterwards the
        // locked button is not interactable, child A is shown and both background renderers are on
        // the VeryBackGround layer.
        play.Do("press 0 19", "release");
        Assert.False(play.Get<Button>("Locked").interactable);
        Assert.True(play.Shown("A"));
        Assert.All(background.GetComponentsInChildren<MeshRenderer>(), r => Assert.Equal("VeryBackGround", r.sortingLayerName));
        // Pressing on the unlocker's collider must hide both children of the next level.
        play.Do("press 3 19", "release");
        Assert.False(play.Shown("A") || play.Shown("B"));
    }

    [Fact]
    public void TheLevelManagerDisablesAndDestroysOnlyTheInventory()
    {
        using var play = new Play();
        play.Open("W1_L1");
        LevelManager level = play.scene.worldManager.worldInfos[0].levelManager;
        // Every MonoBehaviour on each direct child of Inventory is expected to be disabled.
        level.DisableBlocksScript();
        foreach (Transform piece in play.Get("Inventory").transform)
            Assert.All(piece.GetComponents<MonoBehaviour>(), b => Assert.False(b.enabled));
        level.DestroyOnlyInventory();
        // Unity's Destroy takes effect only at the end of the frame, so the test waits before
        // counting the remaining children.
        play.Do("wait 0.1");
        Assert.Equal(0, play.Get("Inventory").transform.childCount);
        // The grid's eight children and the goal object must survive, showing that only the
        // inventory was cleared.
        Assert.Equal(8, play.Get("Grid").transform.childCount);
        Assert.NotNull(play.Get("Objectif"));
    }
}
