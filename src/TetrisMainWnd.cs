/*
 * Runs a Tetris game window whose game state lives behind a TetrisMgrIf object; the form only
 * draws the board and forwards input. Two WinForms timers drive everything: timerBtnChk polls the
 * arrow, Z and X keys and sends one move per tick, and timerFall advances the falling piece. After
 * either tick, TimerCommonCheck ends or restarts the game and keeps the fall timer's interval in
 * step with the manager's value. Each change calls Invalidate, and OnPaint redraws the whole board
 * from GetBlockState.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TetrisGUI
{
	public class TetrisMainWnd : System.Windows.Forms.Form
	{
		protected const int TetrisBlockNumX = 10;
		protected const int TetrisBlockNumY = 20;
		/// <summary>
		/// Pixel size of one cell; it sizes the client area and the images cut from the block
		/// strip.
		/// </summary>
		protected const int BlockSize = 36;

		private enum TetrisBlockState
		{
			None	= 0,
			Cyan	= 1,
			Yellow	= 2,
			Green	= 3,
			Red		= 4,
			Blue	= 5,
			Orange	= 6,
			Magenta	= 7,
		};

		protected TetrisMgrIf	tetrisMgr;
		protected ImageList blockImageList;
		[DllImport("user32.dll")]
		private static extern short GetAsyncKeyState(int vKey);
		private enum VirtualKeyCode
		{
			VK_LEFT	= 0x25,
			VK_UP	= 0x26,
			VK_RIGHT= 0x27,
			VK_DOWN	= 0x28,
		}

		public TetrisMainWnd()
		{
			InitializeComponent();

			this.tetrisMgr = new TetrisMgrIf();
			this.blockImageList = new ImageList();
			this.blockImageList.ImageSize = new Size(BlockSize, BlockSize);
			// AddStrip cuts the BLOCKS bitmap into 36x36 images, so a block state value is used
			// directly as an image index when painting.
			this.blockImageList.Images.AddStrip(TetrisGUI.Properties.Resources.BLOCKS);
			// Set after InitializeComponent so it replaces the designer's 292x273 size: 36*10 by
			// 36*20 gives 360x720.
			this.ClientSize = new Size(BlockSize*TetrisBlockNumX, BlockSize*TetrisBlockNumY);

			// Double buffering avoids flicker, since every Invalidate repaints all 200 cells.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			this.timerFall.Interval = (int)this.tetrisMgr.GetFallTimerInterval();
			this.timerBtnChk.Enabled = true;
			this.timerFall.Enabled = true;
			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			for(int i=0; i<TetrisBlockNumX; ++i) {
				for(int j=0; j<TetrisBlockNumY; ++j) {
					// The cell at column i, row j is drawn at (i*36, j*36); the manager's state
					// for that cell picks the image.
					this.blockImageList.Draw(e.Graphics, i*BlockSize, j*BlockSize, (int)this.tetrisMgr.GetBlockState((uint)i, (uint)j));
				}
			}

			base.OnPaint(e);
		}

		private void timerBtnChk_Tick(object sender, System.EventArgs e)
		{
			if((GetAsyncKeyState((int)VirtualKeyCode.VK_LEFT) & 0x8000) == 0x8000) {
				this.tetrisMgr.OnLeft();
				this.Invalidate();
			}
			else if((GetAsyncKeyState((int)VirtualKeyCode.VK_RIGHT) & 0x8000) == 0x8000) {
				this.tetrisMgr.OnRight();
				this.Invalidate();
			}
			else if((GetAsyncKeyState((int)VirtualKeyCode.VK_UP) & 0x8000) == 0x8000) {
				this.tetrisMgr.OnLRotate();
				this.Invalidate();
			}
			else if((GetAsyncKeyState((int)VirtualKeyCode.VK_DOWN) & 0x8000) == 0x8000) {
				this.tetrisMgr.OnDown();
				this.Invalidate();
			}
			// Z
			else if((GetAsyncKeyState(0x5A) & 0x8000) == 0x8000) {
				this.tetrisMgr.OnLRotate();
				this.Invalidate();
			}
			// X
			else if((GetAsyncKeyState(0x58) & 0x8000) == 0x8000) {
				this.tetrisMgr.OnRRotate();
				this.Invalidate();
			}

			TimerCommonCheck();
		}

		private void timerFall_Tick(object sender, System.EventArgs e)
		{
			this.tetrisMgr.OnFall();
			this.Invalidate();
			TimerCommonCheck();
		}

		private void TimerCommonCheck()
		{
			if(this.tetrisMgr.IsGameOver() != 0)
			{
				// Both timers stop before the modal dialog so ticks do not keep moving pieces or
				// open more dialogs while it is shown.
				this.timerBtnChk.Enabled = false;
				this.timerFall.Enabled = false;
				if(MessageBox.Show("Game Over... Retry?", "Game Over", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.OK) {
					this.tetrisMgr.OnInit();
					this.tetrisMgr.OnStart();
					this.timerFall.Interval = (int)this.tetrisMgr.GetFallTimerInterval();
					this.timerBtnChk.Enabled = true;
					this.timerFall.Enabled = true;
					this.Invalidate();
				}
				else {
					this.Close();
				}
			}
			else
			{
				if(this.timerFall.Interval != (int)this.tetrisMgr.GetFallTimerInterval())
				{
					this.timerFall.Enabled = false;
					this.timerFall.Interval = (int)this.tetrisMgr.GetFallTimerInterval();
					this.timerFall.Enabled = true;
				}
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Timer timerBtnChk;
		private System.Windows.Forms.Timer timerFall;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timerBtnChk = new System.Windows.Forms.Timer(this.components);
			this.timerFall = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// timerBtnChk
			// 
			this.timerBtnChk.Interval = 33;
			this.timerBtnChk.Tick += new System.EventHandler(this.timerBtnChk_Tick);
			// 
			// timerFall
			// 
			this.timerFall.Interval = 1000;
			this.timerFall.Tick += new System.EventHandler(this.timerFall_Tick);
			// 
			// TetrisMainWnd
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Name = "TetrisMainWnd";
			this.Text = "Tetris";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
