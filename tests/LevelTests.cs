/*
 * Checks how levels are built: a level button fills the grid, inventory, floor and camera from its
 * file; a second world's level is opened from the map or through EditNewLevelManager; grid cells
 * and world positions convert both ways; and each block takes a sprite and angle from its empty
 * sides. LevelFile writes the XML a level is read from into the Play's folder. Tiles loads such a
 * file straight through PrepareLevel and returns each grid child's sprite name and z angle, keyed
 * by its cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>Writes a level file; blocks as "x y Type orientation", pieces as "name quantity orientation".</summary>
    public static string LevelFile(Play play, (int x, int y) character, (int x, int y) end, string[] blocks, params string[] pieces)
    {
        string Pos(string tag, int x, int y) => $"<{tag}><x>{x}</x><y>{y}</y></{tag}>";
        // Each block string is split on single spaces, so "2 2 Block 0" becomes position x 2, y 2,
        // type Block and orientation 0, and a non-integer coordinate makes int.Parse throw. Piece
        // strings give name, quantity and orientation in the same way.
        string xml = "<LevelData>" + Pos("positionCharacter", character.x, character.y) + Pos("positionEnd", end.x, end.y) + "<blocks>"
            + string.Concat(blocks.Select(b => b.Split(' ')).Select(b => "<BlockData>" + Pos("position", int.Parse(b[0]), int.Parse(b[1]))
                + $"<type>{b[2]}</type><orientation>{b[3]}</orientation></BlockData>"))
            + "</blocks><inventory>" + string.Concat(pieces.Select(p => p.Split(' ')).Select(p =>
                $"<InventoryItem><gameObjectName>{p[0]}</gameObjectName><quantity>{p[1]}</quantity><orientation>{p[2]}</orientation></InventoryItem>"))
            + "</inventory></LevelData>";
        Directory.CreateDirectory(play.folder);
        // A new GUID in the name gives every written level a file of its own.
        string path = Path.Combine(play.folder, "level" + Guid.NewGuid().ToString("N") + ".xml");
        File.WriteAllText(path, xml);
        return path;
    }

    [Fact]
    public void ALevelButtonOpensItsLevelFromItsFile()
    {
        using var play = new Play();
        play.Open("W1_L1");

        // Each block is named "Block x_y" and placed at Play.Cell(x, y), so (2, 5) is at (-45 +
        // 20, -65 - 50) = (-25, -115, 0).
        Assert.Equal(8, play.Get("Grid").transform.childCount);
        Assert.Equal(Play.Cell(2, 5), play.At("Block 2_5"));
        Assert.Equal("Sheet1 2", play.Get<SpriteRenderer>("Block 2_5").sprite.name);
        Assert.Equal(90, play.Get("Block 0_5").transform.eulerAngles.z, 2);
        Assert.Equal(new Vector3(-65, -140, -5), play.At("MargingLeft(Clone)"));
        Assert.Equal(new Vector3(65, -140, -5), play.At("MargingRight(Clone)"));
        Assert.Equal(Play.Cell(9, 4), play.At("Objectif"));
        Assert.True(Vector3.Distance(new Vector3(-10, -140, -1), play.At("Blockx2(Clone)")) < 0.2f);
        Assert.True(Vector3.Distance(new Vector3(-1, -140, -1), play.At("Blockx1(Clone)")) < 0.2f);
        // Cell(0, 4.5) is at y -110, halfway between rows 4 and 5.
        Assert.Equal(Play.Cell(0, 4.5f), play.At("Pango"));
        Assert.Equal("Static_1", play.Get<Animator>("Body").state);
        Assert.Equal(10, play.Get("Floor").transform.childCount);
        Assert.Equal(Play.Cell(9, 6), play.At("Floor 9"));
        Assert.Equal(0.35f, play.Get<SpriteRenderer>("Floor 9").color.g, 2);
        Assert.Equal(0.3f, play.Get<SpriteRenderer>("Inventory").color.r, 2);
        Assert.True(play.Shown("goBackButton"));
        Assert.False(play.Shown("Map"));
        Assert.Equal(new Vector3(0, -100, -180), Camera.main.transform.position);
        Assert.Equal(60, Camera.main.orthographicSize);

        // A multiDifficulty level of another world replaces the first one's objects.
        play.Do("click goBackButton", "wait 1.5", "click W2_L1_Easy", "wait 4");
        // The count is 18, not 8 + 18: opening this level from its button removed world 1's
        // blocks, unlike EditNewLevelManager below.
        Assert.Equal(18, play.Get("Grid").transform.childCount);
        Assert.Equal("Sheet2 5", play.Get<SpriteRenderer>("Block 0_5").sprite.name);
        Assert.Null(play.Get("Blockx1(Clone)"));
        Assert.Equal(270, play.Get("Blockx2(Clone)").transform.eulerAngles.z, 2);
    }

    [Fact]
    public void EditNewLevelManagerKeepsOtherWorldsObjectsAndTheCameraSize()
    {
        using var play = new Play();
        play.Open("W1_L1");
        play.Do("click goBackButton", "wait 1.5");
        Vector3 fadeScale = Camera.main.transform.GetChild(0).localScale;
        // Called directly rather than through a click, it loads world 2's level on top of world
        // 1's blocks and leaves the camera at the map's size of 6.
        play.Get<LevelInfo>("W2_L1_Easy").EditNewLevelManager();
        play.Do("wait 4");
        // World 1's blocks stay beside world 2's.
        Assert.Equal(8 + 18, play.Get("Grid").transform.childCount);
        Assert.Equal(6, Camera.main.orthographicSize);
        Assert.True(play.Shown("goBackButton"));
        // Going back leaves the camera's child at its scale, as nothing multiplied it.
        play.Do("click goBackButton", "wait 1.5");
        Assert.Equal(fadeScale, Camera.main.transform.GetChild(0).localScale);
    }

    [Fact]
    public void CoordinatesGoBothWays()
    {
        using var play = new Play();
        GridManager grid = play.scene.worldManager.grid;
        // It uses the same mapping as Play.Cell: (0.5, 1.5) gives x -45 + 5 = -40 and y -65 - 15 =
        // -80.
        Assert.Equal(new Vector3(-40, -80, 0), grid.CoordinateToWorldPosition(new Vector2(0.5f, 1.5f)));
        // Going the other way, (-16, -82) lies 2.9 columns and 1.7 rows from Cell(0, 0) and comes
        // out as (3, 2); z plays no part.
        Assert.Equal(new Vector2(3, 2), grid.WorldPositionToCoordinate(new Vector3(-16, -82, -1)));
        Assert.True(grid.isInGrid(Play.Cell(9, 5)));
        Assert.False(grid.isInGrid(Play.Cell(10, 5)));
        Assert.False(grid.isInGrid(Play.Cell(0, 6)));
        Assert.True(grid.isInInventory(new Vector3(0, -140, 0), Vector3.one, 1));
        Assert.False(grid.isInInventory(new Vector3(0, -110, 0), Vector3.one, 1));
    }

    /// <summary>
    /// Clicks ProfileButton so the world managers exist, sets the first world's level manager to
    /// the given sheet and loads a written level. "Block 2_2".Substring(6) gives the key "2_2", and
    /// ToDictionary throws if two blocks share a cell.
    /// </summary>
    static Dictionary<string, (string sprite, float angle)> Tiles(Play play, string sheet)
    {
        play.Do("click ProfileButton", "wait 0.5");
        LevelManager level = play.scene.worldManager.worldInfos[0].levelManager;
        level.spriteSheetName = sheet;
        level.PrepareLevel(LevelFile(play, (0, 4), (9, 4), new[]
        {
            "2 2 Block 0", "1 2 Block 0", "3 2 Block 0", "2 1 Block 0", "2 3 Block 0",
            "6 3 Block 0", "6 4 Block 0", "6 5 Block 0",
            "8 4 Block 0", "9 4 Block 0", "8 5 Block 0", "9 5 Block 0",
            "4 0 Start 0", "0 0 End 0", "8 1 Block 0",
        }), () => { });
        return play.Get("Grid").transform.Cast<Transform>().ToDictionary(t => t.name.Substring(6),
            t => (t.GetComponent<SpriteRenderer>().sprite.name, t.eulerAngles.z));
    }

    [Fact]
    public void BlocksAreRetiledByTheirEmptySides()
    {
        using var play = new Play();
        // With Sheet1 the sprite index follows the count of empty sides: 1 for none, 5 for one, 2
        // for a corner, 4 for two opposite sides, 3 for three and 6 for four, while the z angle
        // sets which way the shape faces.
        var tiles = Tiles(play, "Sheet1");
        Assert.Equal(("Sheet1 1", 0f), tiles["2_2"]);   // none empty
        Assert.Equal(("Sheet1 3", 180f), tiles["2_3"]); // three empty, y - 1 full
        Assert.Equal(("Sheet1 3", 90f), tiles["1_2"]);  // three empty, x + 1 full
        Assert.Equal(("Sheet1 3", 270f), tiles["3_2"]); // three empty, x - 1 full
        Assert.Equal(("Sheet1 4", 90f), tiles["6_4"]);  // two opposite
        Assert.Equal(("Sheet1 4", 90f), tiles["6_5"]);  // the bottom row's border is no empty side
        Assert.Equal(("Sheet1 2", 0f), tiles["9_4"]);   // corner
        Assert.Equal(("Sheet1 2", 90f), tiles["8_4"]);
        Assert.Equal(("Sheet1 5", 180f), tiles["8_5"]); // one empty side, x - 1
        Assert.Equal(("Sheet1 6", 0f), tiles["8_1"]);   // four empty
        Assert.Equal(("Sheet1 7", 0f), tiles["4_0"]);   // a start block
        Assert.Equal(("end", 0f), tiles["0_0"]);        // an end block keeps its sprite
    }

    [Fact]
    public void ALevelWithNoKnownSpriteSheetKeepsInitTypesSprites()
    {
        using var play = new Play();
        // A sheet name that matches no sheet leaves each block with its type's own sprite.
        var tiles = Tiles(play, "Missing");
        Assert.Equal("block", tiles["2_2"].sprite);
        Assert.Equal("start", tiles["4_0"].sprite);
        Assert.Equal("end", tiles["0_0"].sprite);
    }
}
