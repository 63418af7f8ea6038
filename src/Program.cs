/*
 * Runs the game's main window as the application's message loop.
 */
using System;
using System.Windows.Forms;

namespace TetrisGUI
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new TetrisMainWnd());
		}
	}
}
