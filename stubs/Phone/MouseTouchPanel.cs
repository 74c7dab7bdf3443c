// Stand-in for the phone's touch screen: MonoGame DesktopGL never fills TouchPanel, so each frame
// a change of the left mouse button is handed to TouchPanel as one finger, through MonoGame's
// internal TouchPanel.AddEvent.
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace LeaderBoard
{
    public class MouseTouchPanel : GameComponent
    {
        static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic,
            null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

        ButtonState leftButton = ButtonState.Released;

        public MouseTouchPanel(Game game) : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            MouseState mouse = Mouse.GetState();
            if (mouse.LeftButton != leftButton)
            {
                leftButton = mouse.LeftButton;
                Feed(leftButton == ButtonState.Pressed ? TouchLocationState.Pressed : TouchLocationState.Released, new Vector2(mouse.X, mouse.Y));
            }
        }

        /// <summary>Hands one finger's press or release at <paramref name="position"/> to TouchPanel.</summary>
        public static void Feed(TouchLocationState state, Vector2 position)
        {
            addEvent.Invoke(null, new object[] { 1, state, position });
        }
    }
}
