/*
 * Drives one Game1 with simulated taps, then checks the requests it sends to a local HTTP listener
 * and the private leaderboard list it keeps. GameFixture queues every game call onto one worker
 * thread, and a second thread records each decoded request URL and answers it with whatever Reply
 * the test has set. The game and its board outlive each test and only the recorded requests are
 * cleared, so tests that compare the board first load a known one. Tap presses, runs a frame,
 * waits for the expected number of requests, then releases.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace LeaderBoard.Tests
{
    /// <summary>
    /// One Game1, joined as Program joins it, made and run frame by frame on one thread of its own, and
    /// a listener on the port that Game1 asks, answering what the test sets and recording what it was asked.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public Game1 Game;
        /// <summary>
        /// A single background thread drains this queue, so actions run one at a time in the order
        /// they were added.
        /// </summary>
        readonly BlockingCollection<Action> gameThreadWork = new BlockingCollection<Action>();
        /// <summary>
        /// The listener thread adds to this list while tests read it, so both sides lock on the
        /// list itself.
        /// </summary>
        public readonly List<string> Requests = new List<string>();
        /// <summary>
        /// Called on the listener thread for every request, so a test must set it before tapping.
        /// </summary>
        public Func<string, (int Status, string Body)> Reply;
        readonly HttpListener listener = new HttpListener();

        public GameFixture()
        {
            // Sends the address lookup to this same listener, where it is recorded as "/ip" ahead
            // of the post.
            Environment.SetEnvironmentVariable("LEADERBOARD_ADDRESS_LOOKUP", "http://localhost:45291/ip");
            listener.Prefixes.Add("http://localhost:45291/");
            listener.Start();
            // GetContext blocks, so serving needs its own thread; as a background thread it never
            // keeps the process alive.
            new Thread(Serve) { IsBackground = true }.Start();

            new Thread(() => { foreach (Action action in gameThreadWork.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            OnGameThread(() =>
            {
                // Built inside the queued action so the game and its graphics device belong to the
                // worker thread.
                Game = new Game1();
                ((GraphicsDeviceManager)Game.Services.GetService(typeof(IGraphicsDeviceManager))).IsFullScreen = false;
                // The first frame initializes the game and loads content, which the asset test
                // reads without running a frame of its own.
                Game.RunOneFrame();
            });
        }

        /// <summary>Runs <paramref name="action"/> on the thread that made the game, as MonoGame
        /// requires, and rethrows what it throws.</summary>
        public void OnGameThread(Action action)
        {
            var done = new TaskCompletionSource<bool>();
            gameThreadWork.Add(() => { try { action(); done.SetResult(true); } catch (Exception e) { done.SetException(e); } });
            // Blocks the caller until the worker has run the action; GetResult rethrows the
            // action's own exception. Calling this from the worker thread would wait forever,
            // since only that thread can run the action.
            done.Task.GetAwaiter().GetResult();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // An HttpListenerException from GetContext ends this thread quietly.
                try { context = listener.GetContext(); } catch (HttpListenerException) { return; }
                // Decoded so tests compare plain text: for example "%7C" becomes the "|" that the
                // post pattern matches.
                string asked = WebUtility.UrlDecode(context.Request.RawUrl);
                lock (Requests) Requests.Add(asked);
                (int status, string body) = Reply(asked);
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
            // Disposed on the worker thread, and before CompleteAdding, because that call ends the
            // worker's loop.
            OnGameThread(Game.Dispose);
            gameThreadWork.CompleteAdding();
        }
    }

    public class Game1Tests : IClassFixture<GameFixture>
    {
        /// <summary>
        /// Fields follow Board's order, so a formatted row and a Board entry line up item by item.
        /// </summary>
        const string Row = "<Table><PlayerId>{0}</PlayerId><Score>{1}</Score><Moves>{2}</Moves><TimestampUTC>{3}</TimestampUTC></Table>";

        readonly GameFixture fixture;

        public Game1Tests(GameFixture fixture)
        {
            this.fixture = fixture;
            // xUnit builds a new Game1Tests for each test but keeps the fixture, so only requests
            // from the current test remain.
            lock (fixture.Requests) fixture.Requests.Clear();
        }

        /// <summary>
        /// Looks the field up by name at run time; renaming it in Game1 breaks the tests only when
        /// they run.
        /// </summary>
        T Field<T>(string name) => (T)typeof(Game1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fixture.Game);

        List<string[]> Board => Field<List<LeaderboardEntry>>("leaderboard").Select(e => new[] { e.PlayerId, e.Score, e.Moves, e.TimestampUTC }).ToList();

        /// <summary>
        /// For example, Scores() yields "&lt;Leaderboard&gt;&lt;/Leaderboard&gt;", a board with no
        /// Table.
        /// </summary>
        static string Scores(params string[] rows) => "<Leaderboard>" + string.Concat(rows) + "</Leaderboard>";

        /// <summary>Touches (x, y) through the touch stand-in's feed and runs a frame, waits until the game
        /// has asked <paramref name="requests"/> times and the last reply has had time to be handled,
        /// then lifts the finger. No frame is drawn while a reply may be changing the board.</summary>
        List<string> Tap(int x, int y, int requests = 1)
        {
            fixture.OnGameThread(() =>
            {
                MouseTouchPanel.Feed(TouchLocationState.Pressed, new Vector2(x, y));
                fixture.Game.RunOneFrame();
            });
            // Polls at most 100 times 50 ms, about five seconds, and then carries on even if fewer
            // requests came.
            for (int i = 0; i < 100 && fixture.Requests.Count < requests; i++) Thread.Sleep(50);
            Thread.Sleep(300);
            fixture.OnGameThread(() =>
            {
                MouseTouchPanel.Feed(TouchLocationState.Released, new Vector2(x, y));
                fixture.Game.RunOneFrame();
                fixture.Game.RunOneFrame();
            });
            lock (fixture.Requests) return fixture.Requests.ToList();
        }

        List<string> GetScores(int status, string body)
        {
            fixture.Reply = asked => (status, body);
            // The point (384, 724) is inside the get-scores button, and (96, 724) is inside the
            // post button; the frame test checks both points.
            return Tap(384, 724);
        }

        List<string> ShowTwoRows() => GetScores(200, Scores(string.Format(Row, "a", "9", "1", "2026-12-13T10:00:00Z"), string.Format(Row, "b", "5", "2", "2026-12-12T10:00:00Z")));

        [Fact]
        public void StartLoadsTheThreeAssetsAndDrawsAFrame()
        {
            Assert.Equal(new Rectangle(0, 0, 96, 48), Field<Texture2D>("GetScoresButton").Bounds);
            Assert.Equal(new Rectangle(0, 0, 96, 48), Field<Texture2D>("PostScoreButton").Bounds);
            Assert.NotNull(Field<SpriteFont>("spriteFont"));
            Color[] pixels = new Color[480 * 800];
            fixture.OnGameThread(() =>
            {
                fixture.Game.RunOneFrame();
                fixture.Game.GraphicsDevice.GetBackBufferData(pixels);
            });
            Assert.Equal(Color.CornflowerBlue, pixels[0]);
            // Pixels are stored row by row in a 480-wide buffer, so 724 * 480 + 96 = 347616 is the
            // point (96, 724).
            Assert.NotEqual(Color.CornflowerBlue, pixels[724 * 480 + 96]);
            Assert.NotEqual(Color.CornflowerBlue, pixels[724 * 480 + 384]);
        }

        [Fact]
        public void GetScoresShowsEveryRowInOrder()
        {
            List<string> asked = ShowTwoRows();

            Assert.Equal(new[] { "/Leaderboard.aspx?request=1" }, asked);
            Assert.Equal(new[] { new[] { "a", "9", "1", "2026-12-13T10:00:00Z" }, new[] { "b", "5", "2", "2026-12-12T10:00:00Z" } }, Board);
        }

        [Theory]
        [InlineData("203.0.113.7")]
        [InlineData("203.0.113.7&x=1#y")]
        public void PostScoreSendsAScoreWithTheLookedUpAddress(string address)
        {
            // Answers "/ip" with the address under test and every other request with an empty 200
            // reply.
            fixture.Reply = asked => (200, asked == "/ip" ? address : "");

            List<string> asked = Tap(96, 724, 2);

            Assert.Equal("/ip", asked[0]);
            // The post carries 1, 21, score, moves and address, separated by pipes. The second
            // address contains & and #, and Regex.Escape plus the anchored end require it to
            // arrive whole.
            Match post = Regex.Match(asked[1], @"^/Leaderboard\.aspx\?post=1\|21\|(\d+)\|(\d+)\|" + Regex.Escape(address) + "$");
            Assert.True(post.Success, asked[1]);
            Assert.InRange(int.Parse(post.Groups[1].Value), 0, 998);
            Assert.InRange(int.Parse(post.Groups[2].Value), 0, 99);
        }

        [Theory]
        [InlineData(200, "<Scores><Table><PlayerId>c</PlayerId><Score>1</Score><Moves>1</Moves><TimestampUTC>2026-12-11T00:00:00Z</TimestampUTC></Table></Scores>")]
        [InlineData(200, "<Leaderboard><Table><PlayerId>c</PlayerId><Score>1</Score><Moves>1</Moves><TimestampUTC>2026-12-11T00:00:00Z</TimestampUTC></Table></Leaderboard><Leaderboard></Leaderboard>")]
        [InlineData(200, "<Leaderboard><Table><PlayerId>c</Table></Leaderboard>")]
        [InlineData(200, "<Leaderboard><Table><PlayerId>c</PlayerId><Score>1</Score><Moves>1</Moves><TimestampUTC>2026-12-11T00:00:00Z</TimestampUTC></Table><Table><PlayerId>d</PlayerId><Score>1</Score><TimestampUTC>2026-12-11T00:00:00Z</TimestampUTC></Table></Leaderboard>")]
        [InlineData(500, "<Leaderboard></Leaderboard>")]
        public void AReplyWithoutOneLeaderboardOrThatFailsKeepsTheBoard(int status, string body)
        {
            // Loads the known two-row board first, since the board survives from whichever test
            // ran before.
            ShowTwoRows();
            List<string[]> before = Board;

            GetScores(status, body);

            Assert.Equal(before, Board);
        }

        [Fact]
        public void ALeaderboardWithNoTableClearsTheBoard()
        {
            ShowTwoRows();

            GetScores(200, Scores());

            Assert.Empty(Board);
        }

        [Fact]
        public void AFailedAddressLookupPostsNothing()
        {
            fixture.Reply = asked => (500, "");

            // The lookup fails, so only "/ip" is asked; Tap still waits out its full poll for a
            // second request.
            Assert.Equal(new[] { "/ip" }, Tap(96, 724, 2));
        }

        [Fact]
        public void ATapOutsideBothButtonsAsksForNothing()
        {
            // (240, 400) is the middle of the 480x800 screen, well above both buttons at y 724.
            Assert.Empty(Tap(240, 400));
        }
    }
}
