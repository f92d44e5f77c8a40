/* Stand-in for the desktop's URL handler, loaded with LD_PRELOAD by with-browser.sh.
   Debian's Mono 6.8 runs Process.Start(url) by looking for the URL as a file under the current
   folder and on PATH, and fails without handing it to xdg-open (Mono issue 19836, fixed in 6.12).
   For a path that holds an http:// or https:// URL, access, faccessat, stat and fstatat succeed
   and execve runs `xdg-open URL`; every other path goes to libc untouched. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

/* The URL that path holds, from its scheme on, or NULL. */
static const char *url(const char *path)
{
    const char *http = path ? strstr(path, "http://") : NULL;
    const char *https = path ? strstr(path, "https://") : NULL;
    return !https || (http && http < https) ? http : https;
}

/* The URL stands as an executable file. */
static int urlStat(struct stat *buf)
{
    memset(buf, 0, sizeof(*buf));
    buf->st_mode = S_IFREG | 0755;
    return 0;
}

int access(const char *path, int mode)
{
    static int (*next)(const char *, int);
    if (url(path))
        return 0;
    if (!next)
        next = dlsym(RTLD_NEXT, "access");
    return next(path, mode);
}

int faccessat(int dirfd, const char *path, int mode, int flags)
{
    static int (*next)(int, const char *, int, int);
    if (url(path))
        return 0;
    if (!next)
        next = dlsym(RTLD_NEXT, "faccessat");
    return next(dirfd, path, mode, flags);
}

int stat(const char *path, struct stat *buf)
{
    static int (*next)(const char *, struct stat *);
    if (url(path))
        return urlStat(buf);
    if (!next)
        next = dlsym(RTLD_NEXT, "stat");
    return next(path, buf);
}

int fstatat(int dirfd, const char *path, struct stat *buf, int flags)
{
    static int (*next)(int, const char *, struct stat *, int);
    if (url(path))
        return urlStat(buf);
    if (!next)
        next = dlsym(RTLD_NEXT, "fstatat");
    return next(dirfd, path, buf, flags);
}

int execve(const char *path, char *const argv[], char *const envp[])
{
    static int (*next)(const char *, char *const[], char *const[]);
    const char *target = url(path);
    if (target)
    {
        char *const command[] = { "xdg-open", (char *)target, NULL };
        return execvpe("xdg-open", command, envp);
    }
    if (!next)
        next = dlsym(RTLD_NEXT, "execve");
    return next(path, argv, envp);
}
