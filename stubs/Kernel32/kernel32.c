/* Stand-in for the kernel32.dll and ntdll.dll calls that Vanara makes for 006_VirtualFile and that Mono
 * can't make on Linux (CreateFile, GetFileInformationByHandleEx, GetFileSizeEx, GetFinalPathNameByHandle,
 * CloseHandle, FormatMessage, RtlNtStatusToDosError). Built as libkernel32.so and libntdll.so, which Mono
 * finds beside the assemblies for "kernel32.dll" and "ntdll.dll". A handle is an index into a table of
 * paths; the cloud reparse tag of a placeholder comes from the Cloud Filter stand-in (CfStandInSetTagResolver), which
 * tells its placeholders by file id (CfStandInFileId). */
#define _GNU_SOURCE
#include <fcntl.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <pthread.h>
#include <sys/stat.h>

#define MAX_HANDLES 4096
#define HANDLE_BASE 0x1000
static char *paths[MAX_HANDLES];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static uint32_t (*tag_of)(const char *path);

void CfStandInSetTagResolver(uint32_t (*resolver)(const char *)) { tag_of = resolver; }

/* The inode of a path mixed with its birth time, so that a reused inode names another item; 0 when there is none. */
uint64_t CfStandInFileId(const char *path)
{
    struct statx st;
    if (statx(AT_FDCWD, path, 0, STATX_INO | STATX_BTIME, &st) != 0) return 0;
    return st.stx_ino ^ ((uint64_t)st.stx_btime.tv_sec << 32) ^ (uint64_t)st.stx_btime.tv_nsec;
}

static const char *path_of(intptr_t h)
{
    intptr_t i = h - HANDLE_BASE;
    return i >= 0 && i < MAX_HANDLES ? paths[i] : NULL;
}

/* FILE_ATTRIBUTE_* of a stat: read-only, directory, archive (normal files). */
static uint32_t attributes_of(const struct stat *st)
{
    uint32_t a = S_ISDIR(st->st_mode) ? 0x10 : 0x20;
    if (!(st->st_mode & S_IWUSR)) a |= 0x1;
    return a;
}

/* Windows FILETIME: 100 ns ticks since 1601. */
static int64_t filetime(struct timespec t) { return ((int64_t)t.tv_sec + 11644473600LL) * 10000000LL + t.tv_nsec / 100; }

intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, void *security, uint32_t disposition, uint32_t flags, intptr_t template)
{
    struct stat st;
    if (stat(name, &st) != 0) return -1; /* errno stays ENOENT: the file is not found */
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_HANDLES; i++)
        if (!paths[i]) { paths[i] = strdup(name); pthread_mutex_unlock(&lock); return HANDLE_BASE + i; }
    pthread_mutex_unlock(&lock);
    errno = EMFILE;
    return -1;
}

int CloseHandle(intptr_t h)
{
    intptr_t i = h - HANDLE_BASE;
    if (i < 0 || i >= MAX_HANDLES) return 0;
    pthread_mutex_lock(&lock);
    free(paths[i]);
    paths[i] = NULL;
    pthread_mutex_unlock(&lock);
    return 1;
}

uint32_t GetFinalPathNameByHandle(intptr_t h, char *buffer, uint32_t size, uint32_t flags)
{
    const char *p = path_of(h);
    if (!p) return 0;
    uint32_t n = strlen(p);
    if (n + 1 > size) return n + 1;
    memcpy(buffer, p, n + 1);
    return n;
}

int GetFileSizeEx(intptr_t h, int64_t *size)
{
    struct stat st;
    const char *p = path_of(h);
    if (!p || stat(p, &st) != 0) return 0;
    *size = S_ISDIR(st.st_mode) ? 0 : st.st_size;
    return 1;
}

/* FileBasicInfo (0): four FILETIMEs and the attributes; FileAttributeTagInfo (9): attributes and reparse tag. */
int GetFileInformationByHandleEx(intptr_t h, int infoClass, void *buffer, uint32_t size)
{
    struct stat st;
    const char *p = path_of(h);
    if (!p || stat(p, &st) != 0) return 0;
    uint32_t attributes = attributes_of(&st);
    uint32_t tag = tag_of ? tag_of(p) : 0;
    if (tag) attributes |= 0x400; /* FILE_ATTRIBUTE_REPARSE_POINT */
    if (infoClass == 0 && size >= 36)
    {
        int64_t times[4] = { filetime(st.st_ctim), filetime(st.st_atim), filetime(st.st_mtim), filetime(st.st_ctim) };
        memcpy(buffer, times, sizeof times);
        memcpy((char *)buffer + 32, &attributes, 4);
        return 1;
    }
    if (infoClass == 9 && size >= 8)
    {
        memcpy(buffer, &attributes, 4);
        memcpy((char *)buffer + 4, &tag, 4);
        return 1;
    }
    errno = EINVAL;
    return 0;
}

/* Vanara asks this to tell a 64-bit system: one (any error but ERROR_CALL_NOT_IMPLEMENTED), with no WOW64 folder. */
uint32_t GetSystemWow64Directory(char *buffer, uint32_t size) { errno = 0; return 0; }

/* No message tables or modules here: ERROR_MR_MID_NOT_FOUND, and callers fall back to the code itself. */
int FormatMessage(uint32_t flags, void *source, uint32_t id, uint32_t language, void *buffer, uint32_t size, void *args) { errno = 317; return 0; }
intptr_t LoadLibraryEx(const char *name, intptr_t file, uint32_t flags) { return 0; }
int FreeLibrary(intptr_t module) { return 1; }

/* The Win32 error of an NTSTATUS: one built from a Win32 error (FACILITY_NTWIN32), the statuses 006 sends,
 * else ERROR_MR_MID_NOT_FOUND, as ntdll answers for a code it has no mapping for. */
uint32_t RtlNtStatusToDosError(int32_t status)
{
    static const uint32_t map[][2] = { { 0xC0000001u, 31 }, { 0xC000000Du, 87 }, { 0xC0000022u, 5 }, { 0xC0000034u, 2 }, { 0xC0000120u, 995 } };
    if (status == 0) return 0;
    if (((uint32_t)status & 0xFFFF0000u) == 0xC0070000u) return (uint32_t)status & 0xFFFF;
    for (unsigned i = 0; i < sizeof map / sizeof map[0]; i++)
        if (map[i][0] == (uint32_t)status) return map[i][1];
    return 317;
}
