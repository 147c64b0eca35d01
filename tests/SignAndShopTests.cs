/*
 * Drives the game through scripted commands to check the daily sign-in rewards, the ball and
 * cannon shop, and the shop's firing preview. Each test builds a game from a saved state, runs
 * commands with Play and reads the returned text, one entry per command. Each entry begins with
 * the command itself, and index 0 holds what was printed before the first command, so command n
 * answers at index n. Coins, owned skins and chosen IDs are then checked through the saved data.
 */
using System.Text.RegularExpressions;
using static CannonShot.Tests.Game;

namespace CannonShot.Tests;

/// <summary>The daily sign-in, the skin shop and its previews.</summary>
public class SignAndShopTests
{
    /// <summary>
    /// Passes streak and daysAgo to Signed before any command runs, so the sign panel opens on an
    /// existing streak. The optional change edits the save data first.
    /// </summary>
    private static Game SignedBefore(int streak, int daysAgo, Action<System.Text.Json.Nodes.JsonNode> change = null)
    {
        var game = At(1, change);
        game.Signed(streak, daysAgo);
        return game;
    }

    [Fact]
    public void SigningInGivesTheDaysCoinsLocksAndClosesAfterTheCoins()
    {
        // A streak of 2 from yesterday shows two ticks, and signing adds a third and pays 400.
        var game = SignedBefore(2, 1);
        string[] o = game.Play("show Canvas/signPanel/items", "click Canvas/signPanel/signBtn", "show Canvas/signPanel", "show UIPool",
            "wait 1.6", "show Canvas", "click Canvas/mainPanel/signBtn", "show Canvas/signPanel");
        // The sign button sits behind the panel, so its output is two entries on, at o[1] for the
        // first show.
        Assert.Equal(2, Regex.Count(o[1], "tick"));
        Assert.Contains("[sdk] GameSign.sign -> 0", o[2]);
        Assert.Equal(3, Regex.Count(o[3], "tick"));
        Assert.Contains("amount \"400\"", o[3]);
        Assert.Contains("signBtn locked", o[3]);
        Assert.Contains("signByAdsBtn locked", o[3]);
        Assert.Contains("coin(Clone)", o[4]);
        // After "wait 1.6" the panel has closed itself and the main counter reads 400.
        Assert.DoesNotContain("signPanel", o[6]);
        Assert.Contains("coinCount \"400\"", o[6]);
        Assert.Contains("signBtn locked", o[8]);
        Assert.Equal(400, (int)game.Data["coinsCount"]!);

        // A fresh Play on the same game keeps the signed state, so neither the panel nor the main
        // sign button comes back.
        o = game.Play("show Canvas");
        Assert.DoesNotContain("signPanel", o[1]);
        Assert.DoesNotContain("signBtn", o[1]);
    }

    [Fact]
    public void SigningInByAdGivesThreeTimesTheCoins()
    {
        var game = new Game();
        // On a first start the day's reward is 200 (see the reset test), so a watched ad pays 3 ×
        // 200 = 600.
        string[] o = game.Play("click Canvas/signPanel/signByAdsBtn", "show Canvas/signPanel/imgDiamond");
        Assert.Contains("[sdk] openAd game_qidao -> watched", o[1]);
        Assert.Contains("amount \"600\"", o[2]);
        Assert.Equal(600, (int)game.Data["coinsCount"]!);
    }

    [Theory]
    [InlineData(false, "signBtn", 0)]
    [InlineData(true, "signBtn", 1500)]
    [InlineData(true, "signByAdsBtn", 4500)]
    public void DaySevenGivesCannonSeventeenOrCoinsWhenItIsOwned(bool owned, string button, int coins)
    {
        // Day seven follows a streak of 6. When cannon 17 is not owned it is given and equipped
        // with no coins; when it is owned the day pays 1500, or 3 × 1500 = 4500 by ad.
        var game = SignedBefore(6, 1, d => d["gunList"]![17] = owned);
        game.Play("click Canvas/signPanel/" + button, "wait 2");
        Assert.True((bool)game.Data["gunList"]![17]!);
        Assert.Equal(owned ? 0 : 17, (int)game.Data["currentGunID"]!);
        Assert.Equal(coins, (int)game.Data["coinsCount"]!);
    }

