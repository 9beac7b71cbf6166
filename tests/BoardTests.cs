/*
 * Starts a local leaderboard web app on a free port and sends the game's HTTP requests to it
 * through HttpClient's process-wide default proxy. It then drives the menus to the high-score
 * screen and checks the texts and the saved player name. With no server on that port, every row
 * reads no connect while the player's own total still shows.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Leaderboard;
using Microsoft.AspNetCore.Builder;
using Xunit;

public class BoardTests
{
    /// <summary>
    /// Starts with those prefs and opens the board, the leaderboard's URLs proxied to that port.
    /// </summary>
    static void ShowHighScore(string prefs, int port, params string[] saved)
    {
        File.WriteAllLines(prefs, saved);
        Play.Start(prefs);
        // Set before the menu presses, so requests made from then on reach the local server.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
        Play.Run("wait 2", "press StartButton", "release", "press ShowHighScoreButton", "release", "wait 0.1");
    }

    [Fact]
    public async Task NewPlayersAreNumberedBySubmittedTotalsAndShownBestFirst()
    {
        int port = Play.FreePort();
        WebApplication board = Board.Build(port);
        await board.StartAsync();
        try
        {
            string first = Path.GetTempFileName(), second = Path.GetTempFileName();
            ShowHighScore(first, port, "Score3X3=100", "Score3X4=20");
            Assert.Contains("PlayerName=Player0", File.ReadAllLines(first));

            ShowHighScore(second, port, "Score3X3=500");

            Assert.Equal("Player1", Main.PlayerName);
            Assert.Contains("PlayerName=Player1", File.ReadAllLines(second));
            // Totals sum a player's saved scores: 100 + 20 gives 120 for Player0, and Player1 has
            // 500. They are listed best first over nine rows, and the seven empty rows read none.
            Assert.Equal(" 500 \n 120 \n" + string.Concat(Enumerable.Repeat("none\n", 7)), Play.Text("HighScoreText"));
            Assert.Equal(">\n" + new string('\n', 8), Play.Text("Pointer"));
            Assert.Equal(" 500 ", Play.Text("ScoreCountText"));
        }
        finally
        {
            await board.StopAsync();
        }
    }

    [Fact]
    public void WithoutAServerEveryLineReadsNoConnect()
    {
        ShowHighScore(Path.GetTempFileName(), Play.FreePort(), "Score3X3=100");

        Assert.Equal(string.Concat(Enumerable.Repeat("no connect\n", 9)), Play.Text("HighScoreText"));
        Assert.Equal(" 100 ", Play.Text("ScoreCountText"));
    }
}
