/*
 * Drives the menus with scripted input after a fresh Play.Start and checks the resulting
 * Main.GameState, the animation each menu last played, the music and quit requests. Each test
 * begins a new run with its own prefs file, so the checks depend only on the order of waits,
 * presses, moves and releases within that test.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void MainMenuShowsAfterOneSecondWithMusic()
    {
        Play.Start();
        // The start menu animation has not played at 0.9 s; the next 0.2 s crosses the one-second
        // mark.
        Play.Run("wait 0.9");
        Assert.Null(Play.Played("StartMenu"));

        Play.Run("wait 0.2");

        Assert.Equal("StartMenuShow", Play.Played("StartMenu"));
        Assert.Equal(Main.State.MainMenu, Main.GameState);
        // The music source on SoundManager is already playing once the menu shows.
        Assert.True(Play.Get<AudioSource>("SoundManager").isPlaying);
    }

    [Fact]
    public void StartButtonOpensPlayMenuWithLocked3x4()
    {
        Play.Start();
        // A press alone changes nothing; the state moves on only at the release.
        Play.Run("wait 2", "press StartButton");
        Assert.Equal(Main.State.MainMenu, Main.GameState);

        Play.Run("release");

        Assert.Equal(Main.State.PlayMenu, Main.GameState);
        Assert.Equal("PlayMenuShow", Play.Played("PlayMenu"));
        // On a fresh prefs file the 3x4 label uses TextMat[1], the locked look; the shop test
        // expects TextMat[0] after trade 6 is bought.
        Assert.Same(Play.Get<MainMenu>("MainMenu").TextMat[1], Play.Get<Renderer>("Play3x4Text").material);
    }

    [Fact]
    public void ReleaseOffThePressedButtonCancelsIt()
    {
        Play.Start();
        // Pressing Start and releasing over Exit triggers neither button: the state stays MainMenu
        // and no quit is requested.
        Play.Run("wait 2", "press StartButton", "move ExitButton", "release");

        Assert.Equal(Main.State.MainMenu, Main.GameState);
        Assert.False(Application.quitRequested);
    }

    [Fact]
    public void EscapeLeavesEachMenuTheWayItsStateMaps()
    {
        Play.Start();
        Play.Run("wait 2", "press StartButton", "release", "press ShowShopButton", "release");
        Assert.Equal(Main.State.Shop, Main.GameState);

        // Escape walks back up from Promo to Shop, Shop to PlayMenu, ScoreBoard to PlayMenu and
        // PlayMenu to MainMenu, and on MainMenu it requests quit.
        Play.Run("press OpenPromoButton", "release");
        Assert.Equal(Main.State.Promo, Main.GameState);
        Play.Run("key Escape");
        Assert.Equal(Main.State.Shop, Main.GameState);
        Play.Run("key Escape");
        Assert.Equal(Main.State.PlayMenu, Main.GameState);

        Play.Run("press ShowHighScoreButton", "release");
        Assert.Equal(Main.State.ScoreBoard, Main.GameState);
        Play.Run("key Escape");
        Assert.Equal(Main.State.PlayMenu, Main.GameState);

        Play.Run("key Escape");
        Assert.Equal(Main.State.MainMenu, Main.GameState);
        // Returning to the main menu replays its show animation.
        Assert.Equal("StartMenuShow", Play.Played("StartMenu"));
        Assert.False(Application.quitRequested);

        Play.Run("key Escape");
        Assert.True(Application.quitRequested);
    }
}