    [Theory]
    [InlineData(8, 1)]
    [InlineData(7, 1)]
    [InlineData(3, 2)]
    public void AFullWeekOrAMissedDayStartsAgainFromDayOne(int streak, int daysAgo)
    {
        // Streaks of 8 or 7 signed yesterday, and a streak of 3 with a day missed, all reset at
        // start and sign as day one for 200 coins with no tick.
        var game = SignedBefore(streak, daysAgo);
        string[] o = game.Play("show Canvas/signPanel/items", "click Canvas/signPanel/signBtn");
        Assert.Contains("[sdk] GameSign.resetSignNum", o[0]);
        Assert.DoesNotContain("tick", o[1]);
        Assert.Equal(200, (int)game.Data["coinsCount"]!);
    }

    [Fact]
    public void ShopSellsARandomLockedBallOfThePageAndRefusesTooFewCoinsOrNoPrice()
    {
        // 1800 coins with one price of 1000 in coinList2, and balls 9 to 16 already owned, so page
        // 1 has a single locked ball left.
        var game = At(1, d =>
        {
            d["coinsCount"] = 1800;
            d["coinList2"] = new System.Text.Json.Nodes.JsonArray(1000);
            for (int i = 9; i < 17; i++)
            {
                d["bulletList"]![i] = true;
            }
        });
        const string buy = "click Canvas/skinPanel/bulletView/tips/price/unlockBtn";
        // Trace: 1800 − 250 = 1550, then 1550 − 500 = 1050 on page 0. Page 1 then costs 1000,
        // leaving 50. With only 50 left, buying on page 0 fails with a tip.
        string[] o = game.Play("click Canvas/mainPanel/skinBtn", "show Canvas/skinPanel/bulletView/tips", buy,
            "show Canvas/skinPanel/coinCountTxt", buy, "wait 1.1", "show Canvas/skinPanel/bulletView/tips", buy, "wait 1.1", "data",
            "call Canvas/skinPanel CannonShot_SkinPanel.CurretnPage 1", "show Canvas/skinPanel/bulletView/tips", buy,
            "wait 1.1", "show Canvas/skinPanel/bulletView/tips", buy, "call Canvas/skinPanel CannonShot_SkinPanel.CurretnPage 0",
            buy, "show Canvas/skinPanel/tipTxt", "wait 1.1", "show Canvas/skinPanel/tipTxt",
            "call Canvas/skinPanel CannonShot_SkinPanel.CurretnPage 3", "show Canvas/skinPanel/bulletView/tips", buy,
            "click Canvas/skinPanel/gunBtn", "show Canvas/skinPanel");
        Assert.Contains("buyBulletCoin \"250\"", o[2]);
        Assert.Contains("coinCountTxt \"1550\"", o[4]);
        // Straight after a purchase the unlock button cannot be pressed again until about a second
        // has passed.
        Assert.Contains("unlockBtn is not interactable", o[5]);
        Assert.Contains("buyBulletCoin \"500\"", o[7]);
        // Skips the "data" echo and its newline to parse the saved JSON.
        var saved = System.Text.Json.Nodes.JsonNode.Parse(o[10][5..])!;
        // Two purchases plus one ball already owned give three owned among balls 0 to 8.
        Assert.Equal(3, saved["bulletList"]!.AsArray().Take(9).Count(b => (bool)b!));
        Assert.Contains("buyBulletCoin \"1000\"", o[12]);
        Assert.DoesNotContain("price", o[15]);
        Assert.Contains("unlockBtn is not active", o[16]);
        Assert.Contains("tipTxt", o[19]);
        // After the wait the refusal tip has gone, so the entry holds only the command.
        Assert.Equal("show Canvas/skinPanel/tipTxt", o[21]);
        // Page 3 shows tip3 with no price and an inactive unlock button, so nothing there can be
        // bought.
        Assert.Contains("tip3", o[23]);
        Assert.DoesNotContain("price", o[23]);
        Assert.Contains("unlockBtn is not active", o[24]);
        Assert.DoesNotContain("tips", o[26]);
        var data = game.Data;
        // 8 preset balls + ball 17 + 3 on page 0 = 12 owned. The price of 1000 was taken from
        // coinList2, leaving it empty.
        Assert.Equal(50, (int)data["coinsCount"]!);
        Assert.Equal(17, (int)data["currentBulletID"]!);
        Assert.Equal(12, data["bulletList"]!.AsArray().Count(b => (bool)b!));
        Assert.Empty(data["coinList2"]!.AsArray());
    }

