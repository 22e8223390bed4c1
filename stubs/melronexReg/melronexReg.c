/* Stand-in for the vendor's sync-root registration DLL (melronexReg.dll: IsRegister, Register, Unregister,
 * SetAsync), which registers a folder with the Windows shell as a cloud sync root. Built as libmelronexReg.so,
 * which Mono finds beside VirtualFile.dll. It keeps the registrations of this process (sync-root id and folder);
 * SetAsync's Explorer properties have no shell to show them here. Strings are UTF-16, as the imports send them. */
#include <stdint.h>
#include <stdlib.h>
#include <pthread.h>

#define MAX_ROOTS 64
static uint16_t *ids[MAX_ROOTS], *dirs[MAX_ROOTS];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static int same(const uint16_t *a, const uint16_t *b)
{
    while (*a && *a == *b) a++, b++;
    return *a == *b;
}

static uint16_t *copy(const uint16_t *s)
{
    size_t n = 0;
    while (s[n]) n++;
    uint16_t *c = malloc((n + 1) * 2);
    for (size_t i = 0; i <= n; i++) c[i] = s[i];
    return c;
}

static int find(uint16_t **table, const uint16_t *s)
{
    for (int i = 0; i < MAX_ROOTS; i++)
        if (table[i] && same(table[i], s)) return i;
    return -1;
}

/* The registration's index for the folder, or -1 when it is not registered. */
int IsRegister(const uint16_t *storageDir)
{
    pthread_mutex_lock(&lock);
    int i = find(dirs, storageDir);
    pthread_mutex_unlock(&lock);
    return i;
}

void Unregister(const uint16_t *syncRootId)
{
    pthread_mutex_lock(&lock);
    int i = find(ids, syncRootId);
    if (i >= 0) { free(ids[i]); free(dirs[i]); ids[i] = dirs[i] = NULL; }
    pthread_mutex_unlock(&lock);
}

/* Registers the folder under the id, replacing an earlier registration of the id; the resources (icons) are not kept. */
void Register(const uint16_t *syncRootId, const uint16_t *displayName, const uint16_t *storageDir, void *resources, int resourcesSize)
{
    Unregister(syncRootId);
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_ROOTS; i++)
        if (!ids[i]) { ids[i] = copy(syncRootId); dirs[i] = copy(storageDir); break; }
    pthread_mutex_unlock(&lock);
}

void SetAsync(const uint16_t *path, void *property, int propertySize) { }
