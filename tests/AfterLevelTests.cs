/*
 * Checks the panels that follow a level by driving the game with text commands and searching the
 * text each command prints. At starts a game at a level and can first edit its saved data through
 * the lambda. Play, or PlaySeeded with a fixed random seed, returns one output entry per command
 * plus one at each end, and Data holds the saved values afterwards. Pass strings together the
 * usual finish of a level. Several tests then start a second, fresh game to check another branch
 * of the same panel.
 */
using System.Text.RegularExpressions;
using static CannonShot.Tests.Game;
using static CannonShot.Tests.PlayTests;

namespace CannonShot.Tests;

/// <summary>After a level: the pass, fail, revive, lucky box, prize and key chest panels.</summary>
public class AfterLevelTests
{
    /// <summary>
    /// Calls PanDuanIsPass on the CannonShot_GameCol component under GameCol. Pass and the lucky
    /// box tests send it right after FireUp to settle the level; Pass then gives up the lucky box,
    /// and tests that need the box open drop that last click with [..^1].
    /// </summary>
    public const string Judge = "call GameCol CannonShot_GameCol.PanDuanIsPass";

    /// <summary>Plays the level with that many balls landed and settles it; the pass panel then shows, past the lucky box if drawn.</summary>
    public static string[] Pass(int landed, bool first = true) =>
        [.. first ? [Start] : Array.Empty<string>(), FireDown, .. Land(landed), FireUp, Judge, "click Canvas/luckyBoxPanel/giveUpBtn"];

    /// <summary>
    /// On level 1, ten balls give one star (star0 and no star1). The data dump right after the
    /// comment button already holds 80 coins. The second show, after 1.5 seconds, has the bar at 4%
    /// and no comment panel.
    /// </summary>
    [Fact]
    public void PassPanelGivesCoinsStarsAndTheNextLevel()
    {
        var game = At(1, d => d["keyCount"] = 2);
        string[] o = game.Play([.. Pass(10), "show Canvas/passPanel", "click Canvas/passPanel/commentPanel/commentBtn", "data",
            "wait 1.5", "show Canvas/passPanel", "click Canvas/passPanel/nextBtn", "show Canvas/mainPanel", "show GameCol/Guan"]);
        // After picks the output of a command; its extra number selects a later run of it, so at
        // 916 the 1 means the second show of the pass panel, the one after the wait.
        string panel = After(o, "show Canvas/passPanel");
        Assert.Contains("currentLv \"1\"", panel);
        Assert.Contains("commentPanel", panel);
        Assert.Contains("key1", panel);
        Assert.Contains("star0", panel);
        Assert.DoesNotContain("star1", panel);
        // Level 1 plays no game_win ad; the same pass on level 2 at 929 does play one.
        Assert.DoesNotContain("game_win", string.Concat(o));
        Assert.Contains("[sdk] openComment", After(o, "click Canvas/passPanel/commentPanel/commentBtn"));
        Assert.Contains("\"coinsCount\":80", After(o, "data"));
        Assert.Contains("jinduTxt \"4%\"", After(o, "show Canvas/passPanel", 1));
        Assert.DoesNotContain("commentPanel", After(o, "show Canvas/passPanel", 1));
        Assert.Contains("coinCount \"80\"", After(o, "show Canvas/mainPanel"));
        Assert.Contains("currentLv \"2\"", After(o, "show Canvas/mainPanel"));
        Assert.Contains("Lv2(Clone)", After(o, "show GameCol/Guan"));
        Assert.Equal(2, (int)game.Data["currentLv"]!);
        // The saved 0.04 is the 4% shown on the pass panel.
        Assert.Equal(0.04, (double)game.Data["currentSkinSchedule"]!);

        game = At(1);
        o = game.Play([.. Pass(10), "click Canvas/passPanel/commentPanel/closeBtn", "show Canvas/passPanel/commentPanel"]);
        // Entries run one past the command list, so o[^2] is the last command's output; when it
        // equals the bare command, the show listed nothing under it. Closing the comment panel
        // also leaves the coins at 0, unlike the comment button's 80.
        Assert.Equal("show Canvas/passPanel/commentPanel", o[^2]);
        Assert.Equal(0, (int)game.Data["coinsCount"]!);

        o = At(2).Play([.. Pass(10), "show Canvas/passPanel/commentPanel"]);
        Assert.Contains("[sdk] openAd game_win", string.Concat(o));
        Assert.Equal("show Canvas/passPanel/commentPanel", o[^2]);
    }

