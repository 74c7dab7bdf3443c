using Microsoft.Xna.Framework;

namespace LeaderBoard
{
    /// <summary>
    /// The start. On the phone the host creates and runs Game1; on a desktop this does it, in a
    /// 480x800 window instead of full screen, with the mouse standing in for the touch screen.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            using (Game1 game = new Game1())
            {
                GraphicsDeviceManager graphics = (GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager));
                graphics.IsFullScreen = false;
                game.Components.Add(new MouseTouchPanel(game));
                game.Run();
            }
        }
    }
}
