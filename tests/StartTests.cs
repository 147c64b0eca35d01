/*
 * Checks the built-in level table, the first and later starts, and the main menu buttons, using
 * the same Game driver as the sign-in and shop tests. Output is read per command, index 0 being
 * what the start printed, and settings and coins are checked in the saved data.
 */
using DataBase;

namespace CannonShot.Tests;

/// <summary>The build's own parts, the start and the main menu.</summary>
public class StartTests
{
    [Fact]
    public void LevelTableHoldsSeventyRowsAsWritten()
    {
        // Seventy rows, read by a one-based ID, with ID 71 giving null.
        var reader = Singleton<CannonShot_BinDataReader>.Instance;
        Assert.Equal(70, reader.GetLevelConfigList().Count);
        LevelConfigDefine first = reader.GetLevelConfigData(1);
        Assert.Equal([30, 0], first.BulletCount);
        Assert.Equal([10], first.WinCount);
        LevelConfigDefine last = reader.GetLevelConfigData(70);
        Assert.Equal([142, 0], last.BulletCount);
        Assert.Equal([33, 33], last.WinCount);
        Assert.Null(reader.GetLevelConfigData(71));
    }

    [Fact]
    public void FirstStartWritesDefaultsAndShowsMainPanel()
    {
        var game = new Game();
        // Escape asks to exit and the exit is confirmed, so the final "show" gets no entry and
        // only three come back.
        string[] o = game.Play("show Canvas/mainPanel", "key Escape", "show");
        Assert.Contains("[sdk] SdkLoader.init", o[0]);
        Assert.Contains("[sdk] toast 签名无效", o[0]);
        Assert.Contains("[sdk] GameRank.updateRankInfo all -> 0", o[0]);
        Assert.Contains("scene CannonShot_GameScene", o[0]);
        Assert.Contains("coinCount \"0\"", o[1]);
        Assert.Contains("currentLv \"1\"", o[1]);
        Assert.Contains("openExitGame -> confirmed", o[2]);
        Assert.Equal(3, o.Length);
        var data = game.Data;
        Assert.Equal(1, (int)data["currentLv"]!);
        Assert.Equal(0, (int)data["coinsCount"]!);
        // A first save starts at level 1 with no coins and 33 ball slots.
        Assert.Equal(70, (int)data["MaxLv"]!);
        Assert.True((bool)data["isSound"]!);
        Assert.Equal(33, data["bulletList"]!.AsArray().Count);
    }

    [Fact]
    public void LaterStartReadsSavedCoinsAndLevel()
    {
        var game = new Game();
        // Writes the save before the first Play, so the start reads 500 coins and level 7 from it.
        game.Save(d =>
        {
            d["coinsCount"] = 500;
            d["currentLv"] = 7;
        });
        string[] o = game.Play("show Canvas/mainPanel");
        Assert.Contains("coinCount \"500\"", o[1]);
        Assert.Contains("currentLv \"7\"", o[1]);
    }

    [Fact]
    public void MainMenuButtonsWork()
    {
        var game = new Game();
        // A first start opens the sign panel, which is closed before the main menu is used.
        string[] o = game.Play("show Canvas/signPanel", "click Canvas/signPanel/closeBtn",
            "click Canvas/mainPanel/musicBtn", "show Canvas/mainPanel/musicBtn",
            "click Canvas/mainPanel/vibrationBtn", "data",
            "click Canvas/mainPanel/addCoinsBtn", "show Canvas/mainPanel/coinCount",
            "click Canvas/mainPanel/startBtn", "call GameCol CannonShot_GameCol.FireBtnDown", "show Canvas");
        Assert.StartsWith("show Canvas/signPanel\nsignPanel", o[1]);
        Assert.Contains("icon color=(0.6, 0.6, 0.6, 1)", o[4]);
        Assert.Contains("\"isSound\":false", o[6]);
        Assert.Contains("\"isShake\":false", o[6]);
        Assert.Contains("[sdk] openAd get_coin -> watched", o[7]);
        Assert.Contains("coinCount \"100\"", o[8]);
        // With sound and vibration both off, firing prints neither.
        Assert.DoesNotContain("[sound]", o[10]);
        Assert.DoesNotContain("vibrate", o[10]);
        Assert.Contains("\n  gamePanel", o[11]);
        Assert.DoesNotContain("mainPanel", o[11]);

        // The second Play keeps the 100 coins. It turns music back on, so firing prints a sound.
        o = game.Play("show Canvas/mainPanel", "click Canvas/mainPanel/musicBtn", "click Canvas/mainPanel/startBtn",
            "call GameCol CannonShot_GameCol.FireBtnDown");
        Assert.Contains("coinCount \"100\"", o[1]);
        Assert.Contains("[sound] 1", o[4]);
        Assert.True((bool)game.Data["isSound"]!);
    }

    [Fact]
    public void SignAndSkinButtonsOpenTheirPanels()
    {
        var game = new Game();
        // Once closed, the sign panel is empty until the main sign button opens it again.
        string[] o = game.Play("click Canvas/signPanel/closeBtn", "show Canvas/signPanel", "click Canvas/mainPanel/signBtn", "show Canvas/signPanel",
            "click Canvas/mainPanel/skinBtn", "show Canvas/skinPanel");
        Assert.Equal("show Canvas/signPanel", o[2]);
        Assert.StartsWith("show Canvas/signPanel\nsignPanel", o[4]);
        Assert.StartsWith("show Canvas/skinPanel\nskinPanel", o[6]);

        // Signed with its default arguments marks today as done: the panel stays shut and the main
        // sign button is hidden.
        game.Signed();
        o = game.Play("show Canvas/signPanel", "show Canvas/mainPanel/signBtn");
        Assert.Equal("show Canvas/signPanel", o[1]);
        Assert.Equal("show Canvas/mainPanel/signBtn", o[2]);
    }
}
