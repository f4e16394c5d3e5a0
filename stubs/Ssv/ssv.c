/*
 * Remplaçant de la bibliothèque des Services SESAM-Vitale (ssvw64.dll) et des lecteurs de cartes.
 *
 * Stands in for the SESAM-Vitale services library the app declares in
 * LannoTix.Core/src/Library/VitaleSSVInterop.cs (SSV_* functions, same signatures), and for the
 * card readers it talks to. Built by stubs/Ssv/Ssv.csproj as libssvw64.dll.so, the file name that
 * [DllImport("ssvw64.dll")] finds on Linux.
 *
 * Lecteurs : a reader is a folder <racine>/<nom de ressource>, where <racine> is the folder given to
 * SSV_InitLIB2 (the folder itself, or the folder of the sesam.ini file named). A card is inserted
 * by writing the file "carte" in that folder, removed by deleting it. Card file (ISO-8859-1 text):
 *   # comment lines and blank lines are ignored
 *   CPS <code porteur>      first line of a CPS (or CPF...) card: the card kind and its PIN
 *   VITALE                  first line of a Vitale card
 *   <id>|<champ>|<champ>... one FSV data group per line: group id, then its fields in order;
 *                           \xNN in a field gives the byte NN (a binary field, a '|', a newline)
 * A CPS holds groups 1 (holder) and 2 (one per practice situation); a Vitale card holds groups
 * 101 to 111 (the Vitale serial number is field 1 of group 101).
 *
 * Outputs are FSV groups: id on 2 bytes (most significant first), length (one byte below 0x80,
 * else 0x80|n followed by n bytes), then fields each with a one-byte length. Output zones are
 * allocated with malloc, so both SSV_LibererZoneMem and Marshal.FreeHGlobal free them.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#include "sha256.h"

/* Return codes of this stand-in for reader and card faults. The real library's table is not
 * available here; these are outside every range FSVErrorHelper decodes itself. */
#define SSV_OK                    0x0000
#define SSV_ERR_NON_INITIALISEE   0xF001 /* SSV_InitLIB2 not called, or its folder is missing */
#define SSV_ERR_RESSOURCE         0xF002 /* no reader of that resource name */
#define SSV_ERR_CARTE_ABSENTE     0xF003 /* the reader holds no card */
#define SSV_ERR_CARTE_INCONNUE    0xF004 /* the card is neither the expected CPS nor Vitale card */
#define SSV_ERR_CODE_PORTEUR      0xF005 /* wrong PIN */
#define SSV_ERR_PARAMETRE         0xF006 /* a missing or malformed argument */
#define SSV_ERR_MEMOIRE           0xFFF0 /* allocation failed (internal error range) */

/* Codes whose ranges the app decodes itself (FSVErrorHelper): */
#define SSV_ERR_ID_GROUPE(i)      (0xA000 + (i)) /* i-th input group has an id the function does not handle */
#define SSV_ERR_NB_CHAMPS(i)      (0xA800 + (i)) /* wrong number of fields in the i-th group */
#define SSV_ERR_GROUPE_UNIQUE(id) (0xB000 + ((id) & 0xFFF)) /* group expected once, missing or repeated */
#define SSV_ERR_CHAMP(i)          (0xC300 + (i)) /* value of the i-th field (over all groups) inconsistent */
#define SSV_ERR_PRESTATION(i)     (0xE000 + (i)) /* groups of the i-th prestation inconsistent */
#define SSV_ERR_GROUPE(i)         (0xF900 + (i)) /* i-th group invalid or misplaced */

#define MAX_CHAMPS 64

static char g_racine[4096];
static int g_init;
static FILE *g_trace;

static void trace(const char *fonction, unsigned short rc)
{
    if (g_trace) {
        fprintf(g_trace, "%s -> %04X\n", fonction, rc);
        fflush(g_trace);
    }
}

/* ---------- output buffer ---------- */

typedef struct {
    unsigned char *p;
    size_t n, cap;
} zone_t;

static int zone_ajouter(zone_t *z, const void *data, size_t n)
{
    if (z->n + n > z->cap) {
        size_t cap = z->cap ? z->cap * 2 : 256;
        while (cap < z->n + n)
            cap *= 2;
        unsigned char *p = realloc(z->p, cap);
        if (!p)
            return 0;
        z->p = p;
        z->cap = cap;
    }
    memcpy(z->p + z->n, data, n);
    z->n += n;
    return 1;
}