    /// <summary>
    /// Each star adds 4% to the skin bar: 10 and 15 balls give one star and 4%, 16 give two stars
    /// and 8%, 22 give three stars and 12%.
    /// </summary>
    [Theory]
    [InlineData(10, 1, "4%")]
    [InlineData(15, 1, "4%")]
    [InlineData(16, 2, "8%")]
    [InlineData(22, 3, "12%")]
    public void StarsAndSkinProgressFollowTheBallsLanded(int landed, int stars, string progress)
    {
        string[] o = At(1).Play([.. Pass(landed), "wait 2", "show Canvas/passPanel"]);
        // \bstar\d counts each star node in the output of the final show.
        Assert.Equal(stars, Regex.Matches(o[^2], @"\bstar\d").Count);
        Assert.Contains("jinduTxt \"" + progress + "\"", o[^2]);
    }

    /// <summary>
    /// 0.96 plus one star's 0.04 fills the bar. The regex requires the shown Skin1 clone's rotation
    /// y to begin with a nonzero digit, so it has turned. Unlocking by ad owns and equips gun index
    /// 1 (a Gun2 clone in Guan) and returns to the game panel. Giving up moves on to level 2 and
    /// keeps Gun1. Either way newSkinID becomes 2.
    /// </summary>
    [Fact]
    public void AFullProgressBarRevealsTheCannonToUnlockOrGiveUp()
    {
        var game = At(1, d => d["currentSkinSchedule"] = 0.96);
        string[] o = game.Play([.. Pass(10), "wait 2", "show Canvas/passPanel", "click Canvas/passPanel/unlockBtn", "show Canvas", "show GameCol/Guan"]);
        Assert.Matches(@"Skin1\(Clone\) pos=\([^)]*\) rot=\(0, [1-9]", After(o, "show Canvas/passPanel"));
        Assert.Contains("unlockBtn", After(o, "show Canvas/passPanel"));
        Assert.Contains("[sdk] openAd unlock_cannon -> watched", After(o, "click Canvas/passPanel/unlockBtn"));
        Assert.Contains("gamePanel", After(o, "show Canvas"));
        Assert.Contains("Gun2(Clone)", After(o, "show GameCol/Guan"));
        Assert.True((bool)game.Data["gunList"]![1]!);
        Assert.Equal(1, (int)game.Data["currentGunID"]!);
        Assert.Equal(2, (int)game.Data["newSkinID"]!);

        game = At(1, d => d["currentSkinSchedule"] = 0.96);
        o = game.Play([.. Pass(10), "wait 2", "click Canvas/passPanel/giveUpBtn", "show Canvas", "show GameCol/Guan"]);
        Assert.Contains("currentLv \"2\"", After(o, "show Canvas"));
        Assert.Contains("Gun1(Clone)", After(o, "show GameCol/Guan"));
        Assert.False((bool)game.Data["gunList"]![1]!);
        Assert.Equal(2, (int)game.Data["newSkinID"]!);
    }

    /// <summary>
    /// On level 2 the coin_five ad gives 150 coins, five times the 30 that a pass adds in the lucky
    /// box test. Coin clones appear in UIPool, and a second later the main panel shows level 3.
    /// </summary>
    [Fact]
    public void PassPanelCoinAdRestartAndPromotions()
    {
        var game = At(2);
        string[] o = game.Play([.. Pass(10), "wait 2", "click Canvas/passPanel/promoBtn1", "click Canvas/passPanel/getCoinBtn", "show UIPool",
            "wait 1", "show Canvas"]);
        Assert.Contains("[sdk] eventNum ht_click", After(o, "click Canvas/passPanel/promoBtn1"));
        Assert.Contains("[sdk] openAd coin_five -> watched", After(o, "click Canvas/passPanel/getCoinBtn"));
        Assert.Contains("coin(Clone)", After(o, "show UIPool"));
        Assert.Contains("mainPanel", After(o, "show Canvas"));
        Assert.Equal(150, (int)game.Data["coinsCount"]!);
        Assert.Equal(3, (int)game.Data["currentLv"]!);

        o = At(2).Play([.. Pass(10), "wait 2", "click Canvas/passPanel/reStartBtn", "show Canvas/gamePanel/currentLv"]);
        // o[^3] is the restart click, which plays the game_review ad; the game panel still shows
        // level 2.
        Assert.Contains("[sdk] openAd game_review", o[^3]);
        Assert.Contains("currentLv \"2\"", o[^2]);
    }

