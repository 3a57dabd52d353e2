/*
 * Builds small test levels from block descriptions and lets the character plan a route from its
 * start cell to the exit. It then reads the planned moves from a private field by reflection and
 * compares them, joined with spaces, against the expected sequence.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

public class ResolvePathTests
{
    /// <summary>The actions that ResolvePath plans for a level: blocks as "x y Type orientation" (x may be a range a-b).</summary>
    static string Actions(string blocks, (int, int) character, (int, int) end)
    {
        using var play = new Play();
        play.Open("W1_L1");
        // Entries are split on ";" and then on spaces into x, y, type and orientation, and an x of
        // "a-b" expands to one entry per column. For example, "3-4 4 Block 0" gives the range
        // [3,4] and a count of 4-3+1=2, so it yields "3 4 Block 0" and "4 4 Block 0". A single x
        // makes the first and last range values equal, so it yields one entry.
        string[] expanded = blocks.Split(';').Select(b => b.Trim().Split(' ')).SelectMany(b =>
        {
            int[] range = b[0].Split('-').Select(int.Parse).ToArray();
            return Enumerable.Range(range[0], range[range.Length - 1] - range[0] + 1).Select(x => $"{x} {b[1]} {b[2]} {b[3]}");
        }).ToArray();
        // The expanded entries become a level file with the given start and exit, and the
        // completion callback does nothing.
        play.scene.worldManager.worldInfos[0].levelManager.PrepareLevel(LevelTests.LevelFile(play, character, end, expanded), () => { });
        ResolvePath resolve = play.Get<ResolvePath>("Pango");
        resolve.WakeMeUp();
        // The plan exists only after WakeMeUp, so the private list is read after that call.
        var actions = (List<string>)typeof(ResolvePath).GetField("actions", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(resolve);
        return string.Join(" ", actions);
    }

    [Theory]
    [InlineData("0-9 5 Block 0", 3, 4, "Walk Walk Walk Walk")]
    [InlineData("0-1 5 Block 0", 5, 4, "Walk Walk Balance")]
    [InlineData("0-9 5 Block 0; 4 4 Block 0", 6, 4, "Walk Walk Walk Walk Fail")]
    [InlineData("0-9 5 Block 0; 2 4 Stair 3; 3-4 4 Block 0", 4, 3, "Walk Walk Walk_Up Walk Walk")]
    [InlineData("0-9 5 Block 0; 2 4 Stair 3; 2 3 Block 0", 4, 3, "Walk Walk Fail")]
    public void ThePathWalksClimbsBalancesOrFails(string blocks, int exitX, int exitY, string expected)
    {
        Assert.Equal(expected, Actions(blocks, (0, 4), (exitX, exitY)));
    }

    [Fact]
    public void AStairTurnedDownSlides()
    {
        Assert.Equal("Walk Walk Walk Slide Walk Walk", Actions("0-2 4 Block 0; 3 4 Stair 0; 3-9 5 Block 0", (0, 3), (5, 4)));
    }
}
