/*
 * Stand-in for the interface engine's DLL, which can't be had here. OpenDLLDatabase and
 * CloseDLLDatabase mark the database open and closed; StartStandardInterface does the
 * immunization export for real from the settings file it is given:
 *   [Immunization Set] Connection names section C; [C] File is the export file (%Y%m%d becomes
 *   today as yyyyMMdd); [C] Database is the records file, one record a line:
 *     patient id|patient name|birth date MM/dd/yyyy|vaccine code|date given MM/dd/yyyy|time given HH:mm:ss
 *   [ImmunizationInfo] MaxAge (months), AfterDate (MM/dd/yyyy) and AfterTime (HH:mm:ss) select
 *   the records: patients no older than MaxAge whole months today, given after AfterDate AfterTime.
 * Progress goes to pUpdateParent as report strings (time, sequence, degree, module, status,
 * action, comment, info type, each followed by character 29). Before each record it reads its
 * thread's queue: WM_INTERFACE_END_SESSION ends the session, WM_INTERFACE_TERM stops at once.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define WM_INTERFACE_TERM 1025
#define WM_INTERFACE_END_SESSION 1026
#define MSG_TOTAL 1119
#define MSG_STARTED 1122
#define MSG_ENDED 1123
#define MSG_PASSED 1126
#define MSG_FAILED 1127
#define MSG_PARTIAL 1128
#define SEPARATOR '\x1d'
#define MAX_TEXT 1024

typedef void (*UpdateProgressCallBack)(int liMessage, const char *szMessage);

typedef struct
{
  UpdateProgressCallBack pUpdateParent;
  unsigned int uShutdownTime;
  int liNumberSets;
  const char *szConfigFile;
  int bGetProgress;
  void *pstSet;
} StInterfaceInfo;

typedef struct
{
  char *szPatientID;
  char *szPatientName;
  char *szBirthDate;
  char *szVaccine;
  char *szDateGiven;
  char *szTimeGiven;
} StRecord;

int GetPrivateProfileString(const char *szSection, const char *szKey, const char *szDefault,
                            char *szReturned, int nSize, const char *szFile);
int PeekThreadMessage(void);

static int bDatabaseOpen = 0;

int OpenDLLDatabase(void *lpPerror)
{
  bDatabaseOpen = 1;
  return 1;
}

int CloseDLLDatabase(void)
{
  bDatabaseOpen = 0;
  return 1;
}

static void Report(StInterfaceInfo *pInfo, int nMsg, int nSequence, const char *szDegree,
                   const char *szStatus, const char *szComment, const char *szInfoType)
{
  char szMessage[MAX_TEXT], szTime[16];
  time_t tNow = time(NULL);

  if (pInfo->bGetProgress != 1 || pInfo->pUpdateParent == NULL) return;
  strftime(szTime, sizeof(szTime), "%H:%M:%S", localtime(&tNow));
  snprintf(szMessage, sizeof(szMessage), "%s%c%d%c%s%cImmunization%c%s%cExport%c%s%c%s%c",
           szTime, SEPARATOR, nSequence, SEPARATOR, szDegree, SEPARATOR, SEPARATOR, szStatus,
           SEPARATOR, SEPARATOR, szComment, SEPARATOR, szInfoType, SEPARATOR);
  pInfo->pUpdateParent(nMsg, szMessage);
}

/* MM/dd/yyyy to yyyymmdd, or -1 when it does not parse. */
static long ParseDate(const char *szDate)
{
  static const int aDays[] = {31, 29, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31};
  int nMonth, nDay, nYear, nUsed = 0;

  if (sscanf(szDate, "%2d/%2d/%4d%n", &nMonth, &nDay, &nYear, &nUsed) != 3 || szDate[nUsed]) return -1;
  if (nMonth < 1 || nMonth > 12 || nDay < 1 || nDay > aDays[nMonth - 1]) return -1;
  if (nMonth == 2 && nDay == 29 && (nYear % 4 != 0 || (nYear % 100 == 0 && nYear % 400 != 0))) return -1;
  return nYear * 10000L + nMonth * 100L + nDay;
}

/* HH:mm:ss to hhmmss, or -1 when it does not parse. */
static long ParseTime(const char *szTime)
{
  int nHour, nMinute, nSecond, nUsed = 0;

  if (sscanf(szTime, "%2d:%2d:%2d%n", &nHour, &nMinute, &nSecond, &nUsed) != 3 || szTime[nUsed]) return -1;
  if (nHour < 0 || nHour > 23 || nMinute < 0 || nMinute > 59 || nSecond < 0 || nSecond > 59) return -1;
  return nHour * 10000L + nMinute * 100L + nSecond;
}

/* Splits a records line at '|' into the record's fields; missing fields are empty. */
static void SplitRecord(char *szLine, StRecord *pRecord)
{
  char **aFields[] = {&pRecord->szPatientID, &pRecord->szPatientName, &pRecord->szBirthDate,
                      &pRecord->szVaccine, &pRecord->szDateGiven, &pRecord->szTimeGiven};
  size_t i;

  szLine[strcspn(szLine, "\r\n")] = '\0';
  for (i = 0; i < sizeof(aFields) / sizeof(aFields[0]); i++)
  {
    *aFields[i] = szLine;
    if ((szLine = strchr(szLine, '|')) != NULL) *szLine++ = '\0';
    else szLine = "";
  }
}

