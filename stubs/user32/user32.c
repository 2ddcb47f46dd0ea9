/* Stand-in for the few user32.dll calls the library makes (Mono on Linux has no user32).
   Mapped to user32.dll by src/EllaRel.DataAccess.dll.config. */
#include <stdint.h>

/* The same id for the same name, in any process: a hash of the name in the range 0xC000-0xFFFF
   that Windows uses for registered messages. */
unsigned int RegisterWindowMessage(const char *name)
{
    uint32_t h = 2166136261u;
    if (!name)
        return 0;
    for (; *name; name++)
        h = (h ^ (unsigned char)*name) * 16777619u;
    return 0xC000u + h % 0x4000u;
}

/* No native window receives messages here; the call is accepted and ignored. */
intptr_t SendMessage(void *hwnd, int msg, int wparam, int lparam)
{
    return 0;
}

/* Mono draws its own scroll bars; the request is accepted and ignored. */
int ShowScrollBar(void *hwnd, int bar, int show)
{
    return 1;
}
