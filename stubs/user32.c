/* Stand-in for Windows' user32.dll, built off Windows as libuser32.so beside TetrisGUI.exe. It
   holds GetAsyncKeyState alone, for the keys the window polls, and asks the X server which keys
   are held. */
#include <X11/Xlib.h>
#include <X11/keysym.h>

short GetAsyncKeyState(int vKey)
{
	static Display *display;
	char keys[32];
	KeySym sym;
	KeyCode code;

	switch(vKey) {
	case 0x25: sym = XK_Left; break;
	case 0x26: sym = XK_Up; break;
	case 0x27: sym = XK_Right; break;
	case 0x28: sym = XK_Down; break;
	case 0x5A: sym = XK_z; break;
	case 0x58: sym = XK_x; break;
	default: return 0;
	}
	if(display == NULL && (display = XOpenDisplay(NULL)) == NULL) {
		return 0;
	}
	code = XKeysymToKeycode(display, sym);
	XQueryKeymap(display, keys);
	return (keys[code / 8] & (1 << (code % 8))) ? (short)0x8000 : 0;
}
