/* Stand-in for the Windows shell's URL handling (ShellExecute of "https:...", "mailto:..."), which the
 * program's links use through Process.Start(url). Mono should hand such a URL to xdg-open, but in Debian's
 * Mono 6.8 that fallback is dead code, and Process.Start(url) throws Win32Exception "Cannot find the
 * specified file". Loaded with LD_PRELOAD (see the README's start command), this library makes the
 * runtime's first attempt succeed instead: when Mono probes "<cwd>/<uri>" as a program (access, stat) and
 * no such file exists, it is reported as an executable file; when Mono then execs that path,
 * "xdg-open <uri>" is run in its place, with this library dropped from LD_PRELOAD. Other paths are left
 * alone. Built by src/QuadeRio.csproj (target ShellExecuteStandIn) when not on Windows. */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

static char faked[PATH_MAX];   /* the last "<cwd>/<uri>" reported as a program */
static const char *faked_uri;  /* the <uri> part of faked */

/* A scheme of two or more characters and a colon, so that a drive letter ("C:") is no URL. */
static int is_uri(const char *s)
{
    int n = 0;
    if (!isalpha((unsigned char)s[0]))
        return 0;
    while (isalnum((unsigned char)s[n]) || s[n] == '+' || s[n] == '-' || s[n] == '.')
        n++;
    return n >= 2 && s[n] == ':';
}

/* The <uri> of a path "<cwd>/<uri>", or NULL. */
static const char *uri_in(const char *path)
{
    char cwd[PATH_MAX];
    size_t l;
    if (!path || !getcwd(cwd, sizeof cwd))
        return NULL;
    l = strlen(cwd);
    if (strncmp(path, cwd, l) != 0)
        return NULL;
    if (l > 1) {
        if (path[l] != '/')
            return NULL;
        l++;
    }
    return is_uri(path + l) ? path + l : NULL;
}

static int should_fake(const char *path)
{
    static int (*real_access)(const char *, int);
    const char *uri = uri_in(path);
    if (!uri)
        return 0;
    if (!real_access)
        real_access = dlsym(RTLD_NEXT, "access");
    if (real_access(path, F_OK) == 0 || errno != ENOENT || strlen(path) >= sizeof faked)
        return 0;
    strcpy(faked, path);
    faked_uri = faked + (uri - path);
    return 1;
}

int access(const char *path, int mode)
{
    static int (*real)(const char *, int);
    if (!real)
        real = dlsym(RTLD_NEXT, "access");
    return should_fake(path) ? 0 : real(path, mode);
}

int stat(const char *path, struct stat *buf)
{
    static int (*real)(const char *, struct stat *);
    if (!real)
        real = dlsym(RTLD_NEXT, "stat");
    if (!should_fake(path))
        return real(path, buf);
    memset(buf, 0, sizeof *buf);
    buf->st_mode = S_IFREG | 0755;
    buf->st_nlink = 1;
    return 0;
}

/* The full path of xdg-open on PATH, or NULL. */
static char *find_xdg_open(void)
{
    static char buf[PATH_MAX];
    const char *p = getenv("PATH");
    if (!p)
        p = "/usr/local/bin:/usr/bin:/bin";
    while (*p) {
        const char *end = strchr(p, ':');
        size_t n = end ? (size_t)(end - p) : strlen(p);
        if (n && n + sizeof "/xdg-open" < sizeof buf) {
            memcpy(buf, p, n);
            strcpy(buf + n, "/xdg-open");
            if (faccessat(AT_FDCWD, buf, X_OK, 0) == 0)
                return buf;
        }
        if (!end)
            break;
        p = end + 1;
    }
    return NULL;
}

int execve(const char *path, char *const argv[], char *const envp[])
{
    static int (*real)(const char *, char *const[], char *const[]);
    char *handler, **args, **env;
    int argc = 0, envc = 0, i, j = 0;
    if (!real)
        real = dlsym(RTLD_NEXT, "execve");
    if (!faked_uri || strcmp(path, faked) != 0)
        return real(path, argv, envp);
    if (!(handler = find_xdg_open())) {
        errno = ENOENT;
        return -1;
    }
    while (argv[argc])
        argc++;
    while (envp && envp[envc])
        envc++;
    args = calloc(argc + 3, sizeof *args);
    env = calloc(envc + 1, sizeof *env);
    args[0] = handler;
    args[1] = (char *)faked_uri;
    for (i = 1; i < argc; i++)
        args[i + 1] = argv[i];
    for (i = 0; i < envc; i++)
        if (strncmp(envp[i], "LD_PRELOAD=", 11) != 0 || !strstr(envp[i], "libshellexecute"))
            env[j++] = envp[i];
    return real(handler, args, env);
}
