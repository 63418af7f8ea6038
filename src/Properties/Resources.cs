using System.Drawing;

namespace TetrisGUI.Properties
{
	internal class Resources
	{
		/// <summary>
		/// Eight 36×36 tiles side by side, tile N drawn for TetrisBlockState N.
		/// </summary>
		internal static Bitmap BLOCKS
		{
			get { return new Bitmap(typeof(Resources), "BLOCKS.png"); }
		}
	}
}
