/* Stand-in for user32.dll on Linux, so pc-notification's broadcasts run under Mono (mapped by
   pc-notification.dll.config). RegisterWindowMessage gives one id from 0xC000 up per distinct name;
   SendNotifyMessage has no windows to notify here. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static char *names[0x4000];
static unsigned count;

unsigned RegisterWindowMessage(const char *name)
{
    unsigned i;
    if (name == NULL || *name == '\0')
        return 0;
    for (i = 0; i < count; i++)
        if (strcmp(names[i], name) == 0)
            return 0xC000 + i;
    if (count == sizeof names / sizeof names[0])
        return 0;
    names[count] = strdup(name);
    return 0xC000 + count++;
}

intptr_t SendNotifyMessage(void *hwnd, unsigned msg, intptr_t wParam, intptr_t lParam)
{
    return 1;
}
