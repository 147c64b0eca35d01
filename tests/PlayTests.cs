/*
 * Plays levels from saved progress built by Game.At and checks what the game printed after each
 * command: the loaded prefabs, the counters on the game panel, sounds, sdk calls and the saved
 * data file. Start, FireDown and FireUp are shared command strings, and PropsTests imports them
 * too. Land drops balls at a steady 0.2 s pace, so bucket counts, pitches and star bars can be
 * traced one landing at a time. After finds a command's output when a long list makes plain
 * indices hard to count, and the seed given to PlaySeeded fixes the random choice of level and end
 * panel.
 */
using System.Text.RegularExpressions;
using static CannonShot.Tests.Game;

namespace CannonShot.Tests;

/// <summary>Playing a level: loading, firing, the balls, the buckets, judging and the game screen.</summary>
public class PlayTests
{
    public const string Start = "click Canvas/mainPanel/startBtn";
    /// <summary>
    /// Fire is pressed and released through method calls on GameCol, so a hold spans every command
    /// between FireDown and FireUp.
    /// </summary>
    public const string FireDown = "call GameCol CannonShot_GameCol.FireBtnDown";
    public const string FireUp = "call GameCol CannonShot_GameCol.FireBtnUp";

    /// <summary>
    /// o[1] is the cannon tree before Start and o[3] the game panel after it. Level 4 loads two
    /// Gun1 cannons with counters of 16, needs 11, and with keyCount 2 shows key1 but not key2.
    /// </summary>
    [Fact]
    public void LevelLoadsItsCannonsBucketsAndCounters()
    {
        string[] o = At(4, d => d["keyCount"] = 2).Play("show GameCol/Guan", Start, "show Canvas/gamePanel");
        Assert.Contains("Lv4(Clone)", o[1]);
        Assert.Equal(2, Regex.Count(o[1], @"Gun1\(Clone\)"));
        Assert.Contains("currentLv \"4\"", o[3]);
        Assert.Contains("need \"/11\"", o[3]);
        Assert.Equal(2, Regex.Count(o[3], "count \"16\""));
        Assert.Contains("key1", o[3]);
        Assert.DoesNotContain("key2", o[3]);
    }

    /// <summary>
    /// The key is spawned at (2, -4.5, 0) only for level 3 while MaxPassLv is below 4 and
    /// isNoKey[3] is false. Level 4 gets none.
    /// </summary>
    [Fact]
    public void KeyLiesAboveFirstBucketOnlyOnUnpassedThirdLevelsNotTaken()
    {
        Assert.Contains("Key(Clone) pos=(2, -4.5, 0)", At(3).Play("show GameCol/Guan")[1]);
        Assert.DoesNotContain("Key(Clone)", At(3, d => d["MaxPassLv"] = 4).Play("show GameCol/Guan")[1]);
        Assert.DoesNotContain("Key(Clone)", At(3, d => d["isNoKey"]![3] = true).Play("show GameCol/Guan")[1]);
        Assert.DoesNotContain("Key(Clone)", At(4).Play("show GameCol/Guan")[1]);
    }

    /// <summary>
    /// Level 80 lies past the last level, so each seed loads some level from 25 to 70 while the
    /// counter still reads 80. The three seeds must not all pick the same level.
    /// </summary>
    [Fact]
    public void PastTheLastLevelOneFrom25To70IsPlayed()
    {
        var levels = new HashSet<int>();
        foreach (int seed in new[] { 1, 2, 3 })
        {
            string[] o = At(80).PlaySeeded(seed, "show GameCol/Guan", Start, "show Canvas/gamePanel/currentLv");
            levels.Add(int.Parse(Regex.Match(o[1], @"Lv(\d+)\(Clone\)").Groups[1].Value));
            Assert.Contains("\"80\"", o[3]);
        }
        Assert.All(levels, level => Assert.InRange(level, 25, 70));
        Assert.True(levels.Count > 1);
    }

