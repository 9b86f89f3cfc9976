/*
 * Replacement of the native ash_lang2.dll for building and testing off Windows:
 * reads language files, keeps the current language and looks strings up.
 * Built by AshLang2.csproj into libash_lang2.so, which Mono finds for DllImport("ash_lang2.dll").
 * String arguments arrive as UTF-16; returned strings are malloc'd UTF-8
 * (what Marshal.PtrToStringAuto reads under Mono on Linux), freed by ASH_LANG2_freeWideString.
 *
 * Language file <prefix><languageID>.lang, UTF-8, ';' starts a comment line:
 *   [Info]     Author=, Comment=, NativeName=, NativeSubName=
 *   [Strings]  <id>=<text>
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <dirent.h>
#include <unistd.h>

#define ASH_LANG2_FAILED -1
#define ASH_LANG2_OK 0
#define ASH_LANG2_INVALID_LANGUAGEID 20

typedef struct {
  char *appID, *languageID, *author, *comment, *nativeName, *nativeSubName;
} LangInfo;

typedef struct {
  LangInfo info;
  int count;
  char **keys, **values;
} LangFile;

typedef struct {
  char *folder, *prefix, *appID;
} Folder;

static Folder *folders;
static int folderCount;
static LangFile *files;
static int fileCount;
static char *currentLanguage;

static char *copy(const char *s)
{
  return s ? strdup(s) : NULL;
}

/* UTF-16 (with surrogate pairs) to malloc'd UTF-8 */
static char *utf8(const uint16_t *s)
{
  size_t n = 0, o = 0;
  char *out;

  if (!s)
    return NULL;
  while (s[n])
    n++;
  out = malloc(n * 3 + 1);
  for (size_t i = 0; i < n; i++) {
    uint32_t c = s[i];
    if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
      c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
    if (c < 0x80) {
      out[o++] = (char)c;
    } else if (c < 0x800) {
      out[o++] = (char)(0xC0 | c >> 6);
      out[o++] = (char)(0x80 | (c & 0x3F));
    } else if (c < 0x10000) {
      out[o++] = (char)(0xE0 | c >> 12);
      out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
      out[o++] = (char)(0x80 | (c & 0x3F));
    } else {
      out[o++] = (char)(0xF0 | c >> 18);
      out[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
      out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
      out[o++] = (char)(0x80 | (c & 0x3F));
    }
  }
  out[o] = 0;
  return out;
}

static void freeInfo(LangInfo *info)
{
  free(info->appID);
  free(info->languageID);
  free(info->author);
  free(info->comment);
  free(info->nativeName);
  free(info->nativeSubName);
}

static void readFile(const char *path, const char *appID, const char *languageID)
{
  FILE *f = fopen(path, "r");
  char line[4096];
  int strings = 0;
  LangFile *lf;

  if (!f)
    return;
  files = realloc(files, sizeof(LangFile) * (fileCount + 1));
  lf = &files[fileCount++];
  memset(lf, 0, sizeof(LangFile));
  lf->info.appID = copy(appID);
  lf->info.languageID = copy(languageID);

  while (fgets(line, sizeof(line), f)) {
    char *s = line, *eq;
    if (strncmp(s, "\xEF\xBB\xBF", 3) == 0)
      s += 3;
    s[strcspn(s, "\r\n")] = 0;
    if (*s == 0 || *s == ';')
      continue;
    if (*s == '[') {
      strings = strncmp(s, "[Strings]", 9) == 0;
      continue;
    }
    if (!(eq = strchr(s, '=')))
      continue;
    *eq++ = 0;
    if (strings) {
      lf->keys = realloc(lf->keys, sizeof(char *) * (lf->count + 1));
      lf->values = realloc(lf->values, sizeof(char *) * (lf->count + 1));
      lf->keys[lf->count] = copy(s);
      lf->values[lf->count++] = copy(eq);
    } else {
      char **field = strcmp(s, "Author") == 0 ? &lf->info.author
        : strcmp(s, "Comment") == 0 ? &lf->info.comment
        : strcmp(s, "NativeName") == 0 ? &lf->info.nativeName
        : strcmp(s, "NativeSubName") == 0 ? &lf->info.nativeSubName : NULL;
      if (field) {
        free(*field);
        *field = copy(eq);
      }
    }
  }
  fclose(f);
}

static int readFolder(const Folder *folder)
{
  DIR *dir = opendir(folder->folder);
  struct dirent *entry;
  size_t prefixLen = strlen(folder->prefix);

  if (!dir)
    return ASH_LANG2_FAILED;
  while ((entry = readdir(dir))) {
    size_t len = strlen(entry->d_name);
    char *path, *id;
    if (len <= prefixLen + 5 || strncmp(entry->d_name, folder->prefix, prefixLen) != 0
        || strcmp(entry->d_name + len - 5, ".lang") != 0)
      continue;
    id = strndup(entry->d_name + prefixLen, len - prefixLen - 5);
    path = malloc(strlen(folder->folder) + len + 2);
    sprintf(path, "%s/%s", folder->folder, entry->d_name);
    readFile(path, folder->appID, id);
    free(path);
    free(id);
  }
  closedir(dir);
  return ASH_LANG2_OK;
}

static LangFile *nthFile(const uint16_t *sAppID, int index)
{
  char *appID = utf8(sAppID);
  LangFile *found = NULL;

  for (int i = 0; i < fileCount && !found; i++)
    if (appID && strcmp(files[i].info.appID, appID) == 0 && index-- == 0)
      found = &files[i];
  free(appID);
  return found;
}

int ASH_LANG2_add(const uint16_t *sLangFolder, const uint16_t *sLangFilePrefix, const uint16_t *sAppID)
{
  Folder folder = { utf8(sLangFolder), utf8(sLangFilePrefix), utf8(sAppID) };

  if (!folder.folder || !folder.prefix || !folder.appID)
    return ASH_LANG2_FAILED;
  /* the program's paths end in a backslash */
  for (char *c = folder.folder; *c; c++)
    if (*c == '\\')
      *c = '/';
  if (readFolder(&folder) != ASH_LANG2_OK) {
    free(folder.folder);
    free(folder.prefix);
    free(folder.appID);
    return ASH_LANG2_FAILED;
  }
  folders = realloc(folders, sizeof(Folder) * (folderCount + 1));
  folders[folderCount++] = folder;
  return ASH_LANG2_OK;
}

int ASH_LANG2_reload(void)
{
  for (int i = 0; i < fileCount; i++) {
    freeInfo(&files[i].info);
    for (int k = 0; k < files[i].count; k++) {
      free(files[i].keys[k]);
      free(files[i].values[k]);
    }
    free(files[i].keys);
    free(files[i].values);
  }
  free(files);
  files = NULL;
  fileCount = 0;
  for (int i = 0; i < folderCount; i++)
    readFolder(&folders[i]);
  return ASH_LANG2_OK;
}

int ASH_LANG2_setCurrentLanguage(const uint16_t *sLanguageID)
{
  if (!sLanguageID || !sLanguageID[0])
    return ASH_LANG2_INVALID_LANGUAGEID;
  free(currentLanguage);
  currentLanguage = utf8(sLanguageID);
  return ASH_LANG2_OK;
}

char *ASH_LANG2_getCurrentLanguage(void)
{
  return copy(currentLanguage ? currentLanguage : "");
}

int ASH_LANG2_getLanguageCount(const uint16_t *sAppID)
{
  int count = 0;

  while (nthFile(sAppID, count))
    count++;
  return count;
}

char *ASH_LANG2_getLanguage(const uint16_t *sAppID, int index)
{
  LangFile *lf = nthFile(sAppID, index);
  return lf ? copy(lf->info.languageID) : NULL;
}

/* The handle is a copy of the file's header, owned by the caller. */
LangInfo *ASH_LANG2_getLanguageFile(const uint16_t *sAppID, int index)
{
  LangFile *lf = nthFile(sAppID, index);
  LangInfo *info;

  if (!lf)
    return NULL;
  info = malloc(sizeof(LangInfo));
  info->appID = copy(lf->info.appID);
  info->languageID = copy(lf->info.languageID);
  info->author = copy(lf->info.author);
  info->comment = copy(lf->info.comment);
  info->nativeName = copy(lf->info.nativeName);
  info->nativeSubName = copy(lf->info.nativeSubName);
  return info;
}

void ASH_LANG2_freeAshLangFile(LangInfo *instance)
{
  if (instance) {
    freeInfo(instance);
    free(instance);
  }
}

char *ASH_LANG2_FILE_getLanguageID(LangInfo *instance) { return instance ? copy(instance->languageID) : NULL; }
char *ASH_LANG2_FILE_getAppID(LangInfo *instance) { return instance ? copy(instance->appID) : NULL; }
char *ASH_LANG2_FILE_getAuthor(LangInfo *instance) { return instance ? copy(instance->author) : NULL; }
char *ASH_LANG2_FILE_getComment(LangInfo *instance) { return instance ? copy(instance->comment) : NULL; }
char *ASH_LANG2_FILE_getNativeName(LangInfo *instance) { return instance ? copy(instance->nativeName) : NULL; }
char *ASH_LANG2_FILE_getNativeSubName(LangInfo *instance) { return instance ? copy(instance->nativeSubName) : NULL; }

char *ASH_LANG2_getLocalString(const uint16_t *sID, const uint16_t *sDefault)
{
  char *id = utf8(sID);
  char *found = NULL;

  for (int i = 0; i < fileCount && currentLanguage && id && !found; i++) {
    if (strcmp(files[i].info.languageID, currentLanguage) != 0)
      continue;
    for (int k = 0; k < files[i].count && !found; k++)
      if (strcmp(files[i].keys[k], id) == 0)
        found = copy(files[i].values[k]);
  }
  free(id);
  return found ? found : utf8(sDefault);
}

/* sPath is a folder as Uri.ToString() gives it; the result is in the same form. */
char *ASH_LANG2_findLocalizedFile(const uint16_t *sPath, const uint16_t *sPrefix, const uint16_t *sAppendix, const uint16_t *sExtension)
{
  char *path = utf8(sPath), *prefix = utf8(sPrefix), *appendix = utf8(sAppendix), *extension = utf8(sExtension);
  char *ids[2], *first = NULL, *found = NULL;
  const char *local;

  if (!path || !prefix || !appendix || !extension)
    goto done;
  ids[0] = copy(currentLanguage ? currentLanguage : "");
  ids[1] = strndup(ids[0], strcspn(ids[0], "-"));
  for (int i = 0; i < 2 && !found; i++) {
    char *candidate = malloc(strlen(path) + strlen(prefix) + strlen(ids[i]) + strlen(appendix) + strlen(extension) + 2);
    sprintf(candidate, "%s%s%s%s%s%s", path, path[0] && path[strlen(path) - 1] == '/' ? "" : "/",
        prefix, ids[i], appendix, extension);
    local = strncmp(candidate, "file://", 7) == 0 ? candidate + 7 : candidate;
    if (access(local, F_OK) == 0)
      found = candidate;
    else if (!first)
      first = candidate;
    else
      free(candidate);
  }
  free(ids[0]);
  free(ids[1]);
  if (found)
    free(first);
  else
    found = first;
done:
  free(path);
  free(prefix);
  free(appendix);
  free(extension);
  return found;
}

void ASH_LANG2_freeWideString(void *pString)
{
  free(pString);
}