static int zone_octet(zone_t *z, unsigned char b) { return zone_ajouter(z, &b, 1); }

static int zone_longueur(zone_t *z, size_t n)
{
    if (n < 0x80)
        return zone_octet(z, (unsigned char)n);
    unsigned char tmp[8];
    int k = 0;
    for (size_t v = n; v; v >>= 8)
        tmp[k++] = (unsigned char)(v & 0xFF);
    if (!zone_octet(z, (unsigned char)(0x80 | k)))
        return 0;
    while (k)
        if (!zone_octet(z, tmp[--k]))
            return 0;
    return 1;
}

static int zone_groupe(zone_t *z, unsigned id, const zone_t *contenu)
{
    return zone_octet(z, (unsigned char)(id >> 8)) && zone_octet(z, (unsigned char)(id & 0xFF))
        && zone_longueur(z, contenu->n) && zone_ajouter(z, contenu->p, contenu->n);
}

static int zone_champ(zone_t *z, const void *data, size_t n)
{
    if (n > 0xFF)
        n = 0xFF;
    return zone_octet(z, (unsigned char)n) && zone_ajouter(z, data, n);
}

/* Hands the zone to the caller: malloc'ed, freed by SSV_LibererZoneMem or free(). */
static unsigned short zone_rendre(zone_t *z, void **sortie, size_t *taille)
{
    if (!z->p && !(z->p = malloc(1)))
        return SSV_ERR_MEMOIRE;
    *sortie = z->p;
    *taille = z->n;
    return SSV_OK;
}

/* ---------- readers and card files ---------- */

enum { CARTE_CPS = 1, CARTE_VITALE = 2 };

typedef struct {
    int type;
    char code[64];
    zone_t groupes;       /* the card's groups, encoded */
    char serie[64];       /* Vitale: field 1 of group 101 */
} carte_t;

static void carte_liberer(carte_t *c) { free(c->groupes.p); }

/* Decodes \xNN escapes in place; returns the decoded length. */
static size_t decoder_champ(char *s)
{
    char *r = s, *w = s;
    while (*r) {
        if (r[0] == '\\' && r[1] == 'x' && isxdigit((unsigned char)r[2]) && isxdigit((unsigned char)r[3])) {
            char hex[3] = { r[2], r[3], 0 };
            *w++ = (char)strtol(hex, NULL, 16);
            r += 4;
        } else {
            *w++ = *r++;
        }
    }
    return (size_t)(w - s);
}

static unsigned short lire_carte(const char *ressource, carte_t *c)
{
    memset(c, 0, sizeof *c);
    if (!g_init)
        return SSV_ERR_NON_INITIALISEE;
    if (!ressource || !*ressource || strchr(ressource, '/') || strcmp(ressource, "..") == 0)
        return SSV_ERR_RESSOURCE;

    char chemin[8192];
    struct stat st;
    snprintf(chemin, sizeof chemin, "%s/%s", g_racine, ressource);
    if (stat(chemin, &st) != 0 || !S_ISDIR(st.st_mode))
        return SSV_ERR_RESSOURCE;
    snprintf(chemin, sizeof chemin, "%s/%s/carte", g_racine, ressource);
    FILE *f = fopen(chemin, "rb");
    if (!f)
        return SSV_ERR_CARTE_ABSENTE;

    char ligne[4096];
    unsigned short rc = SSV_OK;
    while (rc == SSV_OK && fgets(ligne, sizeof ligne, f)) {
        ligne[strcspn(ligne, "\r\n")] = 0;
        if (ligne[0] == 0 || ligne[0] == '#')
            continue;
        if (!c->type) {
            if (strncmp(ligne, "CPS", 3) == 0 && (ligne[3] == ' ' || ligne[3] == 0)) {
                c->type = CARTE_CPS;
                const char *code = ligne[3] ? ligne + 4 : "";
                snprintf(c->code, sizeof c->code, "%.63s", code);
            } else if (strcmp(ligne, "VITALE") == 0) {
                c->type = CARTE_VITALE;
            } else {
                rc = SSV_ERR_CARTE_INCONNUE;
            }
            continue;
        }
        /* <id>|<field>|<field>... */
        char *fin;
        long id = strtol(ligne, &fin, 10);
        if (fin == ligne || id <= 0 || id > 0xFFFF || (*fin != '|' && *fin != 0)) {
            rc = SSV_ERR_CARTE_INCONNUE;
            break;
        }
        zone_t contenu = { 0 };
        int n = 0;
        char *champ = *fin ? fin + 1 : NULL;
        while (champ) {
            char *suivant = strchr(champ, '|');
            if (suivant)
                *suivant++ = 0;
            size_t len = decoder_champ(champ);
            if (c->type == CARTE_VITALE && id == 101 && n == 1)
                snprintf(c->serie, sizeof c->serie, "%.*s", (int)len, champ);
            if (!zone_champ(&contenu, champ, len))
                rc = SSV_ERR_MEMOIRE;
            n++;
            champ = suivant;
        }
        if (rc == SSV_OK && !zone_groupe(&c->groupes, (unsigned)id, &contenu))
            rc = SSV_ERR_MEMOIRE;
        free(contenu.p);
    }
    fclose(f);
    if (rc == SSV_OK && !c->type)
        rc = SSV_ERR_CARTE_INCONNUE; /* empty file: a card that answers nothing */
    if (rc != SSV_OK)
        carte_liberer(c);
    return rc;
}