    [Fact]
    public void KeySReloadsTheLevelAndKeyCPutsTheChosenCannonOnEveryCannon()
    {
        // One shot takes both counters from 16 to 15. Key S reloads, so no ball is left and the
        // next shot again shows 15 rather than 14.
        string[] o = At(4).Play(Start, FireDown, FireUp, "show Canvas/gamePanel/gunCount", "key S", "show Ball", FireDown, FireUp, "show Canvas/gamePanel/gunCount");
        Assert.Equal(2, Regex.Count(o[4], "count \"15\""));
        Assert.Equal("show Ball\nBall pos=(0, 0, 0)", o[6]);
        Assert.Equal(2, Regex.Count(o[9], "count \"15\""));

        // Choosing gun3 in the skin panel and pressing C swaps both cannons for Gun4 prefabs.
        o = At(4, d => d["gunList"]![3] = true).Play("click Canvas/mainPanel/skinBtn", "click Canvas/skinPanel/gunBtn",
            "click Canvas/skinPanel/gunView/gunList/gun3", "key C", "show GameCol/Guan");
        Assert.Equal(2, Regex.Count(o[5], @"Gun4\(Clone\)"));
        Assert.DoesNotContain("Gun1(Clone)", o[5]);
    }

    [Fact]
    public void HoldingFireShootsEverFasterUntilReleased()
    {
        // The counts trace the speed-up on level 1. The count is 29 at 0.25 s and 28 by 0.3 s,
        // then 4 or 5 balls go in the half second after 3 s. After release the count stays put.
        string[] o = At(1).Play(Start, FireDown, "show Ball", "wait 0.25", "show Canvas/gamePanel/gunCount", "wait 0.05",
            "show Canvas/gamePanel/gunCount", "wait 2.7", "show Canvas/gamePanel/gunCount", "wait 0.5", "show Canvas/gamePanel/gunCount",
            FireUp, "wait 1", "show Canvas/gamePanel/gunCount");
        Assert.Contains("[sound] 1 pitch 1", o[2]);
        Assert.Contains("[sdk] vibrate 10", o[2]);
        Assert.Contains("Ball1.", o[3]);
        Assert.Contains("count \"29\"", o[5]);
        Assert.Contains("count \"28\"", o[7]);
        int early = int.Parse(Regex.Match(o[9], "count \"(\\d+)\"").Groups[1].Value);
        int late = int.Parse(Regex.Match(o[11], "count \"(\\d+)\"").Groups[1].Value);
        Assert.InRange(early - late, 4, 5);
        Assert.Contains("count \"" + late + "\"", o[14]);
    }

    [Fact]
    public void OutOfBallsTheSettleButtonShowsTwoSecondsAfterTheLastAndJudges()
    {
        // All balls are fired by 3.9 s. At 5.5 s o[6] holds nothing past the command text, at 6 s
        // the settle button shows, and clicking it judges level 1 as failed.
        string[] o = At(1).Play(Start, FireDown, "wait 3.9", "show Canvas/gamePanel", "wait 1.6", "show Canvas/gamePanel/btnJieSuan",
            "wait 0.5", "show Canvas/gamePanel/btnJieSuan", "click Canvas/gamePanel/btnJieSuan");
        Assert.Contains("count \"0\"", o[4]);
        Assert.DoesNotContain("btnJieSuan", o[4]);
        Assert.Equal("show Canvas/gamePanel/btnJieSuan", o[6]);
        Assert.Contains("btnJieSuan pos", o[8]);
        Assert.Contains("[sdk] failLevel Level_1", o[9]);
    }

    [Fact]
    public void BallsGoWhenOutOfViewAtRestOrInTheKillZone()
    {
        // Ball1.1 is still in the air at 2.5 s and leaves the view during the next second,
        // printing the message checked at o[6]. Ball1.2 is put to sleep and is still there at zero
        // speed at 2.9 s, but it is gone by 3.1 s. A ball that hits the Destroy zone goes at once,
        // and Level_1 never appears because balls are left.
        string[] o = At(1).Play(Start, FireDown, FireUp, "wait 2.5", "show Ball", "wait 1", "show Ball",
            FireDown, FireUp, "call Ball/Ball1.2(Clone) Rigidbody.Sleep", "wait 2.9", "show Ball", "wait 0.2", "show Ball",
            FireDown, FireUp, "hit GameCol/Guan/Lv1(Clone)/Destroy", "show Ball", "wait 0.5");
        Assert.Contains("Ball1.1(Clone)", o[5]);
        Assert.Contains("超出屏幕wai", o[6]);
        Assert.DoesNotContain("(Clone)", o[7]);
        Assert.Contains("Ball1.2(Clone) v=(0, 0, 0)", o[12]);
        Assert.DoesNotContain("(Clone)", o[14]);
        Assert.DoesNotContain("(Clone)", o[18]);
        Assert.DoesNotContain("Level_1", string.Concat(o));
    }

