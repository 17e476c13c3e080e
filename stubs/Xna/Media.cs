// Stand-in for XNA 4.0's Media namespace: the project imports it but uses none of its types.
namespace Microsoft.Xna.Framework.Media
{
	internal static class MediaPlayer { }
}
