/*
 * Checks how level props act on a fired ball, how the key is taken, and how effects and aim dots
 * behave, using the hit, leave, drag and show commands. Field reads a vector such as pos, v or rot
 * from the last line a show printed. The tests compare those numbers across commands, so each
 * assertion traces a motion rather than one exact frame. Props are reached through the Level path
 * under the loaded level-1 prefab, and the aim tests turn that path into the level-4 one.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using static CannonShot.Tests.Game;
using static CannonShot.Tests.PlayTests;

namespace CannonShot.Tests;

/// <summary>Level props, the key pickup, effects and the aim lines.</summary>
public class PropsTests
{
    /// <summary>
    /// Replace("1", "4") on this path gives GameCol/Guan/Lv4(Clone)/, since Lv1 holds its only 1.
    /// </summary>
    private const string Level = "GameCol/Guan/Lv1(Clone)/";

    /// <summary>The numbers of a "name=(x, y, z)" field of the last object a show printed.</summary>
    private static float[] Field(string shown, string name)
    {
        // A show prints one object per line, so the last non-empty line belongs to the object
        // printed last.
        string line = shown.TrimEnd().Split('\n')[^1];
        var match = Regex.Match(line, name + @"=\(([^)]*)\)");
        // Numbers are parsed with the invariant culture to match the printed dots. A missing field
        // yields (0, 0, 0).
        return match.Success ? match.Groups[1].Value.Split(", ").Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray() : [0, 0, 0];
    }

    [Fact]
    public void AFanPushesTheBallAlongItsRightUntilItLeaves()
    {
        string[] o = At(1).Play(Start, FireDown, FireUp, "hit " + Level + "Feng", "wait 0.1", "show Ball", "leave " + Level + "Feng",
            "show Ball", "wait 0.5", "show Ball");
        // Inside the fan the ball's x speed is about 10. Half a second after it leaves, the x
        // speed is unchanged.
        Assert.InRange(Field(o[6], "v")[0], 8, 12);
        float left = Field(o[8], "v")[0];
        Assert.Equal(left, Field(o[10], "v")[0]);
    }

    [Fact]
    public void ATeleporterSendsTheBallOutOfTheExitAtTheSameSpeedTurnedByItsEntry()
    {
        string[] o = At(1).Play(Start, FireDown, FireUp, "wait 0.1", "show Ball", "hit " + Level + "Tp", "show Ball");
        float[] before = Field(o[5], "v");
        float[] after = Field(o[7], "v");
        float[] at = Field(o[7], "pos");
        Assert.Equal(4, at[0]);
        Assert.InRange(at[1], -4.1f, -3.9f);
        // The ball comes out at the exit (4, about -4) with its fall turned sideways. Falling at
        // vy -5, for example, it leaves with vx about 5 and vy near 0.
        Assert.InRange(after[0] + before[1], -0.25f, 0.25f);
        Assert.InRange(after[1], -0.1f, 0.1f);
    }

    [Fact]
    public void ABouncyBedSpeedsTheBallAsItLeavesAndItsSliderMovesIt()
    {
        string[] o = At(1).Play(Start, FireDown, FireUp, "hit " + Level + "TanChuang/Collider", "show Ball", "leave " + Level + "TanChuang/Collider",
            "show Ball", "show " + Level + "TanChuang/Spring", "hit " + Level + "SelfRotate", "drag " + Level + "Slider 0.8",
            "show " + Level + "TanChuang", "show " + Level + "yuan", "mouseup", "show " + Level + "yuan");
        Assert.Contains("[sound] 3 pitch 1", o[4]);
        Assert.Contains("[sdk] vibrate 10", o[4]);
        // Leaving the bed multiplies the vertical speed by about 1.4 to 1.5. Dragging the slider
        // to 0.8 puts the bed at x 1.8 and shows yuan there, and yuan hides again on mouse up.
        Assert.InRange(Field(o[7], "v")[1] / Field(o[5], "v")[1], 1.4f, 1.5f);
        Assert.Contains("anim=dianzi", o[8]);
        Assert.Contains("[sound] 4 pitch 1", o[9]);
        Assert.Contains("TanChuang pos=(1.8, -8, 0)", o[11]);
        Assert.Contains("yuan pos=(1.8, -8, 0.5)", o[12]);
        Assert.Equal("show " + Level + "yuan", o[14]);
    }

    [Fact]
    public void TurningAndMovingPropsFollowTheirRules()
    {
        // Holding RotateBtn for 2 s turns Rotator to 269–270 degrees, and it then stays there. The
        // ten samples one second apart show SelfRotate stepping 330 mod 360 each second, for
        // example 0 then 330. GoBackRotate swings between 300 and 0 and rests on an end in at
        // least six samples. GoBackMove moves between x -4 and -2, and RoAround is back at its
        // start after six seconds with a peak near the third.
        var commands = new List<string> { "call " + Level + "RotateBtn CannonShot_RotateObjCol.PointDown", "wait 2", "call " + Level + "RotateBtn CannonShot_RotateObjCol.PointUp" };
        for (int second = 0; second < 10; second++)
        {
            commands.AddRange(["show " + Level + "Rotator", "show " + Level + "SelfRotate", "show " + Level + "GoBackRotate",
                "show " + Level + "GoBackMove", "show " + Level + "RoAround", "wait 1"]);
        }
        string[] o = At(1).Play([.. commands, "show " + Level + "RotateBtn"]);
        // Collects one axis of a field from each show of that prop in command order, so index k is
        // the sample k seconds after the first.
        float[] Series(string name, string field, int axis) => o.Where(b => b.StartsWith("show " + Level + name + "\n")).Select(b => Field(b, field)[axis]).ToArray();
        Assert.Single(Series("Rotator", "rot", 2).Distinct());
        Assert.InRange(Series("Rotator", "rot", 2)[0], 269, 270);
        Assert.Contains("override=rotate3", o[^2]);
        Assert.Contains("size=(200, 200)", o[^2]);
        float[] self = Series("SelfRotate", "rot", 2);
        Assert.All(self.Zip(self.Skip(1)), p => Assert.Equal(330, (p.Item2 - p.Item1 + 360) % 360, 1));
        float[] swing = Series("GoBackRotate", "rot", 2);
        Assert.Contains(300, swing);
        Assert.Contains(0, swing);
        Assert.All(swing, r => Assert.True(r == 0 || r >= 300));
        Assert.True(swing.Count(r => r == 0 || r == 300) >= 6, "the swing takes its RotateTime of 1 s");
        Assert.Equal(-4, Series("GoBackMove", "pos", 0).Min(), 1);
        Assert.Equal(-2, Series("GoBackMove", "pos", 0).Max(), 1);
        float[] around = Series("RoAround", "rot", 2);
        Assert.Equal(around[0], around[6], 1);
        Assert.True(around[3] > around[1] && around[3] > around[5]);
    }

    [Fact]
    public void ABallTakesTheKeyWhichFliesToItsIcon()
    {
        var game = At(3, d => d["keyCount"] = 1);
        // The first hit plays sound 5, turns off the key's collider and saves keyCount 2, and a
        // second hit plays nothing. At 0.5 s the key is in flight with z between -1.5 and -0.1. By
        // 1.05 s it has reached the icon, played sound 6 and gone, with isNoKey[3] saved.
        string[] o = game.Play(Start, FireDown, FireUp, "hit GameCol/Guan/Key(Clone)", "show GameCol/Guan/Key(Clone)", "data",
            "hit GameCol/Guan/Key(Clone)", "wait 0.5", "show GameCol/Guan/Key(Clone)", "wait 0.55", "show Canvas/gamePanel/keyImg", "show GameCol/Guan");
        Assert.Contains("[sound] 5 pitch 1", o[4]);
        Assert.Contains("collider-off", o[5]);
        Assert.Contains("\"keyCount\":2", o[6]);
        Assert.DoesNotContain("[sound] 5", o[7]);
        Assert.InRange(Field(o[9], "pos")[2], -1.5f, -0.1f);
        Assert.Contains("[sound] 6 pitch 1", o[10]);
        Assert.Contains("key1 anim=x", o[11]);
        Assert.DoesNotContain("Key(Clone)", o[12]);
        Assert.True((bool)game.Data["isNoKey"]![3]!);
    }

    [Fact]
    public void EffectsAndAimBallsGoBackToTheirPools()
    {
        // Firing spawns a Yan effect in TX and guiji1 aim balls in GuiJi. Within one and two
        // seconds both hold no clones again.
        string[] o = At(1).Play(Start, FireDown, FireUp, "show TX", "show GuiJi", "wait 1", "show TX", "wait 1", "show GuiJi");
        Assert.Contains("Yan(Clone)", o[4]);
        Assert.Contains("guiji1(Clone)", o[5]);
        Assert.DoesNotContain("(Clone)", o[7]);
        Assert.DoesNotContain("(Clone)", o[9]);
    }

    [Fact]
    public void AimDotsFadeAlongTheArcAndFollowATurningCannon()
    {
        // Level 4 is shown without Start. Its line has nine dots, none hidden, the first at the
        // top turned 90 degrees and the ninth faded to alpha 0.44. Gun1's dots differ between
        // samples a second apart as it turns.
        string[] o = At(4).Play("show " + Level.Replace("1", "4") + "Line", "show " + Level.Replace("1", "4") + "Gun0",
            "wait 1", "show " + Level.Replace("1", "4") + "Gun1", "wait 1", "show " + Level.Replace("1", "4") + "Gun1");
        string[] dots = o[1].Split('\n').Where(l => l.Contains("guiji(Clone)")).ToArray();
        Assert.Equal(9, dots.Length);
        Assert.DoesNotContain(dots, d => d.Contains("hidden"));
        Assert.Contains("color=(1, 1, 1, 0.44)", dots[8]);
        Assert.Contains("guiji(Clone) pos=(-0, 8.93, 0) rot=(0, 0, 90)", dots[0]);
        Assert.Contains("pos=(-2, 1.43, 0)", o[2]);
        string first = string.Join("\n", o[4].Split('\n').Where(l => l.Contains("guiji(Clone)")));
        string later = string.Join("\n", o[6].Split('\n').Where(l => l.Contains("guiji(Clone)")));
        Assert.Equal(9, Regex.Count(first, "guiji"));
        Assert.DoesNotContain("hidden", first);
        Assert.NotEqual(first, later);
    }

    [Fact]
    public void ATurningCannonsAimLineShowsAgainAfterARestart()
    {
        // After a restart and a new Start, the turning Gun1 again shows nine visible dots.
        string[] o = At(4).Play(Start, "wait 1", "click Canvas/gamePanel/reStartBtn", Start, "wait 1", "show GameCol/Guan/Lv4(Clone)/Gun1");
        Assert.Equal(9, Regex.Count(o[6], @"guiji\(Clone\)"));
        Assert.DoesNotContain("hidden", o[6]);
    }
}
