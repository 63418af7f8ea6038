// The game engine behind TetrisGUI.TetrisMgrIf: one TetrisMgr per handle, driven through the C
// exports at the end of this file.
#include <cstdlib>
#include <cstring>
#include <ctime>

static const int NumX = 10;
static const int NumY = 20;

// Each piece's cells at the start, as (x, y) in its size×size box, in TetrisBlockState order from
// 1: I cyan, O yellow, S green, Z red, J blue, L orange, T magenta.
static const int PieceSize[7] = { 4, 2, 3, 3, 3, 3, 3 };
static const int PieceCells[7][4][2] = {
	{ {0,1}, {1,1}, {2,1}, {3,1} },
	{ {0,0}, {1,0}, {0,1}, {1,1} },
	{ {1,0}, {2,0}, {0,1}, {1,1} },
	{ {0,0}, {1,0}, {1,1}, {2,1} },
	{ {0,0}, {0,1}, {1,1}, {2,1} },
	{ {2,0}, {0,1}, {1,1}, {2,1} },
	{ {1,0}, {0,1}, {1,1}, {2,1} },
};

class TetrisMgr
{
public:
	// The board stays the first member: board[y][x] holds the settled block's TetrisBlockState
	// value, 0 where the cell is empty.
	unsigned int board[NumY][NumX];
	unsigned int piece;	// the falling piece's TetrisBlockState value, 0 when there is none
	int cells[4][2];
	int posX, posY;
	unsigned int clearedRows;
	int gameOver;

	int OnInit()
	{
		memset(this->board, 0, sizeof(this->board));
		this->piece = 0;
		this->clearedRows = 0;
		this->gameOver = 0;
		return 1;
	}

	// Puts a random piece at the top centre; where it has no room, the game is over.
	int OnStart()
	{
		int type = rand() % 7;
		this->piece = type + 1;
		memcpy(this->cells, PieceCells[type], sizeof(this->cells));
		this->posX = (NumX - PieceSize[type]) / 2;
		this->posY = 0;
		this->gameOver = !Fits(this->cells, this->posX, this->posY);
		return !this->gameOver;
	}

	bool Fits(const int (*c)[2], int x, int y) const
	{
		for(int i=0; i<4; ++i) {
			int cx = x + c[i][0], cy = y + c[i][1];
			if(cx < 0 || cx >= NumX || cy < 0 || cy >= NumY || this->board[cy][cx] != 0) {
				return false;
			}
		}
		return true;
	}

	int Move(int dx, int dy)
	{
		if(this->gameOver || this->piece == 0 || !Fits(this->cells, this->posX + dx, this->posY + dy)) {
			return 0;
		}
		this->posX += dx;
		this->posY += dy;
		return 1;
	}

	// Turns the piece in its box: clockwise (x, y) goes to (size-1-y, x), counter-clockwise to
	// (y, size-1-x).
	int Rotate(bool clockwise)
	{
		if(this->gameOver || this->piece == 0) {
			return 0;
		}
		int last = PieceSize[this->piece - 1] - 1;
		int turned[4][2];
		for(int i=0; i<4; ++i) {
			turned[i][0] = clockwise ? last - this->cells[i][1] : this->cells[i][1];
			turned[i][1] = clockwise ? this->cells[i][0] : last - this->cells[i][0];
		}
		if(!Fits(turned, this->posX, this->posY)) {
			return 0;
		}
		memcpy(this->cells, turned, sizeof(this->cells));
		return 1;
	}

	// Drops the piece a row. Where it cannot drop, it settles, full rows are cleared and the next
	// piece starts.
	int OnFall()
	{
		if(this->gameOver || this->piece == 0) {
			return 0;
		}
		if(Move(0, 1)) {
			return 1;
		}
		for(int i=0; i<4; ++i) {
			this->board[this->posY + this->cells[i][1]][this->posX + this->cells[i][0]] = this->piece;
		}
		for(int y=NumY-1; y>=0; --y) {
			bool full = true;
			for(int x=0; x<NumX; ++x) {
				full = full && this->board[y][x] != 0;
			}
			if(full) {
				memmove(this->board[1], this->board[0], sizeof(this->board[0]) * y);
				memset(this->board[0], 0, sizeof(this->board[0]));
				++this->clearedRows;
				++y;
			}
		}
		OnStart();
		return 0;
	}

	// 1000 ms at first, 100 ms shorter for every ten cleared rows, and never below 100 ms.
	unsigned int GetFallTimerInterval() const
	{
		unsigned int steps = this->clearedRows / 10;
		return steps < 9 ? 1000 - steps * 100 : 100;
	}

	unsigned int GetBlockState(unsigned int x, unsigned int y) const
	{
		for(int i=0; i<4 && this->piece != 0; ++i) {
			if(this->posX + this->cells[i][0] == (int)x && this->posY + this->cells[i][1] == (int)y) {
				return this->piece;
			}
		}
		return this->board[y][x];
	}
};

extern "C" {

TetrisMgr* TetrisMgrDll_GetTetrisMgr()
{
	static bool seeded = false;
	if(!seeded) {
		srand((unsigned int)time(NULL));
		seeded = true;
	}
	TetrisMgr* mgr = new TetrisMgr();
	mgr->OnInit();
	mgr->OnStart();
	return mgr;
}
void TetrisMgrDll_ReleaseTetrisMgr(TetrisMgr* mgr) { delete mgr; }
int TetrisMgrDll_OnInit(TetrisMgr* mgr) { return mgr->OnInit(); }
int TetrisMgrDll_OnStart(TetrisMgr* mgr) { return mgr->OnStart(); }
int TetrisMgrDll_OnLeft(TetrisMgr* mgr) { return mgr->Move(-1, 0); }
int TetrisMgrDll_OnRight(TetrisMgr* mgr) { return mgr->Move(1, 0); }
int TetrisMgrDll_OnLRotate(TetrisMgr* mgr) { return mgr->Rotate(false); }
int TetrisMgrDll_OnRRotate(TetrisMgr* mgr) { return mgr->Rotate(true); }
int TetrisMgrDll_OnDown(TetrisMgr* mgr) { return mgr->OnFall(); }
int TetrisMgrDll_OnFall(TetrisMgr* mgr) { return mgr->OnFall(); }
unsigned int TetrisMgrDll_GetFallTimerInterval(TetrisMgr* mgr) { return mgr->GetFallTimerInterval(); }
unsigned int TetrisMgrDll_GetBlockState(TetrisMgr* mgr, unsigned int x, unsigned int y) { return mgr->GetBlockState(x, y); }
int TetrisMgrDll_IsGameOver(TetrisMgr* mgr) { return mgr->gameOver; }

}