/* Reads the CPS in the reader and checks its PIN. */
static unsigned short ouvrir_cps(const char *ressource, const char *code, carte_t *cps)
{
    unsigned short rc = lire_carte(ressource, cps);
    if (rc != SSV_OK)
        return rc;
    if (cps->type != CARTE_CPS)
        rc = SSV_ERR_CARTE_INCONNUE;
    else if (!code || strcmp(code, cps->code) != 0)
        rc = SSV_ERR_CODE_PORTEUR;
    if (rc != SSV_OK)
        carte_liberer(cps);
    return rc;
}

/* ---------- exported functions ---------- */

unsigned short SSV_InitLIB2(const char *pcRepSesamIni)
{
    struct stat st;
    g_init = 0;
    if (!pcRepSesamIni || !*pcRepSesamIni || stat(pcRepSesamIni, &st) != 0) {
        trace("SSV_InitLIB2", SSV_ERR_NON_INITIALISEE);
        return SSV_ERR_NON_INITIALISEE;
    }
    snprintf(g_racine, sizeof g_racine, "%s", pcRepSesamIni);
    if (!S_ISDIR(st.st_mode)) {
        /* the sesam.ini file was named: its folder holds the readers */
        char *slash = strrchr(g_racine, '/');
        if (slash)
            *slash = 0;
        else
            snprintf(g_racine, sizeof g_racine, ".");
    }
    g_init = 1;
    trace("SSV_InitLIB2", SSV_OK);
    return SSV_OK;
}

unsigned short SSV_TermLIB(void)
{
    g_init = 0;
    trace("SSV_TermLIB", SSV_OK);
    return SSV_OK;
}

unsigned short SSV_InitTrace(const char *nomFichier, const char *modeOuverture, short module, char niveau)
{
    (void)module;
    (void)niveau;
    if (g_trace) {
        fclose(g_trace);
        g_trace = NULL;
    }
    if (!nomFichier || !*nomFichier)
        return SSV_OK;
    g_trace = fopen(nomFichier, modeOuverture && *modeOuverture ? modeOuverture : "a");
    return g_trace ? SSV_OK : SSV_ERR_PARAMETRE;
}

unsigned short SSV_AllouerZoneMem(void **zone, int taille)
{
    if (!zone || taille < 0)
        return SSV_ERR_PARAMETRE;
    *zone = malloc(taille ? (size_t)taille : 1);
    return *zone ? SSV_OK : SSV_ERR_MEMOIRE;
}

unsigned short SSV_LibererZoneMem(void *zone)
{
    free(zone);
    return SSV_OK;
}

unsigned short SSV_LireCartePS(const char *nomRessourcePS, const char *nomRessourceLecteur,
                               const char *codePorteurPS, void **zDonneesSortie, size_t *tailleDonneesSortie)
{
    (void)nomRessourceLecteur;
    if (!zDonneesSortie || !tailleDonneesSortie)
        return SSV_ERR_PARAMETRE;
    carte_t cps;
    unsigned short rc = ouvrir_cps(nomRessourcePS, codePorteurPS, &cps);
    if (rc == SSV_OK)
        rc = zone_rendre(&cps.groupes, zDonneesSortie, tailleDonneesSortie);
    trace("SSV_LireCartePS", rc);
    return rc;
}

static int date_valide(const char *date)
{
    size_t n = date ? strlen(date) : 0;
    if (n != 8 && n != 12)
        return 0;
    for (size_t i = 0; i < n; i++)
        if (!isdigit((unsigned char)date[i]))
            return 0;
    return 1;
}

