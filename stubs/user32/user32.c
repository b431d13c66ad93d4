/* Stand-in for the Windows API user32.dll: ClipCursor, which confines the mouse pointer to a
   rectangle of the screen. There is no such call on this system; the pointer is left free and
   success is returned, as Windows does for a valid rectangle. */
typedef struct { int left, top, right, bottom; } RECT;

int ClipCursor(const RECT *rect)
{
    (void)rect;
    return 1;
}
