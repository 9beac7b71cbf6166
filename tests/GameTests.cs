/*
 * Plays whole scenarios through Play's scripted steps (wait, press, move, release, key); each test
 * calls Play.Start first. The tests then check state on Main, Game and scene objects, on-screen
 * texts and the prefs file. They cover level scoring, the score booster, broken lines, the time-up
 * screen with coins and best score, menu moves, the 3x4 unlock and pause. They also cover the task
 * panel and bonuses, the bad line, and the timed and counter gyros of late levels. Loops that wait
 * for a game event also stop once Main.GameStarted turns false, so none can run past the end of
 * the round.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    [Fact]
    public void Play3x3StartsAfterTwoSecondsAndLinkingTheTaskCompletesTheLevel()
    {
        Play.Start();
        // The start delay is pinned between 1.9 and 2.1 seconds: not started after 1.9 s, started
        // after another 0.2 s.
        Play.Run("wait 2", "press StartButton", "release", "press Play3x3Button", "release", "wait 1.9");
        Assert.False(Main.GameStarted);

        Play.Run("wait 0.2");
        Game game = Play.Get<Game>("Game");
        GameTask task = Play.Get<GameTask>("GameTask3x3");
        Assert.True(Main.GameStarted);
        // A 3x3 round starts with 30 seconds; the 3x4 test expects 40.
        Assert.Equal("30", Play.Text("TimeText"));
        Assert.All(task.TaskPointsId, id => Assert.Equal(task.RightTaskColor, task.TaskPoints[id].renderer.material.color));
        float time = game.GameTime;

        int linked = Play.Link(game);
        Play.Run("wait 1");

        // Level 1 in 3x3 pays 10 per gyro that Play.Link reports, so 5 linked gives 50, and the
        // level moves to 2.
        Assert.Equal(10 * linked, Game.CurGameScore);
        Assert.Equal((10 * linked).ToString(), Play.Text("ScoreText"));
        Assert.Equal(2, game.CurLvl);
        Assert.Equal("level 2", Play.Text("LevelMessageText"));
        // Over the one-second wait the clock may lose at most 0.3 seconds, so it must stand still
        // for most of the level change.
        Assert.InRange(game.GameTime, time - 0.3f, time);
    }

    [Fact]
    public void LevelScoreAddsImprovedGyrosAndDoublesWithAFullBooster()
    {
        Play.Start();
        Game game = Play.StartGame("3x3");
        ScoreBooster booster = Play.Get<ScoreBooster>("ScoreBooster");
        bool doubled = false;

        // Each pass links one task and stops at the first level where the booster reached its cap
        // of 80.
        while (!doubled && Main.GameStarted)
        {
            int before = booster.BoostPoints;
            int level = game.CurLvl;
            int linked = Play.Link(game);
            if (game.CurLvl == level)
            {
                continue; // the bad line, sweeping from level 10 on, crossed the path
            }
            int improved = game.Gyros3X3.Count(g => g.GetComponent<Gyro>().ConnectsCount >= game.ConnectsToImproveGyro);
            // The booster is expected to gain linked - 1 and cap at 80: with 75 before and 7
            // linked, min(80, 81) = 80, so that level counts as doubled.
            doubled = System.Math.Min(80, before + linked - 1) == 80;

            // Each gyro whose ConnectsCount reached ConnectsToImproveGyro adds another 10: 7
            // linked and 2 improved give +90, or +180 when doubled.
            Assert.Equal("+" + (linked * 10 + improved * 10) * (doubled ? 2 : 1), Play.Text("ScorePointsText"));
        }
        Assert.True(doubled);
    }

    [Fact]
    public void WrongTouchesAndEarlyReleaseBreakTheLine()
    {
        Play.Start();
        Game game = Play.StartGame("3x3");
        ScoreBooster booster = Play.Get<ScoreBooster>("ScoreBooster");
        // Six clean links take the game from level 1 to 7, the level that the last assert expects
        // to be unchanged.
        for (int i = 0; i < 6; i++)
        {
            Play.Link(game);
        }
        GameTask task = game.CurGameTask.GetComponent<GameTask>();
        int points = booster.BoostPoints;

        Play.Run("press Gyro3x3_" + task.TaskPointsId[0], "release");
        // A press and release on one task gyro nets -14 on the booster, so 20 points become 6.
        Assert.Equal(points + 1 - 15, booster.BoostPoints);

        // Touching a gyro outside the task clears the booster and stops dragging.
        Play.Run("press Gyro3x3_" + Enumerable.Range(0, 9).First(id => !task.TaskPointsId.Contains(id)), "release");
        Assert.Equal(0, booster.BoostPoints);
        Assert.False(game.CanDragLine);

        // Picks a task gyro with an accepted neighbour outside the task, so the move goes onto a
        // gyro the task doesn't include.
        int start = task.TaskPointsId.First(id => task.TaskConnects[id].AcceptedConnects.Any(n => !task.TaskPointsId.Contains(n)));
        int stranger = task.TaskConnects[start].AcceptedConnects.First(id => !task.TaskPointsId.Contains(id));
        Play.Run("press Gyro3x3_" + start);
        Assert.True(game.Gyros3X3[start].GetComponent<Gyro>().Linked);
        Play.Run("move Gyro3x3_" + stranger);

        // That move unlinks the start gyro, ends dragging and clears the booster without changing
        // the level.
        Assert.False(game.Gyros3X3[start].GetComponent<Gyro>().Linked);
        Assert.False(game.CanDragLine);
        Assert.Equal(0, booster.BoostPoints);
        Assert.Equal(7, game.CurLvl);
    }

    [Fact]
    public void TimeUpShowsTheScoreTurnsItIntoCoinsAndSavesOnlyABetterBest()
    {
        string prefs = Path.GetTempFileName();
        // Prefs start with 10 coins and a best of 50, so a score of 200 or more beats the best and
        // earns coins.
        File.WriteAllLines(prefs, new[] { "Coins=10", "Score3X3=50" });
        Play.Start(prefs);
        Game game = Play.StartGame("3x3");
        // Links with half-second gaps until the score reaches 200, then lets the 30-second clock
        // run out.
        while (Game.CurGameScore < 200 && Main.GameStarted)
        {
            Play.Link(game);
            Play.Run("wait 0.5");
        }
        int score = Game.CurGameScore;
        while (Main.GameStarted)
        {
            Play.Run("wait 0.5");
        }

        Assert.Equal(Main.State.GameScore, Main.GameState);
        Assert.Contains(Player.Roots, o => o.name == "TimeMessage(Clone)" && o.transform.GetChild(0).GetComponent<TextMesh>().text == "time's up");
        Play.Run("wait 3");
        // Coins grow by score / 100 in integer division: a score of 230 leaves 12 coins, and
        // CoinsText shows the 2 earned.
        Assert.Equal(10 + score / 100, Main.Coins);
        Assert.Equal(score, Main.Score3X3);
        Assert.Equal(score.ToString(), Play.Text("Score3x3Text"));
        Assert.Equal((score / 100).ToString(), Play.Text("CoinsText"));
        Assert.Equal("0", Play.Text("GameScoreText"));
        Assert.Contains("Score3X3=" + score, File.ReadAllLines(prefs));

        // A second round with no links ends at 0, so the first round's best stays in Main and in
        // the file.
        Play.Run("press RestartGameAfterShowScoreButton", "release", "wait 2");
        Assert.True(Main.GameStarted);
        Assert.Equal(0, Game.CurGameScore);
        Play.Run("wait 60");

        Assert.Equal(Main.State.GameScore, Main.GameState);
        Assert.Equal(score, Main.Score3X3);
        Assert.Contains("Score3X3=" + score, File.ReadAllLines(prefs));
    }

    [Fact]
    public void ScoreScreenLeadsToTheShopOrTheMainMenu()
    {
        Play.Start();
        Play.StartGame("3x3");
        // Waiting 60 seconds outlasts the 30-second round and reaches the score screen.
        Play.Run("wait 60", "press ShowShopAfterScoreButton", "release");
        Assert.Equal(Main.State.Shop, Main.GameState);
        Assert.Equal("ShopShow", Play.Played("Shop"));

        // Escape from the shop must lead to where Play3x3Button can be pressed; Escape in the main
        // menu requests quit.
        Play.Run("key Escape", "press Play3x3Button", "release", "wait 60", "press ExitToMenuAfterShowScoreButton", "release");
        Assert.Equal(Main.State.MainMenu, Main.GameState);
        Assert.Equal("StartMenuShow", Play.Played("StartMenu"));

        Play.Run("key Escape");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void Play3x4NeedsTrade6()
    {
        Play.Start();
        Play.Run("wait 2", "press StartButton", "release", "press Play3x4Button", "release");
        // Without TradeBought6 the 3x4 button only plays Sound6, and the game stays in the play
        // menu.
        Assert.Contains(Player.Roots, o => o.audio != null && o.audio.clip.name == "Sound6");
        Play.Run("wait 2");
        Assert.False(Main.GameStarted);
        Assert.Equal(Main.State.PlayMenu, Main.GameState);

        string prefs = Path.GetTempFileName();
        // With TradeBought6=1 saved, 3x4 starts with 40 seconds and pays 20 per linked gyro.
        File.WriteAllLines(prefs, new[] { "TradeBought6=1" });
        Play.Start(prefs);
        Game game = Play.StartGame("3x4");

        Assert.True(Main.GameStarted);
        Assert.Equal(Game.GameTyp.G3X4, game.GameType);
        Assert.Equal("40", Play.Text("TimeText"));
        int linked = Play.Link(game);
        Play.Run("wait 1");
        Assert.Equal(20 * linked, Game.CurGameScore);
    }

    [Fact]
    public void PauseHoldsTheGameUntilResumedRestartedOrLeft()
    {
        Play.Start();
        Game game = Play.StartGame("3x3");

        Play.Run("key Escape");
        float time = game.GameTime;
        Play.Run("wait 5");
        Assert.Equal(Main.State.Pause, Main.GameState);
        // Pause sets timeScale to 0.001, and Player.Frame scales each step by it. Five seconds
        // therefore advance game time by about 0.005, and the clock may lose at most 0.01.
        Assert.Equal(0.001f, Time.timeScale);
        Assert.True(AdvertisementHandler.Shown);
        Assert.True(Play.Get<Renderer>("BlackBg").enabled);
        Assert.InRange(game.GameTime, time - 0.01f, time);

        Play.Run("press UnpauseGameButton", "release", "wait 1");
        Assert.Equal(Main.State.Game, Main.GameState);
        Assert.Equal(1, Time.timeScale);
        Assert.False(AdvertisementHandler.Shown);
        // After unpausing, one second of play takes 0.9 to 1.1 off the clock.
        Assert.InRange(game.GameTime, time - 1.1f, time - 0.9f);

        Play.Link(game);
        // Restart from pause keeps the 3x3 type and sets the level back to 1.
        Play.Run("press PauseGameButton", "release", "press RestartGameButton", "release", "wait 2");
        Assert.Equal(Main.State.Game, Main.GameState);
        Assert.True(Main.GameStarted);
        Assert.Equal(Game.GameTyp.G3X3, game.GameType);
        Assert.Equal(1, game.CurLvl);

        Play.Run("key Escape", "press ExitToMenuButton", "release");
        Assert.Equal(Main.State.MainMenu, Main.GameState);
        Assert.False(Main.GameStarted);
        // Leaving the pause for the menu puts timeScale back to 1.
        Assert.Equal(1, Time.timeScale);

        Play.Run("key Escape");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void TaskPanelClosesOnTouchAndPlacedBonusesFollowTheBoughtTrades()
    {
        Play.Start();
        Game game = Play.StartGame("3x3");
        GameTask task = Play.Get<GameTask>("GameTask3x3");
        // Pressing the task panel closes it and plays GameTaskClose; the re-show button opens it
        // again with GameTaskShow.
        Play.Run("press GameTask3x3", "release");
        Assert.False(task.Showing);
        Assert.Equal("GameTaskClose", Play.Played("GameTask3x3"));
        Play.Run("press ReShowGameTaskButton", "release");
        Assert.True(task.Showing);
        Assert.Equal("GameTaskShow", Play.Played("GameTask3x3"));

        // Each pass presses the task panel and counts the bonus gyros then on the board, until 20
        // are counted or the round ends.
        for (int placed = 0; placed < 20 && Main.GameStarted; )
        {
            Play.Run("press GameTask3x3", "release");
            Gyro[] bonuses = game.Gyros3X3.Select(g => g.GetComponent<Gyro>()).Where(g => g.Bonus).ToArray();
            // At most one bonus shows at a time, and no other gyro shares its BonusImg mesh. With
            // these prefs its id is 0 or 4, and its image is rendered.
            Assert.InRange(bonuses.Length, 0, 1);
            Assert.All(bonuses, b => Assert.Single(game.Gyros3X3, g => g.transform.Find("BonusImg").GetComponent<MeshFilter>().sharedMesh == b.transform.Find("BonusImg").GetComponent<MeshFilter>().sharedMesh));
            placed += bonuses.Length;
            Assert.All(bonuses, g => Assert.Contains(g.BonusId, new[] { 0, 4 }));
            Assert.All(bonuses, g => Assert.True(g.transform.Find("BonusImg").renderer.enabled));
        }

        // Key E is expected to set the coins to 1000.
        Play.Run("key E");
        Assert.Equal(1000, Main.Coins);
    }

    [Fact]
    public void CaughtBonusesAddMultiplierTimeOrACoin()
    {
        string prefs = Path.GetTempFileName();
        // Marks TradeBought0 to TradeBought5 as bought; the test then expects bonus ids beyond 0
        // and 4.
        File.WriteAllLines(prefs, Enumerable.Range(0, 6).Select(i => "TradeBought" + i + "=1"));
        Play.Start(prefs);
        Game game = Play.StartGame("3x3");
        GameTask task = Play.Get<GameTask>("GameTask3x3");
        bool multiplier = false, time = false, coin = false;

        // Makes up to 3000 tries to catch one bonus of each kind, restarting from the score screen
        // whenever time has run out.
        for (int i = 0; i < 3000 && !(multiplier && time && coin); i++)
        {
            if (!Main.GameStarted)
            {
                Play.Run("press RestartGameAfterShowScoreButton", "release", "wait 2.1");
            }
            Play.Run("press GameTask3x3", "release");
            // Only a bonus on a task gyro is pressed.
            Gyro bonus = game.Gyros3X3.Select(g => g.GetComponent<Gyro>()).FirstOrDefault(g => g.Bonus && task.TaskPointsId.Contains(g.Id));
            if (bonus == null)
            {
                continue;
            }
            int id = bonus.BonusId, multiply = game.GameScoreMultiply, coins = Main.Coins;
            float gameTime = game.GameTime;

            Play.Run("press " + bonus.name, "release", "wait 0.2");

            Assert.False(bonus.Bonus);
            // Ids 0 to 3 raise the multiplier by id + 1 (id 2 adds 3). Ids 4 to 6 add id - 2
            // seconds (id 5 adds 3, less at most 0.3 used during the 0.2 s wait). Higher ids add
            // one coin, which is also saved to the prefs file.
            if (id < 4)
            {
                Assert.Equal(multiply + id + 1, game.GameScoreMultiply);
                multiplier = true;
            }
            else if (id < 7)
            {
                Assert.InRange(game.GameTime, gameTime + id - 2 - 0.3f, gameTime + id - 2);
                time = true;
            }
            else
            {
                Assert.Equal(coins + 1, Main.Coins);
                Assert.Contains("Coins=" + Main.Coins, File.ReadAllLines(prefs));
                coin = true;
            }
        }
        Assert.True(multiplier && time && coin);
    }

    [Fact]
    public void BadLineSweepsFromStageTenAndTouchingItResetsTheLine()
    {
        Play.Start();
        Game game = Play.StartGame("3x3");
        BadLine badLine = game.BadLine.GetComponent<BadLine>();
        // Links levels until the bad line turns on, which the asserts place at level 11 or later.
        while (!badLine.Enabled && Main.GameStarted)
        {
            Play.Link(game);
        }
        Assert.True(badLine.Enabled);
        Assert.InRange(game.CurLvl, 11, 1000);
        Assert.True(badLine.collider.enabled);
        Assert.True(badLine.BadLineEffect.renderer.enabled);
        Vector3 from = badLine.transform.position;
        Play.Run("wait 0.5");
        Assert.InRange((badLine.transform.position - from).magnitude, 1.5f, 1.7f);

        // Starts a line on a task gyro and drags onto the bad line, which switches it off and
        // clears every link and the booster.
        Play.Run("press Gyro3x3_" + game.CurGameTask.GetComponent<GameTask>().TaskPointsId[0], "move BadLine");

        Assert.False(badLine.Enabled);
        Assert.False(badLine.collider.enabled);
        Assert.False(badLine.BadLineEffect.renderer.enabled);
        Assert.False(game.CanDragLine);
        Assert.Equal(0, Play.Get<ScoreBooster>("ScoreBooster").BoostPoints);
        Assert.DoesNotContain(game.Gyros3X3, g => g.GetComponent<Gyro>().Linked);
    }

    [Fact]
    public void LateLevelsAddTimedGyrosToHoldAndBlinkingCounters()
    {
        Play.Start();
        Game game = Play.StartGame("3x3");
        GameTask task = Play.Get<GameTask>("GameTask3x3");
        BadLine badLine = game.BadLine.GetComponent<BadLine>();
        Gyro[] gyros = game.Gyros3X3.Select(g => g.GetComponent<Gyro>()).ToArray();
        // Timed gyros are sought only after level 80, and counter gyros only after level 120.
        while (game.CurLvl <= 80 && Main.GameStarted)
        {
            Play.Link(game);
        }
        Gyro timed = null;
        while (timed == null && Main.GameStarted)
        {
            Play.Run("press GameTask3x3", "release");
            timed = gyros.FirstOrDefault(g => g.Timed && task.TaskPointsId.Contains(g.Id));
        }
        GameObject shape = Program.Lookup("TimeShape(Clone)", Player.Roots);
        // The TimeShape clone is expected at the timed gyro's x.
        Assert.Equal(timed.transform.position.x, shape.transform.position.x);
        // Waits for the bad line to switch off so it cannot cross the pointer during the hold.
        do
        {
            Play.Run("wait 0.3");
        }
        while (badLine.Enabled);
        float time = game.GameTime;

        Play.Run("press " + timed.name);
        Assert.True(game.TimeShapeStarted);
        Assert.Equal("TimeShapeStart", shape.animation.lastPlayed);
        // Holding the timed gyro for 1.3 seconds finishes its shape. TimeShapeHide plays, the gyro
        // is no longer timed, and the clock has lost 0.2 to 0.45 seconds.
        Play.Run("wait 1.3", "release");

        Assert.False(game.TimeShapeStarted);
        Assert.False(timed.Timed);
        Assert.Equal("TimeShapeHide", shape.animation.lastPlayed);
        Assert.InRange(game.GameTime, time - 0.45f, time - 0.2f);

        List<int> path = null; // a task ending on the timed gyro, held until its shape ends with the pointer off the gyros
        while (path == null && Main.GameStarted)
        {
            Play.Run("press GameTask3x3", "release");
            path = new List<int>(task.TaskPointsId);
            // Reversing puts a timed first gyro last; a task with no timed end is dropped and the
            // panel is pressed again.
            if (gyros[path[0]].Timed)
            {
                path.Reverse();
            }
            path = gyros[path[path.Count - 1]].Timed ? path : null;
        }
        while (badLine.Enabled)
        {
            Play.Run("wait 0.3");
        }
        int level = game.CurLvl;
        Play.Run("press " + gyros[path[0]].name);
        Play.Run(path.Skip(1).Select(id => "move " + gyros[id].name).ToArray());
        // Resting 1.1 s on ScoreText before release is expected to finish the level, raising it by
        // exactly one.
        Play.Run("move ScoreText", "wait 1.1", "release");
        Assert.Equal(level + 1, game.CurLvl);

        while (game.CurLvl <= 120 && Main.GameStarted)
        {
            Play.Link(game);
        }
        Gyro counter = null;
        while (counter == null && Main.GameStarted)
        {
            Play.Run("press GameTask3x3", "release");
            counter = gyros.FirstOrDefault(g => g.CounterActve && task.TaskPointsId.Contains(g.Id));
        }
        Assert.NotNull(Program.Lookup("CounterEffect(Clone)", Player.Roots));
        // A counter gyro's Counter flag must change within 0.6 s; the loop then waits for it to be
        // on, with the bad line off, before pressing.
        bool on = counter.Counter;
        Play.Run("wait 0.6");
        Assert.NotEqual(on, counter.Counter);
        while (!counter.Counter || badLine.Enabled)
        {
            Play.Run("wait 0.6");
        }

        // Pressing the counter gyro then stops dragging and switches the counter off.
        Play.Run("press " + counter.name);

        Assert.False(game.CanDragLine);
        Assert.False(counter.CounterActve);
    }
}
