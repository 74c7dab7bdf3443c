// Stand-in for the game's leaderboard server (Leaderboard.aspx on localhost:45291), which is not
// here. It holds the scores in memory only, and /ip stands in for the address lookup.
using System.Globalization;
using System.Xml.Linq;

var scores = new List<XElement>();
var app = WebApplication.Create(args);

app.MapGet("/Leaderboard.aspx", (string post) =>
{
    lock (scores)
    {
        if (post != null)
        {
            // post=<request>|<timestrp>|<score>|<moves>|<address>
            string[] fields = post.Split('|');
            if (fields.Length < 5)
            {
                return Results.BadRequest();
            }
            scores.Add(new XElement("Table",
                new XElement("PlayerId", fields[4]),
                new XElement("Score", fields[2]),
                new XElement("Moves", fields[3]),
                new XElement("TimestampUTC", DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture))));
            return Results.Ok();
        }
        var board = new XElement("Leaderboard",
            scores.OrderByDescending(table => int.TryParse((string)table.Element("Score"), out int score) ? score : int.MinValue));
        return Results.Content(board.ToString(SaveOptions.DisableFormatting), "text/xml");
    }
});

app.MapGet("/ip", (HttpContext context) => context.Connection.RemoteIpAddress.ToString());

app.Run("http://localhost:45291");