    /// <summary>
    /// Hitting the key clone during the shot raises keyCount from 2 to three keys. The pass panel
    /// then has no next button, and its box button puts the key chest up in place of the pass
    /// panel. With a full skin bar, the unlock button leads there too. Pass(11, false) leaves out
    /// Start, which was already sent.
    /// </summary>
    [Fact]
    public void WithThreeKeysThePassPanelOpensTheKeyChest()
    {
        string[] o = At(3, d => d["keyCount"] = 2).Play([Start, FireDown, "hit GameCol/Guan/Key(Clone)", .. Pass(11, false),
            "wait 2", "show Canvas/passPanel", "click Canvas/passPanel/boxBtn", "show Canvas"]);
        Assert.DoesNotContain("nextBtn", After(o, "show Canvas/passPanel"));
        Assert.Contains("openBoxPanel", o[^2]);
        Assert.DoesNotContain("passPanel", o[^2]);

        o = At(3, d =>
        {
            d["keyCount"] = 2;
            d["currentSkinSchedule"] = 0.96;
        }).Play([Start, FireDown, "hit GameCol/Guan/Key(Clone)", .. Pass(11, false), "wait 2", "click Canvas/passPanel/unlockBtn", "show Canvas"]);
        Assert.Contains("openBoxPanel", o[^2]);
    }

    /// <summary>
    /// o[4] is the give-up click (command 3), which plays the game_win ad on level 2. The fail
    /// panel then shows alone, with key0 for keyCount 1. Retry brings back the game panel with 30
    /// balls and a fresh Lv2 clone.
    /// </summary>
    [Fact]
    public void FailPanelShowsTheLevelAndRetries()
    {
        string[] o = At(2, d => d["keyCount"] = 1).Play(Start, FireDown, "wait 8", "click Canvas/revivePanel/giveUpBtn", "show Canvas",
            "click Canvas/failPanel/promoBtn2", "click Canvas/failPanel/reTryBtn", "show Canvas", "show GameCol/Guan");
        Assert.Contains("[sdk] openAd game_win", o[4]);
        Assert.Contains("failPanel", o[5]);
        Assert.DoesNotContain("gamePanel", o[5]);
        Assert.Contains("currentLv \"2\"", o[5]);
        Assert.Contains("key0", o[5]);
        Assert.Contains("[sdk] eventNum ht_click", o[6]);
        Assert.Contains("gamePanel", o[8]);
        Assert.Contains("count \"30\"", o[8]);
        Assert.Contains("Lv2(Clone)", o[9]);
    }

