/*
 * Opens the shop from seeded prefs files and checks trades, the draggable pivot, the store
 * purchase, promo codes, the sound switch and the rate button. Each test checks Main's statics,
 * the prefs file on disk and which objects are left in the scene. OpenShop writes the given lines
 * as the prefs file before Play.Start, so each test's starting coins and flags come from that
 * file. Tests that call Play.Start again with the same path check what a new run loads from it.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Returns the prefs path so the test can read back what the game saved; with no arguments the
    /// file is empty, as on a first start.
    /// </summary>
    static string OpenShop(params string[] saved)
    {
        string prefs = Path.GetTempFileName();
        File.WriteAllLines(prefs, saved);
        Play.Start(prefs);
        Play.Run("wait 2", "press StartButton", "release", "press ShowShopButton", "release");
        return prefs;
    }

    [Fact]
    public void CoinTradeIsBoughtOnceWhenAffordable()
    {
        string prefs = OpenShop("Coins=600");
        Shop shop = Play.Get<Shop>("Shop");
        Assert.Equal("600", Play.Text("ShopCoinsText"));
        // With 600 coins, trade 6's price label uses TextMats[0], the affordable look.
        Assert.Same(shop.TextMats[0], Play.Get<Renderer>("TradePriceText6").material);

        // Trade 6 costs 500: 600 - 500 leaves the 100 checked below, saved as Coins=100.
        Play.Run("press TradeBuyButton6", "release");

        Assert.Equal(100, Main.Coins);
        Assert.True(Main.TradeBought[6]);
        Assert.Contains("Coins=100", File.ReadAllLines(prefs));
        Assert.Contains("TradeBought6=1", File.ReadAllLines(prefs));
        // A bought trade's price and button can no longer be found in the scene, and its bought
        // image is active.
        Assert.Null(Program.Lookup("TradePriceText6", Player.Roots));
        Assert.Null(Program.Lookup("TradeBuyButton6", Player.Roots));
        Assert.True(Program.Lookup("BoughtImg6", Player.Roots).active);
        // Price labels are restyled for the new balance: trade 0 keeps TextMats[0], while trade 1
        // now gets TextMats[1], since it costs more than 100.
        Assert.Same(shop.TextMats[0], Play.Get<Renderer>("TradePriceText0").material);
        Assert.Same(shop.TextMats[1], Play.Get<Renderer>("TradePriceText1").material);

        // An unaffordable trade leaves the coins and its flag unchanged, keeps its button and
        // plays the Sound6 clip.
        Play.Run("press TradeBuyButton1", "release");
        Assert.Equal(100, Main.Coins);
        Assert.False(Main.TradeBought[1]);
        Assert.Contains(Player.Roots, o => o.audio != null && o.audio.clip.name == "Sound6");
        Assert.NotNull(Program.Lookup("TradeBuyButton1", Player.Roots));
        Assert.Equal("100", Play.Text("ShopCoinsText"));

        Play.Run("key Escape");
        Assert.Equal(Main.State.PlayMenu, Main.GameState);
        // After this purchase, the play menu's 3x4 label uses TextMat[0] instead of the locked
        // TextMat[1].
        Assert.Same(Play.Get<MainMenu>("MainMenu").TextMat[0], Play.Get<Renderer>("Play3x4Text").material);
    }

    [Fact]
    public void ShopPivotDragsWithinRangeAndAFlingCoastsToItsEnd()
    {
        OpenShop();
        Transform pivot = Play.Get<Transform>("ShopPivot");

        // Dragging from the pivot to ScoreText puts it at x = 6 and to TimeText at x = 0;
        // releasing after that drag and waiting a second leaves it where it was dropped.
        Play.Run("press ShopPivot", "move ScoreText");
        Assert.Equal(6, pivot.position.x);
        Play.Run("move TimeText");
        Assert.Equal(0, pivot.position.x);
        Play.Run("release", "wait 1");
        Assert.Equal(0, pivot.position.x);

        // This drag, released right after the move, coasts on to x = 14 within a second instead of
        // stopping at 6.
        Play.Run("press ShopPivot", "wait 0.2", "move ScoreText", "release", "wait 1");
        Assert.Equal(14, pivot.position.x);
    }

    [Fact]
    public void NoAdsWaitsForTheStoreToReportThePurchase()
    {
        string prefs = OpenShop();
        // Purchase buttons only record the requested product id in AndroidPurchases.Requested.
        Play.Run("press TestSaleButton", "release");
        Assert.Equal("android.test.purchased", AndroidPurchases.Requested);

        // Two seconds after noads is requested nothing is granted: the trade stays unbought and
        // its button stays.
        Play.Run("press TradeBuyButton7", "release", "wait 2");
        Assert.Equal("noads", AndroidPurchases.Requested);
        Assert.False(Main.TradeBought[7]);
        Assert.NotNull(Program.Lookup("TradeBuyButton7", Player.Roots));

        // Once the product appears in Bought, the game disables ads, marks trade 7 bought and
        // saves it within 1.1 s without further input.
        AndroidPurchases.Bought.Add("noads");
        Play.Run("wait 1.1");

        Assert.True(AdvertisementHandler.AdsDisabled);
        Assert.True(Main.TradeBought[7]);
        Assert.Contains("TradeBought7=1", File.ReadAllLines(prefs));
        Assert.Null(Program.Lookup("TradePriceText7", Player.Roots));
        Assert.Null(Program.Lookup("TradeBuyButton7", Player.Roots));
        Assert.True(Program.Lookup("BoughtImg7", Player.Roots).active);

        // A restart from the same file loads TradeBought7, so ads are not created.
        Play.Start(prefs);
        Assert.False(AdvertisementHandler.Created);
    }

    [Fact]
    public void PromoCodesPayOnceAndUnknownOnesBuzz()
    {
        string prefs = OpenShop();
        // Five letters only fill CodeText.
        Play.Run("press OpenPromoButton", "release", "press L", "press K", "press L", "press R", "press L");
        Assert.Equal("LKLRL", Play.Text("CodeText"));

        // The sixth letter completes a code that pays 100 coins, sets and saves CodeActivated[0],
        // and clears the entry.
        Play.Run("press L");
        Assert.Equal(100, Main.Coins);
        Assert.True(Main.CodeActivated[0]);
        Assert.Contains("CodeActivated0=1", File.ReadAllLines(prefs));
        Assert.Equal("ACTIVATED", Play.Text("TimeMessageText"));
        Assert.Equal("", Play.Text("CodeText"));

        // Entering the same code again pays nothing, since CodeActivated[0] is already set.
        Play.Run("press L", "press K", "press L", "press R", "press L", "press L");
        Assert.Equal(100, Main.Coins);

        // Six R presses form no code: the coins stay, the entry is cleared and Sound6 plays.
        Play.Run("wait 2", "press R", "press R", "press R", "press R", "press R", "press R");
        Assert.Equal(100, Main.Coins);
        Assert.Equal("", Play.Text("CodeText"));
        Assert.Contains(Player.Roots, o => o.audio != null && o.audio.clip.name == "Sound6");

        // A different code adds 500, taking the balance from 100 to 600.
        Play.Run("press K", "press K", "press R", "press L", "press K", "press R");
        Assert.Equal(600, Main.Coins);

        Play.Run("press ExitToShopAfterPromoButton", "release");
        Assert.Equal(Main.State.Shop, Main.GameState);
    }

    [Fact]
    public void SwitchSoundFlipsTheSoundAndTheNextStartKeepsIt()
    {
        string prefs = Path.GetTempFileName();
        Play.Start(prefs);
        SwitchButton button = Play.Get<SwitchButton>("SwitchSoundButton");
        // A fresh start shows Images[1], the look for sound on.
        Assert.Same(button.Images[1].AtlasUv, Play.Get<MeshFilter>("SwitchSoundImg").mesh.uv);

        // Pressing the switch sets the listener volume to 0, saves EnableSound=0 and shows
        // Images[0].
        Play.Run("wait 2", "press SwitchSoundButton", "release");

        Assert.False(Main.EnableSound);
        Assert.Equal(0, AudioListener.volume);
        Assert.Contains("EnableSound=0", File.ReadAllLines(prefs));
        Assert.Same(button.Images[0].AtlasUv, Play.Get<MeshFilter>("SwitchSoundImg").mesh.uv);

        // A new run from the same file keeps volume 0 and the off image, and the next press turns
        // the sound back on and saves EnableSound=1.
        Play.Start(prefs);
        Play.Run("wait 0.1");
        Assert.Equal(0, AudioListener.volume);
        Assert.Same(Play.Get<SwitchButton>("SwitchSoundButton").Images[0].AtlasUv, Play.Get<MeshFilter>("SwitchSoundImg").mesh.uv);

        Play.Run("wait 2", "press SwitchSoundButton", "release");
        Assert.Equal(1, AudioListener.volume);
        Assert.Contains("EnableSound=1", File.ReadAllLines(prefs));
    }

    [Fact]
    public void RateOpensTheStoreAndRemovesItsButtonForGood()
    {
        string prefs = Path.GetTempFileName();
        Play.Start(prefs);
        // Console output is captured, and restored in finally even if a step throws, so the test
        // can see the OpenURL line that the rate press writes.
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            Play.Run("wait 2", "press RateButton", "release");
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.Contains("OpenURL market://details?id=com.example.games.linker", output.ToString());
        // GameRated=1 is saved and the button stays gone after a restart from the same file.
        Assert.Contains("GameRated=1", File.ReadAllLines(prefs));
        Assert.Null(GameObject.Find("RateButton"));

        Play.Start(prefs);
        Assert.Null(GameObject.Find("RateButton"));
    }
}
