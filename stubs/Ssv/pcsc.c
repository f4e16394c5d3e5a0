/*
 * Remplaçant de PC/SC (winscard, comme pcsc-lite) pour les lecteurs de cartes, construit en libwinscard.so.
 *
 * Stands in for the PC/SC middleware the app's card-reader monitor calls (SCardEstablishContext,
 * SCardListReaders, SCardGetStatusChange, SCardReleaseContext, with pcsc-lite's types: DWORD and
 * LONG are C longs). The readers are the same folders the SESAM-Vitale stand-in looks in: each
 * subfolder of the folder named by the PCSC_LECTEURS setting is a reader of that name, holding a
 * card while its file "carte" exists.
 */
#include <dirent.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <stdio.h>

typedef long LONG;
typedef unsigned long DWORD;
typedef LONG SCARDCONTEXT;

#define SCARD_S_SUCCESS 0x00000000L
#define SCARD_E_INVALID_HANDLE 0x80100003L
#define SCARD_E_INVALID_PARAMETER 0x80100004L
#define SCARD_E_INSUFFICIENT_BUFFER 0x80100008L
#define SCARD_E_UNKNOWN_READER 0x80100009L
#define SCARD_E_TIMEOUT 0x8010000AL
#define SCARD_E_NO_READERS_AVAILABLE 0x8010002EL

#define SCARD_STATE_CHANGED 0x0002
#define SCARD_STATE_UNKNOWN 0x0004
#define SCARD_STATE_EMPTY 0x0010
#define SCARD_STATE_PRESENT 0x0020

typedef struct {
    const char *szReader;
    void *pvUserData;
    DWORD dwCurrentState;
    DWORD dwEventState;
    DWORD cbAtr;
    unsigned char rgbAtr[33];
} SCARD_READERSTATE;

#define CONTEXTE 0x5C5C

static const char *racine(void)
{
    const char *r = getenv("PCSC_LECTEURS");
    return r && *r ? r : NULL;
}

LONG SCardEstablishContext(DWORD dwScope, const void *pvReserved1, const void *pvReserved2, SCARDCONTEXT *phContext)
{
    (void)dwScope;
    (void)pvReserved1;
    (void)pvReserved2;
    if (!phContext)
        return SCARD_E_INVALID_PARAMETER;
    *phContext = CONTEXTE;
    return SCARD_S_SUCCESS;
}

LONG SCardReleaseContext(SCARDCONTEXT hContext)
{
    return hContext == CONTEXTE ? SCARD_S_SUCCESS : SCARD_E_INVALID_HANDLE;
}

static int compare(const void *a, const void *b) { return strcmp(*(char *const *)a, *(char *const *)b); }

/* The reader names, in name order, as a multi-string (each name NUL-terminated, then a NUL). */
LONG SCardListReaders(SCARDCONTEXT hContext, const char *mszGroups, char *mszReaders, DWORD *pcchReaders)
{
    (void)mszGroups;
    if (hContext != CONTEXTE)
        return SCARD_E_INVALID_HANDLE;
    if (!pcchReaders)
        return SCARD_E_INVALID_PARAMETER;
    const char *r = racine();
    DIR *d = r ? opendir(r) : NULL;
    if (!d)
        return SCARD_E_NO_READERS_AVAILABLE;

    char *noms[256];
    int n = 0;
    struct dirent *e;
    while (n < 256 && (e = readdir(d))) {
        char chemin[4096];
        struct stat st;
        if (e->d_name[0] == '.')
            continue;
        snprintf(chemin, sizeof chemin, "%s/%s", r, e->d_name);
        if (stat(chemin, &st) == 0 && S_ISDIR(st.st_mode))
            noms[n++] = strdup(e->d_name);
    }
    closedir(d);
    qsort(noms, n, sizeof *noms, compare);

    size_t taille = 1;
    for (int i = 0; i < n; i++)
        taille += strlen(noms[i]) + 1;
    LONG rc = n ? SCARD_S_SUCCESS : SCARD_E_NO_READERS_AVAILABLE;
    if (rc == SCARD_S_SUCCESS && mszReaders) {
        if (*pcchReaders < taille) {
            rc = SCARD_E_INSUFFICIENT_BUFFER;
        } else {
            char *w = mszReaders;
            for (int i = 0; i < n; i++) {
                strcpy(w, noms[i]);
                w += strlen(noms[i]) + 1;
            }
            *w = 0;
        }
    }
    *pcchReaders = taille;
    for (int i = 0; i < n; i++)
        free(noms[i]);
    return rc;
}

/* Reports each reader's state at once; SCARD_E_TIMEOUT when none differs from dwCurrentState
 * (the stand-in does not wait). */
LONG SCardGetStatusChange(SCARDCONTEXT hContext, DWORD dwTimeout, SCARD_READERSTATE *rgReaderStates, DWORD cReaders)
{
    (void)dwTimeout;
    if (hContext != CONTEXTE)
        return SCARD_E_INVALID_HANDLE;
    if (!rgReaderStates && cReaders)
        return SCARD_E_INVALID_PARAMETER;
    const char *r = racine();
    int change = 0;
    for (DWORD i = 0; i < cReaders; i++) {
        SCARD_READERSTATE *s = &rgReaderStates[i];
        char chemin[4096];
        struct stat st;
        if (!r || !s->szReader)
            return SCARD_E_UNKNOWN_READER;
        snprintf(chemin, sizeof chemin, "%s/%s", r, s->szReader);
        if (stat(chemin, &st) != 0 || !S_ISDIR(st.st_mode))
            return SCARD_E_UNKNOWN_READER;
        snprintf(chemin, sizeof chemin, "%s/%s/carte", r, s->szReader);
        DWORD etat = stat(chemin, &st) == 0 ? SCARD_STATE_PRESENT : SCARD_STATE_EMPTY;
        s->cbAtr = 0;
        if ((s->dwCurrentState & (SCARD_STATE_PRESENT | SCARD_STATE_EMPTY)) != etat) {
            etat |= SCARD_STATE_CHANGED;
            change = 1;
        }
        s->dwEventState = etat;
    }
    return change ? SCARD_S_SUCCESS : SCARD_E_TIMEOUT;
}
