/*
 * Stand-in for kernel32's CreateEvent, which Linux does not have. FormClientApp's Main calls it
 * only for its one-instance-per-session check, so this keeps just that part of a named event:
 * the name is held by an exclusive lock on a file named after it and the user, and a second
 * process that creates the same name while the first holds it gets ERROR_ALREADY_EXISTS (183)
 * in errno. The lock goes with the process that holds it, so the name is free again once the
 * holder exits. The returned handle points at zero-filled memory, which Mono closes without harm.
 * Reached through the dllmap in SysMonClientApp.exe.config.
 */
#include <errno.h>
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/file.h>
#include <unistd.h>

#define ERROR_ALREADY_EXISTS 183

void *CreateEvent(void *attributes, int manualReset, int initialState, const char *name)
{
    void *handle = calloc(1, 256);
    (void)attributes;
    (void)manualReset;
    (void)initialState;
    if (name != NULL)
    {
        char path[512];
        int i;
        int fd;
        const char *dir = getenv("TMPDIR");
        int length = snprintf(path, sizeof(path), "%s/event-%u-", dir ? dir : "/tmp", (unsigned)getuid());
        for (i = 0; name[i] != '\0' && length < (int)sizeof(path) - 1; i++)
        {
            path[length++] = (name[i] == '/' || name[i] == '\\') ? '_' : name[i];
        }
        path[length] = '\0';
        /* the descriptor stays open, holding the lock, for the rest of the process */
        fd = open(path, O_RDWR | O_CREAT | O_CLOEXEC, 0600);
        if (fd >= 0 && flock(fd, LOCK_EX | LOCK_NB) != 0)
        {
            close(fd);
            errno = ERROR_ALREADY_EXISTS;
            return handle;
        }
    }
    errno = 0;
    return handle;
}
