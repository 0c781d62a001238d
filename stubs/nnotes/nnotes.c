/* Stand-in for the Lotus Notes C API (nnotes.dll), the functions src/NSFReader.cs imports and src/ calls.
 * A plain stand-in that lets the project's code run, not a rebuild of Notes: it answers as a Notes client would
 * for a database that opened (status 0, handles, filled buffers). The database is the stand-in's DXL file
 * (conventions at the top of stubs/Domino/DxlDatabase.cs), read by plain string scanning:
 *  - NSFDbOpen takes "server!!file" (from OSPathNetConstruct) or a path; a relative path, and every path given
 *    with a server, resolve against DOMINO_DATA_DIR (default: the current directory). A missing file gives
 *    error 259 (ERR_NOEXIST).
 *  - A note is a <document> element; its id is its <noteinfo noteid='hex'>, else 0x8F6 + 4 * its zero-based
 *    index among the file's documents. NSFNoteOpenExt gives 549 for an unknown id.
 *  - NSFNoteHasMIMEPart: the note has a <mime> item. NSFNoteIsSignedOrSealed: it has a $Signature / $Seal item.
 *  - The unread table lists the documents marked unread='true'.
 *  - SECKFMGetUserName: DOMINO_USER, else the operating system's user name.
 *  - Everything else returns 0 and changes nothing (no CD-to-MIME conversion, no decryption).
 * DllImport marshalling: bool is a 4-byte int, ushort is unsigned short, UIntPtr is uintptr_t, StringBuilder is a
 * char buffer (at least 256 bytes here). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <pwd.h>

typedef unsigned short STATUS;

#define ERR_NOEXIST 259
#define ERR_NOT_FOUND 549
#define ERR_BAD_HANDLE 0x0106
#define FIRST_NOTE_ID 0x8F6u
#define MAX_DBS 64
#define NAME_BUFFER 256

static char *g_dbPaths[MAX_DBS + 1];

struct note {
    int hasMime;
    int isSigned;
    int isSealed;
};

struct idtable {
    uint32_t *ids;
    int count;
};

static char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *text = malloc((size_t)size + 1);
    if (text && fread(text, 1, (size_t)size, f) != (size_t)size) {
        free(text);
        text = NULL;
    }
    if (text)
        text[size] = '\0';
    fclose(f);
    return text;
}

static const char *db_path(uintptr_t hDb)
{
    return (hDb >= 1 && hDb <= MAX_DBS) ? g_dbPaths[hDb] : NULL;
}

/* The value of attribute `name` inside the tag [tag, end), quoted with ' or ", copied into out. */
static int tag_attr(const char *tag, const char *end, const char *name, char *out, size_t outSize)
{
    size_t len = strlen(name);
    for (const char *p = tag; p + len + 2 < end; p++) {
        if ((p[-1] == ' ' || p[-1] == '\t' || p[-1] == '\n' || p[-1] == '\r') &&
            strncmp(p, name, len) == 0 && p[len] == '=' && (p[len + 1] == '\'' || p[len + 1] == '"')) {
            char quote = p[len + 1];
            const char *v = p + len + 2;
            const char *close = memchr(v, quote, (size_t)(end - v));
            if (!close)
                return 0;
            size_t n = (size_t)(close - v);
            if (n >= outSize)
                n = outSize - 1;
            memcpy(out, v, n);
            out[n] = '\0';
            return 1;
        }
    }
    return 0;
}

/* Finds the next <document ...> element from *pos: sets its start tag [start, tagEnd) and element end. */
static int next_document(const char **pos, const char **start, const char **tagEnd, const char **end)
{
    const char *p = *pos;
    while ((p = strstr(p, "<document")) != NULL) {
        char c = p[9];
        if (c == ' ' || c == '>' || c == '/' || c == '\t' || c == '\n' || c == '\r')
            break;
        p += 9;
    }
    if (!p)
        return 0;
    const char *gt = strchr(p, '>');
    if (!gt)
        return 0;
    *start = p;
    *tagEnd = gt;
    if (gt[-1] == '/') {
        *end = gt + 1;
    } else {
        const char *close = strstr(gt, "</document>");
        *end = close ? close + 11 : gt + strlen(gt);
    }
    *pos = *end;
    return 1;
}