/* A record whose dates do not parse is selected, so that it is reported as failed. */
static int IsSelected(const StRecord *pRecord, long lToday, long lMaxAge, long lAfterDate, long lAfterTime)
{
  long lBirth = ParseDate(pRecord->szBirthDate);
  long lGiven = ParseDate(pRecord->szDateGiven), lTime = ParseTime(pRecord->szTimeGiven);
  long lMonths;

  if (*pRecord->szPatientID == '\0') return 0;
  if (lBirth >= 0)
  {
    lMonths = (lToday / 10000 - lBirth / 10000) * 12 + (lToday / 100 % 100 - lBirth / 100 % 100);
    if (lToday % 100 < lBirth % 100) lMonths--;
    if (lMonths > lMaxAge) return 0;
  }
  if (lGiven >= 0 && lTime >= 0 && lAfterDate >= 0)
  {
    if (lGiven < lAfterDate || (lGiven == lAfterDate && lTime <= lAfterTime)) return 0;
  }
  return 1;
}

static void ReplaceToday(const char *szFile, char *szResult, size_t nSize, const char *szToday)
{
  const char *szToken = strstr(szFile, "%Y%m%d");
  size_t i;

  if (szToken == NULL) snprintf(szResult, nSize, "%s", szFile);
  else snprintf(szResult, nSize, "%.*s%s%s", (int)(szToken - szFile), szFile, szToday, szToken + 6);
  for (i = 0; szResult[i]; i++)
    if (szResult[i] == '\\') szResult[i] = '/';
}

int StartStandardInterface(StInterfaceInfo *pInfo)
{
  char szConnection[256], szValue[256], szFile[MAX_TEXT], szDatabase[MAX_TEXT], szToday[16];
  char szLine[MAX_TEXT], szCopy[MAX_TEXT], szCount[32];
  long lToday, lMaxAge, lAfterDate, lAfterTime;
  int nTotal = 0, nSequence = 0, nMsg;
  FILE *fpRecords = NULL, *fpExport = NULL;
  time_t tNow = time(NULL);
  StRecord stRecord;

  Report(pInfo, MSG_STARTED, 0, "Info", "Started", "Immunization export started", "Session");

  strftime(szToday, sizeof(szToday), "%Y%m%d", localtime(&tNow));
  lToday = atol(szToday);
  GetPrivateProfileString("Immunization Set", "Connection", "", szConnection, sizeof(szConnection), pInfo->szConfigFile);
  GetPrivateProfileString(szConnection, "File", "", szValue, sizeof(szValue), pInfo->szConfigFile);
  ReplaceToday(szValue, szFile, sizeof(szFile), szToday);
  GetPrivateProfileString(szConnection, "Database", "", szValue, sizeof(szValue), pInfo->szConfigFile);
  ReplaceToday(szValue, szDatabase, sizeof(szDatabase), szToday);
  GetPrivateProfileString("ImmunizationInfo", "MaxAge", "24", szValue, sizeof(szValue), pInfo->szConfigFile);
  lMaxAge = atol(szValue);
  GetPrivateProfileString("ImmunizationInfo", "AfterDate", "", szValue, sizeof(szValue), pInfo->szConfigFile);
  lAfterDate = ParseDate(szValue);
  GetPrivateProfileString("ImmunizationInfo", "AfterTime", "00:00:00", szValue, sizeof(szValue), pInfo->szConfigFile);
  if ((lAfterTime = ParseTime(szValue)) < 0) lAfterTime = 0;

  if (bDatabaseOpen && (fpRecords = fopen(szDatabase, "r")) != NULL)
    fpExport = fopen(szFile, "w");
  if (fpExport != NULL)
  {
    while (fgets(szLine, sizeof(szLine), fpRecords))
    {
      SplitRecord(szLine, &stRecord);
      if (IsSelected(&stRecord, lToday, lMaxAge, lAfterDate, lAfterTime)) nTotal++;
    }
    rewind(fpRecords);
  }
  snprintf(szCount, sizeof(szCount), "%d", nTotal);
  Report(pInfo, MSG_TOTAL, 0, "Info", "Total", szCount, "Session");

  while (fpExport != NULL && fgets(szLine, sizeof(szLine), fpRecords))
  {
    strcpy(szCopy, szLine);
    SplitRecord(szLine, &stRecord);
    if (!IsSelected(&stRecord, lToday, lMaxAge, lAfterDate, lAfterTime)) continue;
    if ((nMsg = PeekThreadMessage()) == WM_INTERFACE_TERM)
    {
      fclose(fpExport);
      fclose(fpRecords);
      return 0;
    }
    if (nMsg == WM_INTERFACE_END_SESSION) break;
    nSequence++;
    if (*stRecord.szVaccine == '\0' || ParseDate(stRecord.szBirthDate) < 0 ||
        ParseDate(stRecord.szDateGiven) < 0 || ParseTime(stRecord.szTimeGiven) < 0)
    {
      Report(pInfo, MSG_FAILED, nSequence, "Error", "Failed", stRecord.szPatientID, "Record");
      continue;
    }
    fputs(szCopy, fpExport);
    if (szCopy[strlen(szCopy) - 1] != '\n') fputc('\n', fpExport);
    if (*stRecord.szPatientName == '\0')
      Report(pInfo, MSG_PARTIAL, nSequence, "Warning", "Partial", stRecord.szPatientID, "Record");
    else
      Report(pInfo, MSG_PASSED, nSequence, "Info", "Passed", stRecord.szPatientID, "Record");
  }
  if (fpExport != NULL) fclose(fpExport);
  if (fpRecords != NULL) fclose(fpRecords);
  Report(pInfo, MSG_ENDED, nSequence, "Info", "Ended", "Immunization export ended", "Session");
  return fpExport != NULL;
}