unsigned short SSV_LireDroitsVitale(const char *nomRessourcePS, const char *nomRessourceLecteur,
                                    const char *codePorteurPS, const char *dateConsultation,
                                    void **zDonneesSortie, size_t *tailleDonneesSortie)
{
    if (!zDonneesSortie || !tailleDonneesSortie || !date_valide(dateConsultation))
        return SSV_ERR_PARAMETRE;
    carte_t cps, vitale;
    unsigned short rc = ouvrir_cps(nomRessourcePS, codePorteurPS, &cps);
    if (rc == SSV_OK) {
        carte_liberer(&cps);
        rc = lire_carte(nomRessourceLecteur, &vitale);
        if (rc == SSV_OK && vitale.type != CARTE_VITALE) {
            carte_liberer(&vitale);
            rc = SSV_ERR_CARTE_INCONNUE;
        }
        if (rc == SSV_OK)
            rc = zone_rendre(&vitale.groupes, zDonneesSortie, tailleDonneesSortie);
    }
    trace("SSV_LireDroitsVitale", rc);
    return rc;
}

unsigned short SSV_LireNumSerieCarteVitale(const char *pcNomRessource, void *numeroSerie)
{
    if (!numeroSerie)
        return SSV_ERR_PARAMETRE;
    carte_t vitale;
    unsigned short rc = lire_carte(pcNomRessource, &vitale);
    if (rc == SSV_OK) {
        if (vitale.type != CARTE_VITALE)
            rc = SSV_ERR_CARTE_INCONNUE;
        else
            strcpy((char *)numeroSerie, vitale.serie); /* at most 63 characters and the NUL */
        carte_liberer(&vitale);
    }
    trace("SSV_LireNumSerieCarteVitale", rc);
    return rc;
}

/* ---------- invoice formatting ---------- */

/* Input groups the function handles and their field count, as the app's FormatIn classes write
 * them (0 = the app never writes that group, and it is refused). */
static const struct { unsigned id; int champs; int prestation; } g_groupes_facture[] = {
    { 1110, 6, 0 },  { 1120, 17, 0 }, { 1130, 9, 0 },  { 1140, 3, 0 },  { 1150, 5, 0 },
    { 1151, 2, 0 },  { 1160, 2, 0 },  { 1211, 8, 0 },  { 1310, 4, 0 },  { 1330, 3, 0 },
    { 1410, 2, 0 },  { 1420, 3, 0 },  { 1440, 3, 0 },  { 1450, 2, 0 },  { 1511, 2, 0 },
    { 1610, 13, 1 }, { 1620, 12, 1 }, { 1820, 2, 1 },  { 1830, 8, 1 },  { 1870, 10, 1 },
    { 1880, 2, 1 },  { 1890, 2, 1 },  { 2000, 2, 1 },  { 2010, 2, 1 },  { 2020, 2, 1 },
    { 1910, 6, 0 },
};
/* Groups that must appear exactly once. */
static const unsigned g_groupes_uniques[] = { 1110, 1120, 1130, 1410, 1420, 1910 };

typedef struct {
    unsigned id;
    int nb;                       /* number of fields */
    int premier;                  /* global index (1-based) of its first field */
    const unsigned char *champ[MAX_CHAMPS];
    size_t len[MAX_CHAMPS];
} groupe_t;

/* Reads a length in short or long form; returns 0 if it runs past the end. */
static int lire_longueur(const unsigned char *p, size_t n, size_t *i, size_t *len)
{
    if (*i >= n)
        return 0;
    unsigned char b = p[(*i)++];
    if (b < 0x80) {
        *len = b;
        return 1;
    }
    int k = b & 0x7F;
    if (k == 0 || k > 4 || *i + k > n)
        return 0;
    *len = 0;
    while (k--)
        *len = (*len << 8) | p[(*i)++];
    return 1;
}

/* A numeric field as an integer; 0 if it is not a decimal number. */
static int champ_entier(const groupe_t *g, int k, long *v)
{
    char tmp[24];
    if (k >= g->nb || g->len[k] == 0 || g->len[k] >= sizeof tmp)
        return 0;
    memcpy(tmp, g->champ[k], g->len[k]);
    tmp[g->len[k]] = 0;
    char *fin;
    *v = strtol(tmp, &fin, 10);
    return *fin == 0;
}

