// Replacement for the online leaderboard that HighScoreBoard talks to over WWW, written from its
// calls: one board for every code in the URL, kept in memory while the program runs, on Kestrel at
// 127.0.0.1 and the port given. Requests in a proxy's absolute form are answered too, so
// http_proxy=http://127.0.0.1:PORT points the game's own URLs at it.
using System.Collections.Concurrent;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;

namespace Leaderboard
{
    public static class Board
    {
        public static void Main(string[] args)
        {
            Build(args.Length > 0 ? int.Parse(args[0]) : 5080).Run();
        }

        /// <summary>
        /// GET /lb/CODE/add/NAME/SCORE stores that name's score in place of its earlier one;
        /// GET /lb/CODE/pipe answers one "name|score" line an entry, best first.
        /// </summary>
        public static WebApplication Build(int port)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            builder.Logging.ClearProviders();
            WebApplication app = builder.Build();
            ConcurrentDictionary<string, int> scores = new ConcurrentDictionary<string, int>();
            app.MapGet("/lb/{code}/add/{name}/{score:int}", (string name, int score) =>
            {
                scores[name] = score;
                return "OK";
            });
            app.MapGet("/lb/{code}/pipe", () =>
                string.Concat(scores.OrderByDescending(entry => entry.Value).Select(entry => entry.Key + "|" + entry.Value + "\n")));
            return app;
        }
    }
}
