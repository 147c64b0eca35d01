/*
 * Runs the game's two demo scenes, each in a fresh player process through Game.Play, and checks
 * the text that show and tap commands print. Output index i holds what command i printed, with
 * o[0] what the start printed, so each o[...] below counts commands from one. Indices and Size
 * pull the slot data indices and the content height out of that text with regular expressions. The
 * touch test then follows a selection as cameras are added and removed and layers and auto-select
 * are switched.
 */
using System.Text.RegularExpressions;

namespace CannonShot.Tests;

/// <summary>The parts made for other code: the endless grid and the EasyTouch samples.</summary>
public class DemoTests
{
    private const string Content = "ScrollView/Viewport/Content";
    private const string Amount = "call " + Content + " InfinityGridLayoutGroupRank.SetAmount ";

    /// <summary>The data index each shown slot holds, top to bottom.</summary>
    private static string Indices(string shown) => string.Join(",", Regex.Matches(shown, "Slot\\d \"(\\d+)\"").Select(m => m.Groups[1].Value));

    /// <summary>
    /// Returns the height from a Content line whose size has width 100. With no such line it
    /// returns an empty string, so a changed width fails the assertion instead of throwing.
    /// </summary>
    private static string Size(string shown) => Regex.Match(shown, @"Content pos=\S+ \S+ \S+ size=\(100, (\d+)\)").Groups[1].Value;

    [Fact]
    public void TheGridShowsTheFirstSlotsAndShrinksByTheUnusedRows()
    {
        string[] o = new Game().Play("scene RankDemo", "show " + Content, "wait 0.1", Amount + "7", "wait 0.1", "show " + Content,
            Amount + "30", "wait 0.1", "show " + Content);
        // Before any amount is set the content is 540 high. Seven items shrink it to 430, and
        // thirty bring it back to 540 with ten slots shown.
        Assert.Equal("540", Size(o[2]));
        Assert.Equal("0,1,2,3,4,5,6", Indices(o[6]));
        Assert.Equal("430", Size(o[6]));
        Assert.Equal("0,1,2,3,4,5,6,7,8,9", Indices(o[9]));
        Assert.Equal("540", Size(o[9]));
    }

    [Fact]
    public void ScrollingRecyclesRowsWithTheNextIndicesAndBringsThemBack()
    {
        string[] o = new Game().Play("scene RankDemo", "wait 0.1", Amount + "11", "wait 0.1", "scroll ScrollView 0 50", "show " + Content,
            "scroll ScrollView 0 120", "show " + Content, "scroll ScrollView 0 0", "show " + Content, Amount + "11", "wait 0.1", "show " + Content);
        Assert.Equal("0,1,2,3,4,5,6,7,8,9", Indices(o[6]));
        // Scrolling to 120 recycles the top rows: nine slots hold indices 2 to 10, Slot0 now
        // carries 10 at y -430, and the height is 650, which is 110 more than with ten items.
        Assert.Equal("2,3,4,5,6,7,8,9,10", Indices(o[8]));
        Assert.Equal("650", Size(o[8]));
        Assert.Contains("Slot0 \"10\" pos=(0, -430, 0)", o[8]);
        Assert.Equal("0,1,2,3,4,5,6,7,8,9", Indices(o[10]));
        Assert.Equal("540", Size(o[10]));
        // Setting the same amount of 11 again puts Slot0 back at index 0 at the top.
        Assert.Contains("Slot0 \"0\" pos=(0, 0, 0)", o[13]);
    }

    [Fact]
    public void TapsSelectCubesOnPickableLayersSeenByAKeptCamera()
    {
        const string Red = "Cube color=(1, 0, 0, 1)";
        const string Blue = "Cube color=(0.24, 0.56, 0.79, 1)";
        string[] o = new Game().Play("scene EasyTouchDemo", "tap Layer8/Cube", "show Layer8", "tap Layer9/Cube",
            "call MultiCameraUI MultiCameraUI.AddCamera2 true", "tap Layer9/Cube", "show Layer8", "show Layer9",
            "call MultiCameraUI MultiCameraUI.AddCamera2 false", "tap Layer9/Cube", "call MultiCameraUI MultiCameraUI.AddCamera3 true",
            "call MultiCameraUI MultiCameraUI.AddCamera3 true", "tap Layer10/Sphere", "tap CubeSelect", "call MultiLayerUI MultiLayerUI.Layer1 false",
            "tap Layer8/Cube", "call MultiLayerUI MultiLayerUI.Layer1 true", "tap Layer8/Cube", "call MultiLayerUI MultiLayerUI.SetAutoSelect false",
            "tap Layer10/Cube", "show Layer10",
            "call MultiLayerUI MultiLayerUI.SetAutoSelect true", "scene EasyTouchDemo", "tap Layer8/Cube");
        // Only Main Camera takes part here, so the Layer9 cube stays unpicked until AddCamera2
        // adds cam2. Picking it then turns the earlier Layer8 cube from red back to blue.
        Assert.Equal("tap Layer8/Cube\ntap picked Cube, cameras: Main Camera", o[2]);
        Assert.Contains(Red, o[3]);
        Assert.Contains("tap picked nothing", o[4]);
        Assert.Equal("tap Layer9/Cube\ntap picked Cube, cameras: Main Camera, cam2", o[6]);
        Assert.Contains(Blue, o[7]);
        Assert.Contains(Red, o[8]);
        Assert.Equal("tap Layer9/Cube\ntap picked nothing, cameras: Main Camera", o[10]);
        // AddCamera3 runs twice, yet cam3 is listed once. With Layer1 off the Layer8 cube cannot
        // be picked, and with auto-select off a tapped Layer10 cube stays blue.
        Assert.Equal("tap Layer10/Sphere\ntap picked Sphere, cameras: Main Camera, cam3", o[13]);
        Assert.Contains("tap picked nothing", o[14]);
        Assert.Contains("tap picked nothing", o[16]);
        Assert.Contains("tap picked Cube", o[18]);
        Assert.Contains("tap picked nothing", o[20]);
        Assert.Contains(Blue, o[21]);
        // Reloading the scene leaves only Main Camera again.
        Assert.Equal("tap Layer8/Cube\ntap picked Cube, cameras: Main Camera", o[24]);
    }
}