    /// <summary>
    /// The countdown reads 10 and then 9 a second later. Twelve samples of the revive button taken
    /// 0.25 seconds apart span three seconds; its scale stays within 0.85 to 1 and dips to about
    /// 0.86. The game_fuhuo ad gives 50 balls. Waiting ten more seconds without a click leaves the
    /// fail panel alone.
    /// </summary>
    [Fact]
    public void ReviveCountsDownPulsesAndGivesFiftyBalls()
    {
        string[] o = At(1).Play([Start, FireDown, "wait 8", "show Canvas/revivePanel", "wait 1", "show Canvas/revivePanel/JiShiTxt",
            .. Enumerable.Repeat(new[] { "wait 0.25", "show Canvas/revivePanel/reviveBtn" }, 12).SelectMany(c => c),
            "click Canvas/revivePanel/reviveBtn", "show Canvas"]);
        Assert.Contains("JiShiTxt \"10\"", o[4]);
        Assert.Contains("JiShiTxt \"9\"", o[6]);
        var scales = Scales(o);
        Assert.InRange(scales.Min(), 0.85, 0.87);
        Assert.All(scales, s => Assert.InRange(s, 0.85, 1));
        Assert.Contains("[sdk] openAd game_fuhuo -> watched", o[^3]);
        Assert.DoesNotContain("revivePanel", o[^2]);
        Assert.Contains("count \"50\"", o[^2]);

        o = At(1).Play(Start, FireDown, "wait 8", "wait 10", "show Canvas");
        Assert.Contains("failPanel", o[^2]);
        Assert.DoesNotContain("revivePanel", o[^2]);
        Assert.DoesNotContain("gamePanel", o[^2]);

        // Shown again after a give-up: one pulse, with no jumps from the first showing's tweens.
        o = At(1).Play([Start, FireDown, "wait 8", "wait 2.7", "click Canvas/revivePanel/giveUpBtn", "click Canvas/failPanel/reTryBtn", FireDown, "wait 8",
            .. Enumerable.Repeat(new[] { "wait 0.25", "show Canvas/revivePanel/reviveBtn" }, 24).SelectMany(c => c)]);
        scales = Scales(o);
        Assert.All(scales.Zip(scales.Skip(1)), p => Assert.InRange(Math.Abs(p.Second - p.First), 0, 0.1));

        // A button line with no scale= counts as 1, because the failed match leaves group 1 as an
        // empty string.
        static List<double> Scales(string[] shown) => shown.Where(b => b.StartsWith("show Canvas/revivePanel/reviveBtn"))
            .Select(b => Regex.Match(b, @"scale=\(([\d.]+)").Groups[1].Value).Select(v => v == "" ? 1 : double.Parse(v)).ToList();
    }

    /// <summary>
    /// With seed 2 the lucky box shows 50% luck, then 75% on the second showing and 100% on the
    /// third. Opening it by the open_lihe ad gives ball skin 18, owned and equipped, and its sure
    /// button goes back to the pass panel. The fourth showing is back at 50%.
    /// </summary>
    [Fact]
    public void LuckGrowsOnEachShowingAndStartsAgainAfterAnOpening()
    {
        var game = At(1);
        // Gives up the box, restarts from the pass panel and plays the level again, giving one
        // more showing of the box.
        string[] again = ["click Canvas/luckyBoxPanel/giveUpBtn", "wait 2", "click Canvas/passPanel/reStartBtn", FireDown, .. Land(10), FireUp, Judge, "show Canvas/luckyBoxPanel"];
        string[] o = game.PlaySeeded(2, [Start, FireDown, .. Land(10), FireUp, Judge, "show Canvas/luckyBoxPanel", .. again, .. again,
            "click Canvas/luckyBoxPanel/openBtn", "wait 0.6", "show Canvas", "click Canvas/getPrizePanel/sureBtn", "show Canvas",
            "wait 2", "click Canvas/passPanel/reStartBtn", FireDown, .. Land(10), FireUp, Judge, "show Canvas/luckyBoxPanel"]);
        Assert.Contains("luckValueTxt \"50%\"", After(o, "show Canvas/luckyBoxPanel"));
        Assert.Contains("luckValueImg fill=0.75", After(o, "show Canvas/luckyBoxPanel", 1));
        Assert.Contains("value \"100%\"", After(o, "show Canvas/luckyBoxPanel", 2));
        Assert.Contains("[sdk] openAd open_lihe -> watched", After(o, "click Canvas/luckyBoxPanel/openBtn"));
        Assert.Contains("skinImg sprite=CS_BallSkin18", After(o, "show Canvas"));
        Assert.Contains("passPanel", After(o, "show Canvas", 1));
        Assert.Contains("value \"50%\"", After(o, "show Canvas/luckyBoxPanel", 3));
        Assert.True((bool)game.Data["bulletList"]![18]!);
        Assert.Equal(18, (int)game.Data["currentBulletID"]!);
    }