    [Fact]
    public void OwnedSkinsAreChosenLockedOnesNotAndClosingReloadsWithTheCannon()
    {
        var game = At(1, d =>
        {
            d["bulletList"]![5] = true;
            d["gunList"]![4] = true;
        });
        // Ball 5 and cannon 4 were set as owned; clicking locked ball 6 or cannon 7 changes no
        // choice.
        string[] o = game.Play("click Canvas/mainPanel/skinBtn", "click Canvas/skinPanel/bulletView/bulletList/page0/bullet5",
            "click Canvas/skinPanel/bulletView/bulletList/page0/bullet6", "show Canvas/skinPanel/bulletView/bulletList/page0/bullet5",
            "click Canvas/skinPanel/gunBtn", "click Canvas/skinPanel/gunView/gunList/gun7", "click Canvas/skinPanel/gunView/gunList/gun4",
            "show Canvas/skinPanel/skinPos", "click Canvas/skinPanel/getCoinBtn", "click Canvas/skinPanel/closeBtn", "show Canvas", "show GameCol/Guan");
        Assert.Contains("curretnChoose", o[4]);
        Assert.DoesNotContain("Gun1", o[8]);
        // Cannon ID 4 shows as Gun5 in the preview spot, replacing Gun1.
        Assert.Contains("\n  Gun5 pos", o[8]);
        Assert.Contains("[sdk] openAd get_coin -> watched", o[9]);
        Assert.DoesNotContain("skinPanel", o[11]);
        // The watched coin ad adds 100, shown once the shop has closed.
        Assert.Contains("coinCount \"100\"", o[11]);
        Assert.Contains("Gun5(Clone)", o[12]);
        var data = game.Data;
        Assert.Equal(5, (int)data["currentBulletID"]!);
        Assert.Equal(4, (int)data["currentGunID"]!);
    }

    [Fact]
    public void ThePreviewFiresTheChosenBallEveryHalfSecondUntilTheShopCloses()
    {
        // Ball ID 2 spawns "Ball3" clones; after 1.1 s two have been fired.
        string[] o = At(1, d => d["currentBulletID"] = 2).Play("click Canvas/mainPanel/skinBtn", "wait 1.1", "show BallSkin", "wait 3",
            "show BallSkin", "leave Canvas/skinPanel/tanChuang", "show Canvas/skinPanel/tanChuang", "click Canvas/skinPanel/closeBtn", "wait 3.1", "show BallSkin");
        Assert.Equal(2, Regex.Count(o[3], @"Ball3\.\d\(Clone\)"));
        Assert.Equal(6, Regex.Count(o[5], @"\(Clone\)"));
        Assert.Contains("tanChuang anim=dianzi", o[7]);
        // Three seconds after closing the shop the preview holds nothing but itself.
        Assert.Equal("show BallSkin\nBallSkin pos=(0, 0, 0)", o[10]);
    }
}
