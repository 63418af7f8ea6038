/*
 * Tests the game engine through its manager class and main window, reading the board back as a
 * sorted list of occupied cell indices y*10+x over 10 columns and 20 rows. Moves, turns and falls
 * are driven by calling the manager's methods directly. A window subclass exposes the protected
 * manager and tile list. A manager subclass writes cells straight into engine memory to build
 * boards for the turning and row-clearing cases.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TetrisGUI;
using Xunit;

public class TetrisTests
{
	class Wnd : TetrisMainWnd
	{
		public TetrisMgrIf Mgr { get { return this.tetrisMgr; } }
		public ImageList Tiles { get { return this.blockImageList; } }
	}

	class BoardMgr : TetrisMgrIf
	{
		// The engine's first member is its board, board[y][x] of 4-byte TetrisBlockState values.
		public void Set(int x, int y, int state) { Marshal.WriteInt32(this.handle, (y * 10 + x) * 4, state); }
	}

	// The shown cells that are not empty, as y*10+x, in order.
	static List<int> Cells(TetrisMgrIf mgr)
	{
		return Enumerable.Range(0, 200).Where(c => mgr.GetBlockState((uint)(c % 10), (uint)(c / 10)) != 0).ToList();
	}

	static void Drop(TetrisMgrIf mgr)
	{
		// Falls until OnFall returns 0, which the tests treat as landing; 20 steps span the
		// board's full height.
		for(int i=0; i<20 && mgr.OnFall() != 0; ++i) {}
	}

	[Fact]
	public void WindowDrawsTheBoardWithTheFallingPieceAtTheTop()
	{
		using(var wnd = new Wnd())
		using(var shot = new Bitmap(360, 720))
		{
			// Ten 36-pixel tiles across and twenty down give 360×720.
			Assert.Equal(new Size(360, 720), wnd.ClientSize);
			// A new window already shows one four-cell piece within the top two rows, which are
			// indices below 20.
			Assert.Equal(4, Cells(wnd.Mgr).Count(c => c < 20));
			wnd.DrawToBitmap(shot, new Rectangle(0, 0, 360, 720));
			for(int c=0; c<200; ++c) {
				int state = (int)wnd.Mgr.GetBlockState((uint)(c % 10), (uint)(c / 10));
				// Samples each cell's centre, so cell 23 is read at (114, 90).
				Color shown = shot.GetPixel(c % 10 * 36 + 18, c / 10 * 36 + 18);
				Assert.Equal(((Bitmap)wnd.Tiles.Images[state]).GetPixel(18, 18), shown);
				Assert.Equal(state == 0, shown.ToArgb() == Color.Black.ToArgb());
			}
		}
	}

	[Fact]
	public void MovesAndSoftDropShiftOneCellAndWallsStopThem()
	{
		var mgr = new TetrisMgrIf();
		var other = new TetrisMgrIf();
		var start = Cells(mgr);
		var otherStart = Cells(other);
		Assert.NotEqual(0, mgr.OnLeft());
		Assert.Equal(start.Select(c => c - 1), Cells(mgr));
		Assert.NotEqual(0, mgr.OnDown());
		Assert.Equal(start.Select(c => c + 9), Cells(mgr));
		// The second engine is untouched, so engines do not share a board.
		Assert.Equal(otherStart, Cells(other));
		for(int i=0; i<10 && mgr.OnLeft() != 0; ++i) {}
		Assert.Contains(Cells(mgr), c => c % 10 == 0);
		for(int i=0; i<10 && mgr.OnRight() != 0; ++i) {}
		Assert.Contains(Cells(mgr), c => c % 10 == 9);
	}

	[Fact]
	public void TurnIsUndoneByTheOppositeTurnAndRefusedWhereItCollides()
	{
		var mgr = new BoardMgr();
		var start = Cells(mgr);
		// Only the square looks the same after a turn, and its top-row cell holds state 2.
		bool square = mgr.GetBlockState((uint)(start[0] % 10), 0) == 2;
		Assert.NotEqual(0, mgr.OnRRotate());
		Assert.Equal(square, start.SequenceEqual(Cells(mgr)));
		Assert.NotEqual(0, mgr.OnLRotate());
		Assert.Equal(start, Cells(mgr));
		// A full row 2 blocks every turn except the square's.
		for(int x=0; x<10; ++x) {
			mgr.Set(x, 2, 1);
		}
		Assert.Equal(square ? 1 : 0, mgr.OnRRotate());
		Assert.Equal(square ? 1 : 0, mgr.OnLRotate());
		// Refused turns leave the piece where it was, and row 2 adds indices 20 to 29.
		Assert.Equal(start.Concat(Enumerable.Range(20, 10)), Cells(mgr));
	}

	[Fact]
	public void PieceSettlesOnTheFloorAndTheNextAppearsAtTheTop()
	{
		var mgr = new TetrisMgrIf();
		Drop(mgr);
		var cells = Cells(mgr);
		// The landed piece's four cells plus the next piece's four.
		Assert.Equal(8, cells.Count);
		Assert.Equal(4, cells.Count(c => c < 20));
		Assert.Contains(cells, c => c >= 190);
	}

	[Fact]
	public void FullRowsAreClearedTheRowsAboveMoveDownAndTheFallSpeedsUp()
	{
		var mgr = new BoardMgr();
		Assert.Equal(1000u, mgr.GetFallTimerInterval());
		for(int c=100; c<200; ++c) {
			mgr.Set(c % 10, c / 10, 1);
		}
		// A marker one row above the ten full rows.
		mgr.Set(9, 9, 7);
		Drop(mgr);
		// Clearing rows 10 to 19 leaves the landed piece, the marker and the new piece, so 4+1+4
		// cells remain.
		Assert.Equal(9, Cells(mgr).Count);
		// The marker has moved down ten rows, from y 9 to y 19.
		Assert.Equal(7u, mgr.GetBlockState(9, 19));
		Assert.InRange(mgr.GetFallTimerInterval(), 1u, 999u);
	}

	[Fact]
	public void GameOverStopsPlayUntilInitAndStart()
	{
		var mgr = new TetrisMgrIf();
		for(int i=0; i<1000 && mgr.IsGameOver() == 0; ++i) {
			mgr.OnFall();
		}
		Assert.NotEqual(0, mgr.IsGameOver());
		var over = Cells(mgr);
		// After game over, moves and falls return 0 and change nothing.
		Assert.Equal(0, mgr.OnLeft());
		Assert.Equal(0, mgr.OnFall());
		Assert.Equal(over, Cells(mgr));
		mgr.OnInit();
		mgr.OnStart();
		Assert.Equal(0, mgr.IsGameOver());
		Assert.Equal(4, Cells(mgr).Count);
	}
}