    /// <summary>
    /// Seeds 3 and 19 draw X100 and X20. The prize button adds the coins plus 30, and the ad button
    /// adds three times the coins plus 30, so seed 19 ends at 50 or 90 coins.
    /// </summary>
    [Theory]
    [InlineData(3, "X100", 100)]
    [InlineData(19, "X20", 20)]
    public void LuckyBoxCoinsAreTakenOnceOrThriceByAd(int seed, string shown, int coins)
    {
        var game = At(1);
        string[] o = game.PlaySeeded(seed, [.. Pass(10)[..^1], "click Canvas/luckyBoxPanel/openBtn", "show Canvas/luckyBoxPanel/coinPrizeBg",
            "click Canvas/luckyBoxPanel/coinPrizeBg/getPrizeBtn", "show Canvas"]);
        Assert.Contains("count \"" + shown + "\"", After(o, "show Canvas/luckyBoxPanel/coinPrizeBg"));
        Assert.Contains("passPanel", o[^2]);
        Assert.Equal(coins + 30, (int)game.Data["coinsCount"]!);

        game = At(1);
        game.PlaySeeded(seed, [.. Pass(10)[..^1], "click Canvas/luckyBoxPanel/openBtn", "click Canvas/luckyBoxPanel/coinPrizeBg/getByAdBtn"]);
        Assert.Equal(coins * 3 + 30, (int)game.Data["coinsCount"]!);
    }

    /// <summary>
    /// The loop marks ball skins 18 to 26 as owned. The third, full showing then pays X100, so the
    /// coin count grows by 130 from the dump taken before opening.
    /// </summary>
    [Fact]
    public void AFullLuckyBoxWithNoSkinLeftGivesAHundredCoins()
    {
        var game = At(1, d =>
        {
            for (int i = 18; i < 27; i++)
            {
                d["bulletList"]![i] = true;
            }
        });
        string[] again = ["click Canvas/luckyBoxPanel/giveUpBtn", "wait 2", "click Canvas/passPanel/reStartBtn", FireDown, .. Land(10), FireUp, Judge];
        string[] o = game.PlaySeeded(2, [Start, FireDown, .. Land(10), FireUp, Judge, .. again, .. again, "data",
            "click Canvas/luckyBoxPanel/openBtn", "show Canvas/luckyBoxPanel/coinPrizeBg", "click Canvas/luckyBoxPanel/coinPrizeBg/getPrizeBtn"]);
        int before = int.Parse(Regex.Match(After(o, "data"), "\"coinsCount\":(\\d+)").Groups[1].Value);
        Assert.Contains("count \"X100\"", After(o, "show Canvas/luckyBoxPanel/coinPrizeBg"));
        Assert.Equal(before + 100 + 30, (int)game.Data["coinsCount"]!);
    }

    /// <summary>
    /// randRate takes the weights and their sum. Over 20000 draws from seed 7, index 0 of 65/35
    /// comes up 63% to 68% of the time, and each chest index rounds to its weight out of 100.
    /// </summary>
    [Fact]
    public void PrizeOddsTablesDrawEachIndexAsOften()
    {
        UnityEngine.Random.InitState(7);
        int[] lucky = new int[2];
        int[] chest = new int[7];
        for (int i = 0; i < 20000; i++)
        {
            lucky[CannonShot_LuckyBoxPanel.randRate([65, 35], 100)]++;
            chest[CannonShot_BoxBtnItems.randRate([20, 20, 20, 10, 10, 10, 10], 100)]++;
        }
        Assert.InRange(lucky[0] / 20000.0, 0.63, 0.68);
        Assert.Equal([0.2, 0.2, 0.2, 0.1, 0.1, 0.1, 0.1], chest.Select(c => Math.Round(c / 20000.0, 1)));
    }

