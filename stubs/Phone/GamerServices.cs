// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices, which MonoGame does not have.
// Game1 names the namespace in a using line and uses nothing in it, so it is left empty.
namespace Microsoft.Xna.Framework.GamerServices
{
}
