/*
 * Wraps a native Tetris manager from TetrisMgrDll.dll behind a managed class. The constructor gets
 * a handle, every public method passes that handle to the matching exported function and returns
 * its result unchanged, and the finalizer releases the handle. The caller never sees the handle;
 * it only calls methods on this object.
 */
using System;
using System.Runtime.InteropServices;

namespace TetrisGUI
{
	public class TetrisMgrIf
	{
		/// <summary>
		/// Native manager handle; valid from construction until the finalizer releases it.
		/// </summary>
		protected IntPtr handle;

		[DllImport("TetrisMgrDll.dll")]
		protected static extern IntPtr TetrisMgrDll_GetTetrisMgr();
		[DllImport("TetrisMgrDll.dll")]
		protected static extern void TetrisMgrDll_ReleaseTetrisMgr(IntPtr handle);
		[DllImport("TetrisMgrDll.dll")]
		protected static extern int TetrisMgrDll_OnInit(IntPtr handle);
		[DllImport("TetrisMgrDll.dll")]
		protected static extern int TetrisMgrDll_OnStart(IntPtr handle);
		[DllImport("TetrisMgrDll.dll")]
		protected static extern int TetrisMgrDll_OnLeft(IntPtr handle);
		[DllImport("TetrisMgrDll.dll")]
		protected static extern int TetrisMgrDll_OnRight(IntPtr handle);
		[DllImport("TetrisMgrDll.dll")]
		protected static extern int TetrisMgrDll_OnLRotate(IntPtr handle);
		[DllImport("TetrisMgrDll.dll")]
		protected static extern int TetrisMgrDll_OnRRotate(IntPtr handle);
		[DllImport("TetrisMgrDll.dll")]
		protected static extern int TetrisMgrDll_OnDown(IntPtr handle);
		[DllImport("TetrisMgrDll.dll")]
		protected static extern int TetrisMgrDll_OnFall(IntPtr handle);
		[DllImport("TetrisMgrDll.dll")]
		protected static extern uint TetrisMgrDll_GetFallTimerInterval(IntPtr handle);
		[DllImport("TetrisMgrDll.dll")]
		protected static extern uint TetrisMgrDll_GetBlockState(IntPtr handle, uint x, uint y);
		[DllImport("TetrisMgrDll.dll")]
		protected static extern int TetrisMgrDll_IsGameOver(IntPtr handle);

		public TetrisMgrIf()
		{
			this.handle = TetrisMgrDll_GetTetrisMgr();
		}
		/// <summary>
		/// Release happens only when the garbage collector finalizes this object, with no earlier
		/// way to free the native manager.
		/// </summary>
		~TetrisMgrIf()
		{
			TetrisMgrDll_ReleaseTetrisMgr(this.handle);
			// Cleared after release so the released handle is not held by this object.
			this.handle = IntPtr.Zero;
		}

		public int OnInit()
		{
			return TetrisMgrDll_OnInit(this.handle);
		}
		public int OnStart()
		{
			return TetrisMgrDll_OnStart(this.handle);
		}
		public int OnLeft()
		{
			return TetrisMgrDll_OnLeft(this.handle);
		}
		public int OnRight()
		{
			return TetrisMgrDll_OnRight(this.handle);
		}
		public int OnLRotate()
		{
			return TetrisMgrDll_OnLRotate(this.handle);
		}
		public int OnRRotate()
		{
			return TetrisMgrDll_OnRRotate(this.handle);
		}
		public int OnDown()
		{
			return TetrisMgrDll_OnDown(this.handle);
		}
		public int OnFall()
		{
			return TetrisMgrDll_OnFall(this.handle);
		}
		public uint GetFallTimerInterval()
		{
			return TetrisMgrDll_GetFallTimerInterval(this.handle);
		}
		public uint GetBlockState(uint x, uint y)
		{
			return TetrisMgrDll_GetBlockState(this.handle, x, y);
		}
		/// <summary>
		/// Returns the native result as is; the window treats any nonzero value as game over.
		/// </summary>
		public int IsGameOver()
		{
			return TetrisMgrDll_IsGameOver(this.handle);
		}
	}
}