    /// <summary>
    /// Three keys show three key images, and each pick uses one: after chest1 two are left, and
    /// sound 11 plays. Chest1 then shows 20 coins and loses its button. After three picks the six
    /// unopened chests are locked, chest4 is not interactable, and the get-key button replaces
    /// give-up. After 1.5 seconds the panel shows 70 coins and give-up again, and the get_key ad
    /// restores three keys.
    /// </summary>
    [Fact]
    public void KeyChestTakesAKeyAPickThenLocksUntilMoreKeys()
    {
        var game = At(1, d => d["keyCount"] = 3);
        string[] o = game.Play("show Canvas/openBoxPanel/keyImg", "click Canvas/openBoxPanel/boxBtn/chest1/boxBtn", "show Canvas/openBoxPanel/keyImg",
            "wait 0.8", "show Canvas/openBoxPanel/boxBtn/chest1", "click Canvas/openBoxPanel/boxBtn/chest2/boxBtn", "wait 0.8",
            "click Canvas/openBoxPanel/boxBtn/chest3/boxBtn", "wait 0.8", "show Canvas/openBoxPanel", "click Canvas/openBoxPanel/boxBtn/chest4/boxBtn",
            "wait 1.5", "show Canvas/openBoxPanel", "click Canvas/openBoxPanel/getKeyBtn", "show Canvas/openBoxPanel/keyImg");
        Assert.Equal(3, Regex.Count(o[1], "    key pos"));
        Assert.Contains("[sound] 11", o[2]);
        Assert.Equal(2, Regex.Count(o[3], "    key pos"));
        Assert.Contains("getCoinCount \"20\"", o[5]);
        Assert.DoesNotContain("boxBtn pos", o[5]);
        Assert.Contains("getKeyBtn", o[10]);
        Assert.DoesNotContain("giveUpBtn", o[10]);
        Assert.Equal(6, Regex.Count(o[10], "boxBtn locked"));
        Assert.Contains("boxBtn is not interactable", o[11]);
        Assert.Contains("coinCount \"70\"", o[13]);
        Assert.Contains("giveUpBtn", o[13]);
        Assert.Contains("[sdk] openAd get_key -> watched", o[14]);
        Assert.Equal(3, Regex.Count(o[15], "    key pos"));
        Assert.Equal(70, (int)game.Data["coinsCount"]!);
    }

    /// <summary>
    /// Nine picks run over three rounds, with keys fetched by ad after every third pick. Seed 2
    /// gives skin 27 on the ninth pick and seed 8 on the fourth, and exactly one pick lists the
    /// prize panel. After the ninth pick, the third get-key click finds the button inactive. The
    /// chest stays up with no pass panel until give-up returns to the game.
    /// </summary>
    [Theory]
    [InlineData(2, 9)]
    [InlineData(8, 4)]
    public void KeyChestGivesTheFirstSkinFrom27OnTheNinthPickOrByChance(int seed, int pick)
    {
        var game = At(1, d => d["keyCount"] = 3);
        var commands = new List<string>();
        for (int i = 1; i <= 9; i++)
        {
            commands.AddRange(["click Canvas/openBoxPanel/boxBtn/chest" + i + "/boxBtn", "wait 0.8", "show Canvas/getPrizePanel", "click Canvas/getPrizePanel/sureBtn"]);
            if (i % 3 == 0)
            {
                commands.AddRange(["wait 0.5", "show Canvas/openBoxPanel/getKeyBtn", "click Canvas/openBoxPanel/getKeyBtn"]);
            }
        }
        string[] o = game.PlaySeeded(seed, [.. commands, "show Canvas", "click Canvas/openBoxPanel/giveUpBtn", "show Canvas"]);
        string[] prizes = o.Where(b => b.StartsWith("show Canvas/getPrizePanel")).ToArray();
        Assert.Equal(pick - 1, Array.FindIndex(prizes, p => p.Contains("skinImg sprite=CS_BallSkin27")));
        Assert.Single(prizes, p => p.Contains("getPrizePanel pos"));
        Assert.Contains("getKeyBtn is not active", After(o, "click Canvas/openBoxPanel/getKeyBtn", 2));
        Assert.Contains("openBoxPanel", After(o, "show Canvas"));
        Assert.DoesNotContain("passPanel", After(o, "show Canvas"));
        Assert.Contains("gamePanel", After(o, "show Canvas", 1));
        Assert.True((bool)game.Data["bulletList"]![27]!);
        Assert.Equal(27, (int)game.Data["currentBulletID"]!);
    }

    /// <summary>
    /// Seed 2 gives skin 18 from the lucky box. o[^4] is the prize panel's show, and after its sure
    /// button the pass panel replaces it.
    /// </summary>
    [Fact]
    public void PrizePanelShowsTheBallSkinAndSendsBelow27OnToThePassPanel()
    {
        string[] o = At(1).PlaySeeded(2, [.. Pass(10)[..^1], "click Canvas/luckyBoxPanel/openBtn", "wait 0.6", "show Canvas/getPrizePanel",
            "click Canvas/getPrizePanel/sureBtn", "show Canvas"]);
        Assert.Contains("skinImg sprite=CS_BallSkin18", o[^4]);
        Assert.Contains("passPanel", o[^2]);
        Assert.DoesNotContain("getPrizePanel", o[^2]);
    }
}
