/*
 * Checks the level map that the profile button builds: which levels show as locked or done, how an
 * existing profile file and one with a foreign world name are read, the drags and arrow that move
 * the camera between the two worlds, going back from a level and leaving with Escape, and the
 * story a finished world plays. Each profile lives at Profiles/Tester.xml under the Play's folder.
 * The tests that edit it save it before clicking ProfileButton, which builds the map from it.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests
{
    static string ProfilePath(Play play) => Path.Combine(play.folder, "Profiles", "Tester.xml");

    [Fact]
    public void TheProfileButtonBuildsTheMapAsTheProfileSays()
    {
        using var play = new Play("Tester", false);
        Assert.True(play.Shown("ProfileMenu"));
        play.Do("click ProfileButton", "wait 0.5");
        Assert.False(play.Shown("ProfileMenu"));
        Assert.Equal(new[] { "W1_L1", "W1_L2" }, new[] { play.Get("LevelsWorld1").transform.GetChild(0).name, play.Get("LevelsWorld1").transform.GetChild(1).name });
        Assert.True(play.Get<Button>("W1_L1").interactable);
        Assert.True(play.Get<LevelInfo>("W1_L2").isLocked);
        Assert.True(play.Get("W1_L2").transform.GetChild(0).gameObject.activeSelf);
        Assert.NotNull(play.Get("W2_L1_Hard"));
        Assert.True(play.Get<LogoInfo>("World1/End").isLocked);
        // Read back after the click, the file holds isEasy false and, in difficultyData[1], the
        // second level of world 1 locked.
        ProfileData made = ProfileData.Load(ProfilePath(play));
        Assert.False(made.isEasy);
        Assert.True(made.difficultyData[1].worldData[0].infosLevels[1].isLocked);

        // An existing profile: its done levels show done, and a world all done unlocks its end logo.
        made.isEasy = true;
        made.difficultyData[0].worldData[1].infosLevels[0].isDone = true;
        made.difficultyData[0].worldData[0].infosLevels[0].isDone = true;
        made.Save(ProfilePath(play));
        // Built again with easy false, the scene still shows W2_L1_Easy, so the isEasy saved in an
        // existing profile wins over the argument.
        play.scene = GameScene.Build("Tester", false);
        // Console output is captured around the click only, and the original writer is restored
        // before the assertions.
        TextWriter console = Console.Out, log = new StringWriter();
        Console.SetOut(log);
        play.Do("click ProfileButton", "wait 0.5");
        Console.SetOut(console);
        // With the first level done and the second not, the end logo stays locked without toggling.
        Assert.DoesNotContain("_bt is now unlock World1", log.ToString());
        Assert.NotNull(play.Get("W2_L1_Easy"));
        Assert.Equal("W2_L1 on", play.Get<Image>("W2_L1_Easy").sprite.name);
        Assert.True(play.Get<LogoInfo>("World1/End").isLocked);
    }

    [Fact]
    public void AProfileWorldWithAnotherNameLeavesTheMapsLevelsAsTheyAre()
    {
        using var play = new Play();
        ProfileData profile = ProfileData.Create(play.scene.worldManager.worldInfos, true);
        // With the first world renamed in the file, the map skips that world's saved data: W1_L1
        // stays not done although the file marks it done.
        profile.difficultyData[0].worldData[0].worldName = "Elsewhere";
        profile.difficultyData[0].worldData[0].infosLevels[0].isDone = true;
        profile.Save(ProfilePath(play));
        play.Do("click ProfileButton", "wait 0.5");
        Assert.False(play.Get<LevelInfo>("W1_L1").isDone);
        Assert.False(play.Get<LevelInfo>("W1_L2").isLocked);
        ProfileData loaded = ProfileData.Load(ProfilePath(play));
        Assert.Equal("Elsewhere", loaded.difficultyData[0].worldData[0].worldName);
        Assert.Equal(2, loaded.difficultyData.Count);
        Assert.Equal(2, loaded.difficultyData[1].worldData.Count);
        Assert.True(loaded.difficultyData[1].worldData[0].infosLevels[1].isLocked);
    }

    [Fact]
    public void DragsMoveBetweenTheWorldsNeverPastEitherEnd()
    {
        using var play = new Play();
        play.Do("click ProfileButton", "wait 0.5");
        Assert.Equal(0.2f, Camera.main.transform.position.x, 2);
        // The camera starts over world 0 at x 0.2; dragging 5 units to the left moves to world 1,
        // which is viewed at x 11.
        play.Do("press 5 19", "move 0 19", "release", "wait 2");
        Assert.Equal(1, Swipe.currentWorld);
        Assert.Equal(11, Camera.main.transform.position.x, 1);
        // On world 1, the last, another left drag changes nothing and a 1-unit right drag is too
        // short; a 5-unit right drag returns to world 0.
        play.Do("press 15 19", "move 10 19", "release", "wait 0.5");
        Assert.Equal(1, Swipe.currentWorld);
        play.Do("press 6 19", "move 7 19", "release", "wait 0.5");
        Assert.Equal(1, Swipe.currentWorld);
        play.Do("press 6 19", "move 11 19", "release", "wait 2");
        Assert.Equal(0, Swipe.currentWorld);
        Assert.Equal(0.2f, Camera.main.transform.position.x, 1);
        // On world 0 a right drag stays put, as no world lies before it.
        play.Do("press 0 19", "move 5 19", "release");
        Assert.Equal(0, Swipe.currentWorld);
    }

    [Fact]
    public void BackReturnsToTheMapAndEscapeToTheProfileMenu()
    {
        using var play = new Play();
        play.Open("W1_L1");
        Assert.False(play.Shown("ButtonsMenu"));
        // The map music is stopped while the level is open and plays again once back on the map.
        Assert.False(play.Get<AudioSource>("Music").isPlaying);
        play.Do("click goBackButton", "wait 1.5");
        Assert.True(play.Shown("Map") && play.Shown("ButtonsMenu") && play.Shown("ButtonBack"));
        Assert.False(play.Shown("Level"));
        Assert.True(play.Get<AudioSource>("Music").isPlaying);
        Assert.Equal(new Vector3(0.2f, 19, -180), Camera.main.transform.position);
        Assert.Equal(6, Camera.main.orthographicSize);

        // Escape removes the map's worlds, so World1 is no longer found; clicking ProfileButton
        // builds them again.
        play.Do("key Escape");
        Assert.Null(play.Get("World1"));
        Assert.True(play.Shown("ProfileMenu"));
        Assert.False(play.Shown("Map"));
        play.Do("click ProfileButton", "wait 0.5");
        Assert.True(play.Shown("W1_L1"));
    }

    [Fact]
    public void AFinishedWorldsLogoPlaysItsStory()
    {
        using var play = new Play();
        WorldManager manager = play.scene.worldManager;
        ProfileData profile = ProfileData.Create(manager.worldInfos, true);
        // Marking every level of world 1 done in difficultyData[0] lets World1/End open the story.
        profile.difficultyData[0].worldData[0].infosLevels.ForEach(l => l.isDone = true);
        profile.Save(ProfilePath(play));
        play.Do("click ProfileButton", "wait 0.5", "click World1/End");
        Assert.True(play.Shown("Story World1(Clone)/Panel 0"));
        Assert.False(play.Shown("LevelsWorld1"));
        Assert.True(play.Shown("ButtonsStory/Next"));
        play.Do("click Next");
        Assert.True(play.Shown("Panel 1"));
        // The frame cadreHistoire stays hidden until the last panel, where Replay takes the place
        // of Next.
        Assert.False(play.Shown("cadreHistoire"));
        play.Do("click Next");
        Assert.True(play.Shown("Panel 2"));
        Assert.True(play.Shown("cadreHistoire") && play.Shown("Replay") && !play.Shown("Next"));

        // Replay closes the frame and starts the story again.
        play.Do("click Replay", "wait 1.2");
        Assert.True(play.Shown("Panel 0"));
        Assert.False(play.Shown("cadreHistoire"));

        // Back closes it and leaves the story: the map and the next-world arrow.
        play.Do("click Next", "click Next", "click Back", "wait 1.2");
        Assert.False(play.Shown("Story World1(Clone)"));
        Assert.True(play.Shown("LevelsWorld1") && play.Shown("ButtonsMenu"));
        Assert.True(play.Shown("transitionSwipe"));
        // The arrow moves to world 1 and hides itself; made visible again and clicked there, it
        // leaves currentWorld at 1.
        play.Do("click transitionSwipe", "wait 2");
        Assert.Equal(1, Swipe.currentWorld);
        Assert.Equal(11, Camera.main.transform.position.x, 1);
        Assert.False(play.Shown("transitionSwipe"));
        play.Get("transitionSwipe").SetActive(true);
        play.Do("click transitionSwipe", "wait 1");
        Assert.Equal(1, Swipe.currentWorld);
    }

    [Fact]
    public void WinningAWorldsLastLevelPlaysItsStory()
    {
        using var play = new Play();
        play.Do("click ProfileButton", "wait 0.5", "press 5 19", "move 0 19", "release", "wait 1");
        play.Do("click W2_L1_Easy", "wait 4");
        // On world 2, the inventory piece at x -1 is dragged to Cell(4, 5), and the press at
        // Cell(9, 3) starts the try; the win opens world 2's story instead of the map menu.
        play.Drag(-1, -140, -5, -115);
        play.Do("wait 0.5", "press 45 -95", "release", "wait 10");
        Assert.True(play.Shown("Story World2(Clone)/Panel 0"));
        Assert.True(play.Shown("ButtonsStory"));
        Assert.False(play.Shown("ButtonsMenu"));
    }
}
