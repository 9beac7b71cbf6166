/*
 * Checks what Play.Start leaves behind. With an empty prefs file it writes the defaults back and
 * creates ads; with a seeded file it loads each saved key into Main's statics, the score labels
 * and the audio volume.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartSavesDefaultsAndCreatesAds()
    {
        // An empty temp file counts as a first start: PlayerName=Player and EnableSound=1 are
        // written to it.
        Play.Start();

        Assert.Equal("Player", Main.PlayerName);
        Assert.Contains("PlayerName=Player", File.ReadAllLines(Play.Prefs));
        Assert.Contains("EnableSound=1", File.ReadAllLines(Play.Prefs));
        Assert.Equal(1, AudioListener.volume);
        Assert.True(AdvertisementHandler.Created);
        Assert.NotNull(GameObject.Find("RateButton"));
    }

    [Fact]
    public void StartLoadsWhatWasSaved()
    {
        string prefs = Path.GetTempFileName();
        File.WriteAllLines(prefs, new[] { "Coins=120", "Score3X3=50", "Score3X4=70", "TradeBought7=1", "CodeActivated2=1", "PlayerName=Player4", "EnableSound=0", "GameRated=1" });

        Play.Start(prefs);

        Assert.Equal(120, Main.Coins);
        Assert.Equal("50", Play.Text("Score3x3Text"));
        Assert.Equal("70", Play.Text("Score3x4Text"));
        Assert.True(Main.TradeBought[7]);
        Assert.False(Main.TradeBought[6]);
        Assert.True(Main.CodeActivated[2]);
        Assert.Equal("Player4", Main.PlayerName);
        Assert.Equal(0, AudioListener.volume);
        // With TradeBought7=1 saved, ads are disabled and not created, and with GameRated=1 the
        // rate button is absent.
        Assert.False(AdvertisementHandler.Created);
        Assert.True(AdvertisementHandler.AdsDisabled);
        Assert.Null(GameObject.Find("RateButton"));
    }
}