static void champ_texte(const groupe_t *g, int k, char *out, size_t taille)
{
    size_t n = k < g->nb ? g->len[k] : 0;
    if (n >= taille)
        n = taille - 1;
    if (n)
        memcpy(out, g->champ[k], n);
    out[n] = 0;
}

/* a × b / 100 rounded half away from zero, as the invoice amounts are computed. */
static long centimes(long a, long b)
{
    long p = a * b;
    return p >= 0 ? (p + 50) / 100 : -((-p + 50) / 100);
}

static unsigned short verifier_facture(groupe_t *g, int nb, long *total, long *amo, int *nb_prestations)
{
    int vus[sizeof g_groupes_uniques / sizeof *g_groupes_uniques] = { 0 };
    int dans_prestations = 0, prestation = 0, apres_total = 0;
    long somme_honoraires = 0, somme_amo = 0;
    const groupe_t *gtotal = NULL;

    for (int i = 0; i < nb; i++) {
        int connu = -1;
        for (size_t t = 0; t < sizeof g_groupes_facture / sizeof *g_groupes_facture; t++)
            if (g_groupes_facture[t].id == g[i].id)
                connu = (int)t;
        if (connu < 0)
            return SSV_ERR_ID_GROUPE(i + 1);
        if (g[i].nb != g_groupes_facture[connu].champs)
            return SSV_ERR_NB_CHAMPS(i + 1);
        for (size_t u = 0; u < sizeof g_groupes_uniques / sizeof *g_groupes_uniques; u++)
            if (g_groupes_uniques[u] == g[i].id && ++vus[u] > 1)
                return SSV_ERR_GROUPE_UNIQUE(g[i].id);

        /* order: invoice groups, then the prestations (each opened by a 1610), then the total */
        if (apres_total)
            return SSV_ERR_GROUPE(i + 1);
        if (g[i].id == 1910) {
            apres_total = 1;
            gtotal = &g[i];
        } else if (g[i].id == 1610) {
            dans_prestations = 1;
            prestation++;
            long numero, honoraires, coefficient, quantite, prix, base, taux, rembourse;
            int p = g[i].premier;
            if (!champ_entier(&g[i], 0, &numero))
                return 0x9000 + p;
            if (numero != prestation)
                return SSV_ERR_PRESTATION(prestation);
            if (!champ_entier(&g[i], 5, &honoraires)) return 0x9000 + p + 5;
            if (!champ_entier(&g[i], 6, &coefficient)) return 0x9000 + p + 6;
            if (!champ_entier(&g[i], 7, &quantite)) return 0x9000 + p + 7;
            if (!champ_entier(&g[i], 9, &prix)) return 0x9000 + p + 9;
            if (!champ_entier(&g[i], 10, &base)) return 0x9000 + p + 10;
            if (!champ_entier(&g[i], 11, &taux)) return 0x9000 + p + 11;
            if (!champ_entier(&g[i], 12, &rembourse)) return 0x9000 + p + 12;
            /* fees = quantity × unit price × coefficient; AMO share = base × rate */
            if (honoraires != centimes(quantite * prix, coefficient))
                return SSV_ERR_CHAMP(p + 5);
            if (base > honoraires)
                return SSV_ERR_CHAMP(p + 10);
            if (taux < 0 || taux > 100)
                return SSV_ERR_CHAMP(p + 11);
            if (rembourse != centimes(base, taux))
                return SSV_ERR_CHAMP(p + 12);
            somme_honoraires += honoraires;
            somme_amo += rembourse;
        } else if (dans_prestations) {
            int t;
            for (t = 0; g_groupes_facture[t].id != g[i].id; t++)
                ;
            if (!g_groupes_facture[t].prestation)
                return SSV_ERR_GROUPE(i + 1);
        } else {
            int t;
            for (t = 0; g_groupes_facture[t].id != g[i].id; t++)
                ;
            if (g_groupes_facture[t].prestation)
                return SSV_ERR_GROUPE(i + 1); /* a prestation complement before any 1610 */
        }
    }
    for (size_t u = 0; u < sizeof g_groupes_uniques / sizeof *g_groupes_uniques; u++)
        if (vus[u] != 1)
            return SSV_ERR_GROUPE_UNIQUE(g_groupes_uniques[u]);

    long nombre, montants, total_amo;
    int p = gtotal->premier;
    if (!champ_entier(gtotal, 0, &nombre)) return 0x9000 + p;
    if (!champ_entier(gtotal, 1, &montants)) return 0x9000 + p + 1;
    if (!champ_entier(gtotal, 2, &total_amo)) return 0x9000 + p + 2;
    if (nombre != prestation)
        return SSV_ERR_CHAMP(p);
    if (montants != somme_honoraires)
        return SSV_ERR_CHAMP(p + 1);
    if (total_amo != somme_amo)
        return SSV_ERR_CHAMP(p + 2);
    *total = montants;
    *amo = total_amo;
    *nb_prestations = prestation;
    return SSV_OK;
}

