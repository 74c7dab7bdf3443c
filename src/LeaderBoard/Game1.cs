using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using System.Xml.Linq;
using System.Text.RegularExpressions;

namespace LeaderBoard
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;
        Texture2D PostScoreButton;
        Texture2D GetScoresButton;

        List<LeaderboardEntry> leaderboard = new List<LeaderboardEntry>();

        /// <summary>
        /// True while any finger is down, so one press acts once and the next action needs all
        /// fingers lifted first.
        /// </summary>
        Boolean touching = false;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // Frame rate is 30 fps by default for Windows Phone.
            TargetElapsedTime = TimeSpan.FromTicks(333333);
            // While the game is inactive it sleeps one second between frames.
            InactiveSleepTime = TimeSpan.FromSeconds(1);

            graphics.IsFullScreen = true;
            // Portrait 480x800. Draw and HandleBoardTouch hard-code the 480 width and the 700
            // button row, so change them together.
            graphics.PreferredBackBufferWidth = 480;
            graphics.PreferredBackBufferHeight = 800;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            GetScoresButton = Content.Load<Texture2D>("96x48_get_scores");
            PostScoreButton = Content.Load<Texture2D>("96x48_post_score");

            spriteFont = Content.Load<SpriteFont>("SpriteFont1");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                this.Exit();
            }

            TouchCollection touchCollection = TouchPanel.GetState();

            // Only the first touch point of a new press is hit-tested.
            if (!touching && touchCollection.Count > 0)
            {
                touching = true;
                TouchLocation touch = touchCollection.First();

                HandleBoardTouch(touch);
            }
            else if (touchCollection.Count == 0)
            {
                touching = false;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            spriteBatch.Begin();

            // These button rectangles must match the hit rectangles in HandleBoardTouch, or taps
            // miss the drawn buttons.
            Rectangle postScoreButtonRect = new Rectangle(96 / 2, 700, PostScoreButton.Width, PostScoreButton.Height);
            spriteBatch.Draw(PostScoreButton, postScoreButtonRect, Color.White);

            // Right-aligned with the same 48 px margin as the left button: for a 96 px texture, x
            // = 480 - (48 + 96) = 336.
            int getScoresButtonXPos = 480 - (96 / 2 + GetScoresButton.Width);
            Rectangle getScoresButtonRect = new Rectangle(getScoresButtonXPos, 700, GetScoresButton.Width, GetScoresButton.Height);
            spriteBatch.Draw(GetScoresButton, getScoresButtonRect, Color.White);

            if (leaderboard.Count > 0)
            {
                // Rows are 36 px apart: title at 10, column headings at 46, first entry at 82.
                int yPos = 10;

                spriteBatch.DrawString(spriteFont, "Leader Board", new Vector2(120, yPos), Color.Red);
                yPos += 36;

                spriteBatch.DrawString(spriteFont, "Id", new Vector2(10, yPos), Color.Blue);
                spriteBatch.DrawString(spriteFont, "Score", new Vector2(75, yPos), Color.Blue);
                spriteBatch.DrawString(spriteFont, "Moves", new Vector2(175, yPos), Color.Blue);
                spriteBatch.DrawString(spriteFont, "Date", new Vector2(275, yPos), Color.Blue);

                yPos += 36;

                // Leaderboard_DownloadStringCompleted fills the list on another thread, so it is read
                // and filled under a lock.
                lock (leaderboard)
                {
                    foreach (LeaderboardEntry entry in leaderboard)
                    {
                        spriteBatch.DrawString(spriteFont, entry.PlayerId, new Vector2(10, yPos), Color.White);
                        spriteBatch.DrawString(spriteFont, entry.Score, new Vector2(75, yPos), Color.White);
                        spriteBatch.DrawString(spriteFont, entry.Moves, new Vector2(175, yPos), Color.White);
                        // TimestampUTC must have at least 10 characters or Substring throws; only its
                        // first 10 characters are shown.
                        spriteBatch.DrawString(spriteFont, entry.TimestampUTC.Substring(0, 10), new Vector2(275, yPos), Color.Wheat);

                        yPos += 36;
                    }
                }
            }

            spriteBatch.End();

            base.Draw(gameTime);
        }

        private void HandleBoardTouch(TouchLocation touch)
        {
            int xPos = 96 / 2;
            Rectangle postScoreButtonRect = new Rectangle(xPos, 700, PostScoreButton.Width, PostScoreButton.Height);
            // Both rectangles are tested on every touch; they do not overlap, so at most one
            // request starts.
            if (postScoreButtonRect.Contains((int)touch.Position.X, (int)touch.Position.Y))
            {
                // Start a vibration that lasts for 1/20th of a second
                Microsoft.Devices.VibrateController.Default.Start(TimeSpan.FromSeconds(0.05));

                Uri myIPAddress = new Uri(Environment.GetEnvironmentVariable("LEADERBOARD_ADDRESS_LOOKUP") ?? "http://whatismyip.org");
                WebClient webClient = new WebClient();
                webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(Address_DownloadStringCompleted);
                // Returns at once. The address text arrives in Address_DownloadStringCompleted,
                // which then sends the score.
                webClient.DownloadStringAsync(myIPAddress);
            }

            int rectXPos = 480 - (96 / 2 + GetScoresButton.Width);
            Rectangle getScoresButtonRect = new Rectangle(rectXPos, 700, GetScoresButton.Width, GetScoresButton.Height);
            if (getScoresButtonRect.Contains((int)touch.Position.X, (int)touch.Position.Y))
            {
                // Start a vibration that lasts for 1/20th of a second
                Microsoft.Devices.VibrateController.Default.Start(TimeSpan.FromSeconds(0.05));

                Uri getScoresURI = new Uri("http://localhost:45291/Leaderboard.aspx?request=1");
                WebClient webClient = new WebClient();
                webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(Leaderboard_DownloadStringCompleted);
                webClient.DownloadStringAsync(getScoresURI);
            }
        }

        /// <summary>
        /// Event handler for DownloadStringCompleted.
        /// </summary>
        private void Address_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // If the address lookup fails or is cancelled, no score is posted and nothing is
            // reported.
            if (e.Cancelled || e.Error != null)
            {
                return;
            }

            // The whole response body is used as the address text.
            string ipText = e.Result;

            string request = "1";
            string timestrp = "21";
            // Next(999) gives 0 to 998 and Next(100) gives 0 to 99.
            string score = new Random().Next(999).ToString();
            string moves = new Random().Next(100).ToString();

            string fmt = "post={0}|{1}|{2}|{3}|{4}";

            // With request 1, timestrp 21, score 512 and moves 37 this gives "post=1|21|512|37|"
            // followed by the address text, pipe-separated in that order. The address text is
            // escaped so that it stays one query value; trailing whitespace is dropped as before.
            string msg = string.Format(fmt, request, timestrp, score, moves, Uri.EscapeDataString(ipText.TrimEnd()));

            Uri postScoreURI = new Uri(@"http://localhost:45291/Leaderboard.aspx?" + msg);
            WebClient webClient = new WebClient();
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(PostScore_DownloadStringCompleted);
            webClient.DownloadStringAsync(postScoreURI);
        }

        private void PostScore_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                // The response is read only so that a failed request raises here, where it is
                // caught and discarded.
                string webServiceResponse = e.Result;
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
            }
        }

        private void Leaderboard_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // On failure or cancellation the leaderboard already shown stays unchanged.
            if (!e.Cancelled && e.Error == null)
            {
                string leaderboardXML = string.Empty;

                // If reading Result throws, leaderboardXML stays empty and the whitespace check
                // below returns.
                try
                {
                    leaderboardXML = e.Result;
                }
                catch (Exception ex)
                {
                    String errorMsg = ex.Message;
                }

                if (!string.IsNullOrWhiteSpace(leaderboardXML))
                {
                    // '.' in the pattern below does not match a newline, so line breaks are
                    // removed to let one match span the whole element.
                    leaderboardXML = leaderboardXML.Replace(Environment.NewLine, string.Empty);
                    leaderboardXML = leaderboardXML.Trim();

                    string leaderboardStripped = string.Empty;

                    MatchCollection matches = Regex.Matches(leaderboardXML, @"<Leaderboard>(.*?)</Leaderboard>");

                    // Exactly one Leaderboard element is required. None or several leaves the
                    // fragment empty and keeps the old list.
                    if (matches.Count == 1)
                    {
                        leaderboardStripped = matches[0].Value;
                    }

                    if (string.IsNullOrEmpty(leaderboardStripped))
                    {
                        return;
                    }

                    // leaderboardStripped should now be pure XML
                    byte[] byteArray = Encoding.UTF8.GetBytes(leaderboardStripped);
                    MemoryStream stream = new MemoryStream(byteArray);

                    StreamReader reader = new StreamReader(stream);
                    try
                    {
                        // A fragment that is not well-formed XML makes Load throw here; the catch
                        // below keeps the leaderboard already shown.
                        XDocument xDocument = XDocument.Load(reader);

                        IEnumerable<XElement> xmlLeaderboardCollection = xDocument.Descendants("Table");

                        // Each Table element must have all four children, or .Value on the missing one
                        // throws. ToList runs the query here, before the list is cleared, so this
                        // keeps the old list too.
                        var leaderboardInfoCollection = xmlLeaderboardCollection.Select(xmlLeaderboardEntry =>
                                                new
                                                {
                                                    PlayerId = xmlLeaderboardEntry.Element("PlayerId").Value,
                                                    Score = xmlLeaderboardEntry.Element("Score").Value,
                                                    Moves = xmlLeaderboardEntry.Element("Moves").Value,
                                                    TimestampUTC = xmlLeaderboardEntry.Element("TimestampUTC").Value
                                                }).ToList();

                        lock (leaderboard)
                        {
                            // A response with no Table elements leaves the board empty.
                            leaderboard.Clear();

                            foreach (var leaderboardInfo in leaderboardInfoCollection)
                            {
                                LeaderboardEntry leaderboardEntry = new LeaderboardEntry()
                                {
                                    PlayerId = leaderboardInfo.PlayerId,
                                    Score = leaderboardInfo.Score,
                                    Moves = leaderboardInfo.Moves,
                                    TimestampUTC = leaderboardInfo.TimestampUTC
                                };

                                leaderboard.Add(leaderboardEntry);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        String errorMsg = ex.Message;
                    }
                }
            }
        }
    }
}