    [Fact]
    public void LastBallGoneWithNoneLeftJudgesTheLevel()
    {
        // Holding fire spends the level-1 supply, yet nothing is judged by 6 s. Within the next 2
        // s the last ball goes, the message at o[5] prints with a failLevel call, and the revive
        // panel opens.
        string[] o = At(1).Play(Start, FireDown, "wait 6", "show Canvas", "wait 2", "show Canvas");
        Assert.DoesNotContain("Level_1", o[3]);
        Assert.Contains("最后一个球用 检测关卡方法", o[5]);
        Assert.Contains("[sdk] failLevel Level_1", o[5]);
        Assert.Contains("revivePanel", o[6]);
    }

    [Fact]
    public void LandedBallsCountThenStarsFillTheBarsAndTheLevelPasses()
    {
        var game = At(1);
        // Each quick landing raises the bucket pitch by 0.05, so the ninth plays 1 + 8 × 0.05 =
        // 1.4, and a count of 9 is not yet done. The tenth landing plays sound 7. Each later
        // landing fills a star bar by a sixth: the 11th gives 0.167, the 16th fills bar0 and the
        // 22nd fills bar1.
        string[] o = game.Play([Start, FireDown, .. Land(9), "show Canvas/gamePanel/tongCount", "wait 0.2", "land 0",
            "show GameCol/Guan/Lv1(Clone)/Tong0", "show Canvas/gamePanel/stars", "wait 0.2", "land 0", "show Canvas/gamePanel/stars",
            "show TX", .. Land(5), "show Canvas/gamePanel/stars/starImg", .. Land(6), "show Canvas/gamePanel/stars/starImg/bar1",
            "wait 1.9", "show Canvas", "wait 0.2", "show Canvas"]);
        Assert.Contains("[sound] 2 pitch 1.4", After(o, "land 0", 8));
        Assert.Contains("count \"9\"", After(o, "show Canvas/gamePanel/tongCount"));
        Assert.DoesNotContain("done", After(o, "show Canvas/gamePanel/tongCount"));
        Assert.Contains("[sound] 7", After(o, "land 0", 9));
        Assert.Contains("TX pos", After(o, "show GameCol/Guan/Lv1(Clone)/Tong0"));
        Assert.Contains("bar0 fill=0 ", After(o, "show Canvas/gamePanel/stars"));
        Assert.Contains("bar0 fill=0.167", After(o, "show Canvas/gamePanel/stars", 1));
        Assert.Equal(2, Regex.Count(After(o, "show TX"), @"star\(Clone\)"));
        Assert.Contains("shui(Clone)", After(o, "show TX"));
        Assert.Contains("bar0 anim=x", After(o, "show Canvas/gamePanel/stars/starImg"));
        Assert.Contains("bar1 anim=x", After(o, "show Canvas/gamePanel/stars/starImg/bar1"));
        Assert.DoesNotContain("Level_1", After(o, "wait 1.9"));
        // Land(9) gives nine "wait 0.2", two single ones follow, then Land(5) and Land(6) add
        // eleven more. That makes 22, so index 22 is the one after wait 1.9, about 2 s past the
        // last landing.
        Assert.Contains("[sdk] finishLevel Level_1", After(o, "wait 0.2", 22));
        Assert.Contains("luckyBoxPanel", After(o, "show Canvas", 1));
        Assert.DoesNotContain("gamePanel", After(o, "show Canvas", 1));
        // Passing saves MaxPassLv 2, and with seed 1 the lucky box opens in place of the game
        // panel.
        Assert.Equal(2, (int)game.Data["MaxPassLv"]!);
    }

