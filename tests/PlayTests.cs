/*
 * Plays W1_L1 and W1_L2 through dragged pieces and presses: where a piece lands or falls on the
 * grid, which placements CheckPosition refuses, a failed try that resets the character, a win that
 * updates and saves the profile, and a climb. Positions are world units that match Play.Cell, so x
 * = -45 + 10 * column and y = -65 - 10 * row. Pressing (45, -105) presses Cell(9, 4), the goal's
 * cell in W1_L1, and starts a try.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PlayTests
{
    static GameMode.States State => GameMode.instance.state;

    [Fact]
    public void PiecesDraggedOntoTheGridDoWhatTheirPlacementSays()
    {
        using var play = new Play();
        play.Open("W1_L1");
        LevelMap map = LevelMap.instance;
        PuzzlePieceDrag single = play.Get<PuzzlePieceDrag>("Blockx1(Clone)");

        // Resting on the bottom row: it stays on its cell.
        play.Drag(-10, -140, -5, -115);
        play.Do("wait 0.5");
        Assert.Equal(Play.Cell(4, 5), play.At("Blockx2(Clone)"));
        Assert.NotNull(map.GetBlockAt(3, 5));

        // Over the entry: still held.
        play.Drag(-1, -140, -45, -105);
        play.Do("wait 0.5");
        Assert.Equal(PuzzlePieceDrag.Estatut.Draging, single.statu);
        Assert.Null(map.GetBlockAt(0, 4));

        // Dropped with nothing under it: it falls until the other piece holds it.
        play.Do("move -15 -75", "press -15 -75", "release");
        Assert.Equal(GameMode.States.Gravity, State);
        play.Do("wait 0.5");
        Assert.Equal(GameMode.States.Preparation, State);
        Assert.Equal(Play.Cell(3, 4), single.transform.position);
        Assert.Same(single.transform.GetChild(0).GetComponent<PuzzlePieceProperty>(), map.GetBlockAt(3, 4));

        // Taken off the grid and dropped below it: back to the inventory row, and what it held falls.
        play.Drag(-5, -115, 20, -140);
        play.Do("wait 2");
        Assert.True(Vector3.Distance(new Vector3(20, -140, -1), play.At("Blockx2(Clone)")) < 0.2f);
        Assert.Null(map.GetBlockAt(4, 5));
        Assert.Equal(Play.Cell(3, 5), single.transform.position);

        // Over a block of the level: no-no, and back to its inventory slot.
        play.Drag(-15, -115, -35, -115);
        Assert.Equal("nopnop", play.Get<AudioSource>("Pango").clip.name);
        play.Do("wait 2");
        Assert.True(Vector3.Distance(new Vector3(-1, -140, -1), single.transform.position) < 0.2f);
        Assert.Null(map.GetBlockAt(3, 5));
    }

    [Fact]
    public void APieceBadlyPlacedIsRefused()
    {
        using var play = new Play();
        play.Open("W1_L1");
        PuzzlePiecePropertyMain pair = play.Get<PuzzlePiecePropertyMain>("Blockx2(Clone)");
        Assert.Equal(PuzzlePiecePropertyMain.PiecePlacement.BadPlacement, pair.CheckPosition(0, 1)); // a block off the grid
        Assert.Equal(PuzzlePiecePropertyMain.PiecePlacement.BadPlacement, pair.CheckPosition(6, 5)); // on the level's blocks
        Assert.Equal(PuzzlePiecePropertyMain.PiecePlacement.InGame, pair.CheckPosition(9, 4));       // over the goal
        // CheckPosition takes the pair's own cell. At (4, 2) it reports GravityFailed but still
        // records the first child at (3, 2), so RemoveFromMap clears that before the last check,
        // at (4, 5) on the bottom row, returns Droped.
        Assert.Equal(PuzzlePiecePropertyMain.PiecePlacement.GravityFailed, pair.CheckPosition(4, 2));
        Assert.Same(pair.transform.GetChild(0).GetComponent<PuzzlePieceProperty>(), LevelMap.instance.GetBlockAt(3, 2));
        pair.RemoveFromMap();
        Assert.Null(LevelMap.instance.GetBlockAt(3, 2));
        Assert.Equal(PuzzlePiecePropertyMain.PiecePlacement.Droped, pair.CheckPosition(4, 5));
    }

    [Fact]
    public void AFailedTryPutsTheCharacterBackAtTheEntry()
    {
        using var play = new Play();
        play.Open("W1_L1");
        // With only the single piece at Cell(3, 5), the try fails: the character walks, then
        // balances near Cell(3.5, 4.5) while the defeat sound plays, and it is back at the entry
        // in Preparation once the next three seconds have passed.
        play.Drag(-1, -140, -15, -115);
        play.Do("wait 0.5", "press 45 -105", "release", "wait 0.5");
        Assert.Equal(GameMode.States.Resolve, State);
        Assert.Equal("Walk", play.Get<Animator>("Body").state);
        play.Do("wait 3");
        Assert.Equal("Balance", play.Get<Animator>("Body").state);
        Assert.True(Vector3.Distance(Play.Cell(3.5f, 4.5f), play.At("Pango")) < 1);
        Assert.True(play.Get<AudioSource>("Defeat").isPlaying);
        Assert.False(play.Get<AudioSource>("LevelMusic").isPlaying);
        play.Do("wait 3");
        Assert.Equal(Play.Cell(0, 4.5f), play.At("Pango"));
        Assert.Equal(GameMode.States.Preparation, State);
        Assert.Equal(Play.Cell(3, 5), play.At("Blockx1(Clone)"));
        Assert.True(play.Get<AudioSource>("LevelMusic").isPlaying);
    }

    [Fact]
    public void AWinMarksTheLevelDoneUnlocksTheNextAndSavesTheProfile()
    {
        using var play = new Play();
        play.Open("W1_L1");
        // With the pair at Cell(4, 5) the try wins: five seconds later the character is exiting,
        // and three more seconds bring back the map with W1_L1 done and W1_L2 unlocked.
        play.Drag(-10, -140, -5, -115);
        play.Do("wait 0.5", "press 45 -105", "release", "wait 5");
        Assert.Equal(GameMode.States.FinishAnimation, State);
        Assert.True(play.Get<PangoEnter>("Pango").isExiting);
        Assert.True(play.Get<AudioSource>("Victory").isPlaying);
        Assert.Equal("objectif", play.Get<AudioSource>("Pango").clip.name);
        play.Do("wait 3");
        Assert.True(play.Shown("Map") && play.Shown("ButtonsMenu") && play.Shown("ButtonBack"));
        Assert.True(play.Get<AudioSource>("Music").isPlaying);
        Assert.Equal("W1_L1 on", play.Get<UnityEngine.UI.Image>("W1_L1").sprite.name);
        Assert.True(play.Get<UnityEngine.UI.Button>("W1_L2").interactable);
        ProfileData saved = ProfileData.Load(Path.Combine(play.folder, "Profiles", "Tester.xml"));
        Assert.True(saved.difficultyData[0].worldData[0].infosLevels[0].isDone);
        Assert.False(saved.difficultyData[0].worldData[0].infosLevels[1].isLocked);

        // A scene rebuilt with easy false still reads W1_L1 as done from the saved easy profile,
        // which shows that the win was written to disk.
        play.scene = GameScene.Build("Tester", false);
        play.Do("click ProfileButton", "wait 0.5");
        Assert.True(play.Get<LevelInfo>("W1_L1").isDone);
        Assert.False(play.Get<LevelInfo>("W1_L2").isLocked);
    }

    [Fact]
    public void TheStairLetsTheCharacterClimbToTheGoal()
    {
        using var play = new Play();
        ProfileData profile = ProfileData.Create(play.scene.worldManager.worldInfos, true);
        // The second level is unlocked in the file first, so Open can click its button.
        profile.difficultyData[0].worldData[0].infosLevels[1].isLocked = false;
        profile.Save(Path.Combine(play.folder, "Profiles", "Tester.xml"));
        play.Open("W1_L2");
        // With the pair at Cell(4, 4), the character is still walking 1.5 seconds after the press,
        // climbs tilted 45 degrees by 1.8 seconds, and has finished the level twelve seconds
        // later.
        play.Drag(-10, -140, -5, -105);
        play.Do("wait 0.5", "press 45 -95", "release", "wait 1.5");
        Assert.Equal("Walk", play.Get<Animator>("Body").state);
        play.Do("wait 0.3");
        Assert.Equal("Climb", play.Get<Animator>("Body").state);
        Assert.Equal(45, play.Get("Pango").transform.eulerAngles.z, 2);
        play.Do("wait 12");
        Assert.True(play.Get<LevelInfo>("W1_L2").isDone);
    }
}