static uint32_t document_id(const char *start, const char *end, int index)
{
    const char *info = strstr(start, "<noteinfo");
    if (info && info < end) {
        const char *gt = strchr(info, '>');
        char value[32];
        if (gt && tag_attr(info + 1, gt, "noteid", value, sizeof value))
            return (uint32_t)strtoul(value, NULL, 16);
    }
    return FIRST_NOTE_ID + 4u * (uint32_t)index;
}

/* Whether [start, end) contains needle. */
static int contains(const char *start, const char *end, const char *needle)
{
    size_t len = strlen(needle);
    for (const char *p = start; p + len <= end; p++)
        if (memcmp(p, needle, len) == 0)
            return 1;
    return 0;
}

static int has_item(const char *start, const char *end, const char *name)
{
    char a[NAME_BUFFER], b[NAME_BUFFER];
    snprintf(a, sizeof a, "name='%s'", name);
    snprintf(b, sizeof b, "name=\"%s\"", name);
    return contains(start, end, a) || contains(start, end, b);
}

STATUS OSPathNetConstruct(uintptr_t PortName, const char *ServerName, const char *FileName, char *retPathName)
{
    (void)PortName;
    if (ServerName && ServerName[0])
        snprintf(retPathName, NAME_BUFFER, "%s!!%s", ServerName, FileName ? FileName : "");
    else
        snprintf(retPathName, NAME_BUFFER, "%s", FileName ? FileName : "");
    return 0;
}

STATUS NSFDbOpen(const char *path, uintptr_t *phDB)
{
    if (!path || !phDB)
        return ERR_NOEXIST;
    const char *file = path;
    const char *sep = strstr(path, "!!");
    if (sep)
        file = sep + 2;
    char full[4096];
    const char *dataDir = getenv("DOMINO_DATA_DIR");
    if (file[0] != '/' && dataDir && dataDir[0])
        snprintf(full, sizeof full, "%s/%s", dataDir, file);
    else
        snprintf(full, sizeof full, "%s", file);
    if (access(full, R_OK) != 0)
        return ERR_NOEXIST;
    for (uintptr_t h = 1; h <= MAX_DBS; h++) {
        if (!g_dbPaths[h]) {
            g_dbPaths[h] = strdup(full);
            *phDB = h;
            return 0;
        }
    }
    return ERR_BAD_HANDLE;
}

STATUS NSFDbClose(uintptr_t hDb)
{
    if (hDb >= 1 && hDb <= MAX_DBS && g_dbPaths[hDb]) {
        free(g_dbPaths[hDb]);
        g_dbPaths[hDb] = NULL;
    }
    return 0;
}

STATUS NSFNoteOpenExt(uintptr_t hDb, uint32_t NoteID, uint32_t flags, uintptr_t *rethNote)
{
    (void)flags;
    const char *path = db_path(hDb);
    if (!path)
        return ERR_BAD_HANDLE;
    char *text = read_file(path);
    if (!text)
        return ERR_NOEXIST;
    const char *pos = text, *start, *tagEnd, *end;
    STATUS status = ERR_NOT_FOUND;
    for (int index = 0; next_document(&pos, &start, &tagEnd, &end); index++) {
        if (document_id(start, end, index) != NoteID)
            continue;
        struct note *n = calloc(1, sizeof *n);
        n->hasMime = contains(start, end, "<mime>") || contains(start, end, "<mime ");
        n->isSigned = has_item(start, end, "$Signature");
        n->isSealed = has_item(start, end, "$Seal");
        *rethNote = (uintptr_t)n;
        status = 0;
        break;
    }
    free(text);
    return status;
}