    [Fact]
    public void StarsOfABallLandingAgainWhileTheyFlyAreStillDespawned()
    {
        IEnumerable<string> shots = Enumerable.Range(0, 13).SelectMany(_ => new[] { FireDown, FireUp, "wait 0.5", "land 0" });
        // Each of the thirteen shots lands once. Three landings past the tenth fill bar0 to 3/6 =
        // 0.5, and two seconds later no star clones are left in TX.
        string[] o = At(1).Play([Start, .. shots, "show Canvas/gamePanel/stars/starImg", "wait 2", "show TX"]);
        Assert.Contains("bar0 fill=0.5 ", After(o, "show Canvas/gamePanel/stars/starImg"));
        Assert.DoesNotContain("star(Clone)", After(o, "show TX"));
    }

    [Fact]
    public void BucketPitchRisesForQuickBallsAndStartsAgainAfterASecond()
    {
        // The trailing space in "pitch 1 " keeps it from matching 1.05. A landing right after
        // another raises the pitch, and one 1.1 s later starts again at 1.
        string[] o = At(1).Play(Start, FireDown, "wait 1.5", "land 0", "land 0", "wait 1.1", "land 0");
        Assert.Contains("[sound] 2 pitch 1 ", o[4]);
        Assert.Contains("[sound] 2 pitch 1.05", o[5]);
        Assert.Contains("[sound] 2 pitch 1 ", o[7]);
    }

    [Fact]
    public void PassIsDrawnBetweenLuckyBoxAndPassPanel()
    {
        // With seed 3 the same 22 landings end on the pass panel rather than the lucky box that
        // seed 1 drew. o[^2] is the last show, since o[^1] is what quit printed.
        string[] o = At(1).PlaySeeded(3, [Start, FireDown, .. Land(22), "wait 2.1", "show Canvas"]);
        Assert.Contains("passPanel", o[^2]);
        Assert.DoesNotContain("luckyBoxPanel", o[^2]);
    }

    [Fact]
    public void TutorialTipsShowOnceOnLevelsOneAndFive()
    {
        var game = At(1);
        // Tip 1 hides once LeaderTip1 runs, and it stays hidden on a later start from the same
        // data directory. Level 5 does the same with tip 2.
        string[] o = game.Play(Start, "show Canvas/gamePanel/leaderTip", "call Canvas/gamePanel CannonShot_GamePanel.LeaderTip1", "show Canvas/gamePanel/leaderTip");
        Assert.Contains("tip1", o[2]);
        Assert.DoesNotContain("tip1", o[4]);
        Assert.DoesNotContain("tip1", game.Play(Start, "show Canvas/gamePanel/leaderTip")[2]);

        o = At(5).Play(Start, "show Canvas/gamePanel/leaderTip", "call Canvas/gamePanel CannonShot_GamePanel.LeaderTip2", "show Canvas/gamePanel/leaderTip");
        Assert.Contains("tip2", o[2]);
        Assert.DoesNotContain("tip2", o[4]);
    }

    [Fact]
    public void GameScreenButtonsAddBallsRestartAndSkip()
    {
        var game = At(2);
        // The add-balls ad brings the count to 40. Restart asks for the review ad and returns to
        // the main panel on level 2 with no balls left. The skip ad moves the shown and saved
        // level to 3.
        string[] o = game.Play(Start, "click Canvas/gamePanel/addBulletBtn", "show Canvas/gamePanel/gunCount", FireDown, FireUp,
            "click Canvas/gamePanel/reStartBtn", "show Canvas", "show Ball", Start, "click Canvas/gamePanel/passLvBtn", "show Canvas/mainPanel/currentLv");
        Assert.Contains("[sdk] openAd cannon_ten -> watched", o[2]);
        Assert.Contains("count \"40\"", o[3]);
        Assert.Contains("[sdk] openAd game_review", o[6]);
        Assert.Contains("currentLv \"2\"", o[7]);
        Assert.DoesNotContain("gamePanel", o[7]);
        Assert.DoesNotContain("(Clone)", o[8]);
        Assert.Contains("[sdk] openAd game_skip -> watched", o[10]);
        Assert.Contains("currentLv \"3\"", o[11]);
        Assert.Equal(3, (int)game.Data["currentLv"]!);
    }
}
