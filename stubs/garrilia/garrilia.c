/*
 * Plain stand-in of the vendor's native garrilia.dll (product checks, registration manager,
 * news channels, analytics, web targets), so that IxveNo's callers run off Windows.
 * It asks no server and sends nothing. Registration always refuses: no full version here.
 * Built by IxveNo.csproj into libgarrilia.so, which Mono finds for DllImport("garrilia.dll").
 * String arguments arrive as UTF-16; returned strings are malloc'd UTF-8, freed by
 * ainet_FreeWideString.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define AINET_API_VERSION 2
#define AINET_FALSE 0
#define AINET_TRUE 1
#define AINET_RESULT_NOTHING_TO_DO 2

typedef const uint16_t *wstr;

typedef struct {
  const char *id, *description, *hint;
  int settingsAllowed, enabled;
} Channel;

/* the channels a server would send */
static Channel channels[] = {
  { "news", "News about this product", "Tells you of new versions and features", 1, 1 },
  { "offers", "Offers of the day", "Tells you of discounts on other products", 1, 0 },
  { "tips", "Tips and tricks", "Shows a hint on how to use the product now and then", 1, 1 },
};
static const int channelCount = sizeof(channels) / sizeof(channels[0]);

/* UTF-16 to malloc'd text: IDs and versions are ASCII, any other character becomes '?' */
static char *narrow(wstr s)
{
  size_t n = 0;
  char *out;

  if (!s)
    return NULL;
  while (s[n])
    n++;
  out = malloc(n + 1);
  for (size_t i = 0; i <= n; i++)
    out[i] = s[i] < 0x80 ? (char)s[i] : '?';
  return out;
}

static Channel *findChannel(wstr sID)
{
  char *id = narrow(sID);
  Channel *found = NULL;

  for (int i = 0; i < channelCount && id && !found; i++)
    if (strcmp(channels[i].id, id) == 0)
      found = &channels[i];
  free(id);
  return found;
}

static char *copy(const char *s)
{
  return s ? strdup(s) : NULL;
}

int ainet_Init(int nVersion) { return nVersion == AINET_API_VERSION ? AINET_TRUE : AINET_FALSE; }
void ainet_SetBaseFolder(wstr s) { (void)s; }
void ainet_SetProductID(wstr s) { (void)s; }
void ainet_SetProductVersion(wstr s) { (void)s; }
void ainet_SetProductName(wstr s) { (void)s; }
void ainet_SetProductLang(wstr s) { (void)s; }
void ainet_SetRegistryKey(uintptr_t hBaseKey, wstr s) { (void)hBaseKey; (void)s; }
void ainet_SetUserRegistryKey(uintptr_t hBaseKey, wstr s) { (void)hBaseKey; (void)s; }
void ainet_SetRegisterRegistryKey(uintptr_t hBaseKey, wstr s) { (void)hBaseKey; (void)s; }
void ainet_SetSystemRegistryKey(uintptr_t hBaseKey, wstr s) { (void)hBaseKey; (void)s; }
void ainet_Destroy(void) { }

/* no server to ask */
int ainet_StartAllChecks(void *hParentWnd) { (void)hParentWnd; return AINET_RESULT_NOTHING_TO_DO; }

/* the licence check stays in force: always refused */
int ainet_InitRegistrationManager(wstr sSecret, wstr sKeyVersion, wstr sKeyID, wstr sVal1, wstr sVal2, wstr sVal3)
{
  (void)sSecret; (void)sKeyVersion; (void)sKeyID; (void)sVal1; (void)sVal2; (void)sVal3;
  return AINET_FALSE;
}

void ainet_FreeWideString(void *sBuffer) { free(sBuffer); }

int ainet_ChannelsGetCount(void) { return channelCount; }

char *ainet_ChannelsGetID(int nIndex)
{
  return nIndex >= 0 && nIndex < channelCount ? copy(channels[nIndex].id) : NULL;
}

char *ainet_ChannelsGetDescription(wstr sID) { Channel *c = findChannel(sID); return c ? copy(c->description) : NULL; }
char *ainet_ChannelsGetHint(wstr sID) { Channel *c = findChannel(sID); return c ? copy(c->hint) : NULL; }
int ainet_ChannelsSettingsAllowed(wstr sID) { Channel *c = findChannel(sID); return c ? c->settingsAllowed : AINET_FALSE; }
int ainet_ChannelsGetEnabled(wstr sID) { Channel *c = findChannel(sID); return c ? c->enabled : AINET_FALSE; }

void ainet_ChannelsEnable(wstr sID, int bEnable)
{
  Channel *c = findChannel(sID);
  if (c)
    c->enabled = bEnable ? AINET_TRUE : AINET_FALSE;
}

/* opens no browser */
int ainet_OpenWebTargetInBrowser(wstr sTarget)
{
  char *target = narrow(sTarget);
  fprintf(stderr, "garrilia stand-in: open web target '%s'\n", target ? target : "");
  free(target);
  return AINET_TRUE;
}

/* analytics send nothing */
int ainet_InitAnalyticsManager(void) { return AINET_TRUE; }
int ainet_AnalyticsManagerStartFeature(wstr sID) { (void)sID; return AINET_TRUE; }
int ainet_AnalyticsManagerEndFeature(wstr sID) { (void)sID; return AINET_TRUE; }
int ainet_AnalyticsManagerAddFeature(wstr sID, int nDurationSeconds) { (void)sID; (void)nDurationSeconds; return AINET_TRUE; }
int ainet_AnalyticsManagerAddInfo(wstr sID, wstr sValue) { (void)sID; (void)sValue; return AINET_TRUE; }