STATUS NSFNoteClose(uintptr_t note_handle)
{
    free((struct note *)note_handle);
    return 0;
}

int NSFNoteHasMIMEPart(uintptr_t hNote)
{
    return hNote ? ((struct note *)hNote)->hasMime : 0;
}

int NSFNoteIsSignedOrSealed(uintptr_t note_handle, int *signed_flag_ptr, int *sealed_flag_ptr)
{
    struct note *n = (struct note *)note_handle;
    int isSigned = n ? n->isSigned : 0, isSealed = n ? n->isSealed : 0;
    if (signed_flag_ptr)
        *signed_flag_ptr = isSigned;
    if (sealed_flag_ptr)
        *sealed_flag_ptr = isSealed;
    return isSigned || isSealed;
}

STATUS NSFItemDelete(uintptr_t note_handle, const char *item_name, unsigned short name_len)
{
    (void)note_handle; (void)item_name; (void)name_len;
    return 0;
}

STATUS NSFNoteDecrypt(uintptr_t hNote, unsigned short DecryptFlags, uintptr_t *retKeyForAttachments)
{
    (void)hNote; (void)DecryptFlags;
    if (retKeyForAttachments)
        *retKeyForAttachments = 0;
    return 0;
}

STATUS MMCreateConvControls(uintptr_t *phCC)
{
    static int controls;
    *phCC = (uintptr_t)&controls;
    return 0;
}

void MMSetMessageContentEncoding(uintptr_t phCC, unsigned short wMessageContentEncoding)
{
    (void)phCC; (void)wMessageContentEncoding;
}

STATUS MMDestroyConvControls(uintptr_t phCC)
{
    (void)phCC;
    return 0;
}

STATUS MIMEConvertCDParts(uintptr_t note_handle, int bCanonical, int bIsMIME, uintptr_t phCC)
{
    (void)note_handle; (void)bCanonical; (void)bIsMIME; (void)phCC;
    return 0;
}

STATUS NSFNoteUpdate(uintptr_t hNote, unsigned short wFlags)
{
    (void)hNote; (void)wFlags;
    return 0;
}

STATUS SECKFMGetUserName(char *user_name)
{
    const char *user = getenv("DOMINO_USER");
    if (!user || !user[0]) {
        struct passwd *pw = getpwuid(getuid());
        user = pw ? pw->pw_name : getenv("USER");
    }
    snprintf(user_name, NAME_BUFFER, "%s", user ? user : "");
    return 0;
}

STATUS NSFDbGetUnreadNoteTable(uintptr_t db_handle, const char *user_name, unsigned short UserNameLength,
                               int fCreateIfNotAvailable, uintptr_t *rethUnreadList)
{
    (void)user_name; (void)UserNameLength; (void)fCreateIfNotAvailable;
    const char *path = db_path(db_handle);
    if (!path)
        return ERR_BAD_HANDLE;
    char *text = read_file(path);
    if (!text)
        return ERR_NOEXIST;
    struct idtable *t = calloc(1, sizeof *t);
    const char *pos = text, *start, *tagEnd, *end;
    for (int index = 0; next_document(&pos, &start, &tagEnd, &end); index++) {
        char value[16];
        if (tag_attr(start + 1, tagEnd, "unread", value, sizeof value) && strcmp(value, "true") == 0) {
            t->ids = realloc(t->ids, sizeof(uint32_t) * (size_t)(t->count + 1));
            t->ids[t->count++] = document_id(start, end, index);
        }
    }
    free(text);
    *rethUnreadList = (uintptr_t)t;
    return 0;
}

STATUS NSFDbUpdateUnread(uintptr_t db_handle, uintptr_t hUnreadList)
{
    (void)db_handle; (void)hUnreadList;
    return 0;
}

int IDIsPresent(uintptr_t hTable, uint32_t note_id)
{
    struct idtable *t = (struct idtable *)hTable;
    for (int i = 0; t && i < t->count; i++)
        if (t->ids[i] == note_id)
            return 1;
    return 0;
}