static const groupe_t *trouver(const groupe_t *g, int nb, unsigned id)
{
    for (int i = 0; i < nb; i++)
        if (g[i].id == id)
            return &g[i];
    return NULL;
}

unsigned short SSV_FormaterFactures(char cFactureACreer, char cModeSecur, char cTypeFlux,
                                    void *zDonneesEntree, int tailleEntree,
                                    void **zDonneesSortie, size_t *tailleDonneesSortie)
{
    (void)cFactureACreer;
    (void)cModeSecur;
    (void)cTypeFlux;
    if (!g_init)
        return SSV_ERR_NON_INITIALISEE;
    if (!zDonneesEntree || tailleEntree <= 0 || !zDonneesSortie || !tailleDonneesSortie)
        return SSV_ERR_PARAMETRE;

    /* split the input zone into groups and fields */
    const unsigned char *p = zDonneesEntree;
    size_t n = (size_t)tailleEntree, i = 0;
    int nb = 0, cap = 0, champs = 0;
    groupe_t *g = NULL;
    unsigned short rc = SSV_OK;
    while (rc == SSV_OK && i < n) {
        if (nb == cap) {
            cap = cap ? cap * 2 : 16;
            groupe_t *ng = realloc(g, cap * sizeof *g);
            if (!ng) {
                rc = SSV_ERR_MEMOIRE;
                break;
            }
            g = ng;
        }
        groupe_t *cur = &g[nb++];
        memset(cur, 0, sizeof *cur);
        size_t len;
        if (i + 2 > n || (cur->id = (unsigned)p[i] << 8 | p[i + 1], i += 2, !lire_longueur(p, n, &i, &len))
            || i + len > n) {
            rc = SSV_ERR_GROUPE(nb);
            break;
        }
        size_t fin = i + len;
        cur->premier = champs + 1;
        while (i < fin) {
            size_t lc;
            if (cur->nb == MAX_CHAMPS || !lire_longueur(p, fin, &i, &lc) || i + lc > fin) {
                rc = SSV_ERR_NB_CHAMPS(nb);
                break;
            }
            cur->champ[cur->nb] = p + i;
            cur->len[cur->nb++] = lc;
            i += lc;
        }
        champs += cur->nb;
    }

    long total = 0, amo = 0;
    int nb_prestations = 0;
    if (rc == SSV_OK)
        rc = verifier_facture(g, nb, &total, &amo, &nb_prestations);

    if (rc == SSV_OK) {
        /* The FSE: invoice number, insured's NIR, date, number of prestations, fees and AMO
         * share; the hash to sign is its SHA-256. Without the Vitale card's secret there is no
         * HMAC: that field stays empty. */
        char numero[32], nir[32], date[32], fse[128];
        champ_texte(trouver(g, nb, 1110), 0, numero, sizeof numero);
        champ_texte(trouver(g, nb, 1110), 2, date, sizeof date);
        champ_texte(trouver(g, nb, 1130), 1, nir, sizeof nir);
        int lfse = snprintf(fse, sizeof fse, "%s;%s;%s;%d;%ld;%ld", numero, nir, date, nb_prestations, total, amo);
        unsigned char hash[32];
        sha256(fse, (size_t)lfse, hash);

        zone_t contenu = { 0 }, sortie = { 0 };
        if (!zone_champ(&contenu, fse, (size_t)lfse)        /* CrlFse: the readable summary */
            || !zone_champ(&contenu, fse, (size_t)lfse)     /* FseB2 */
            || !zone_champ(&contenu, "", 0)                 /* Hmac */
            || !zone_champ(&contenu, hash, sizeof hash)     /* HashASigner */
            || !zone_groupe(&sortie, 150, &contenu))
            rc = SSV_ERR_MEMOIRE;
        free(contenu.p);
        if (rc == SSV_OK)
            rc = zone_rendre(&sortie, zDonneesSortie, tailleDonneesSortie);
        else
            free(sortie.p);
    }
    free(g);
    trace("SSV_FormaterFactures", rc);
    return rc;
}
