/*
 * Stand-in for kernel32.dll: the two private profile (ini file) functions that the program
 * calls, with Windows' rules. "[section]" and "key=value" lines, names matched without case,
 * the default when absent, the value cut to size-1 and its length returned; writing creates
 * the file, section or key. A backslash in a path is read as '/'.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MAX_LINES 4096
#define MAX_LINE 1024

static void LocalPath(const char *szFile, char *szPath, size_t nSize)
{
  size_t i;
  for (i = 0; szFile[i] && i < nSize - 1; i++)
    szPath[i] = (szFile[i] == '\\') ? '/' : szFile[i];
  szPath[i] = '\0';
}

static char *Trim(char *szText)
{
  char *szEnd;
  while (isspace((unsigned char)*szText)) szText++;
  szEnd = szText + strlen(szText);
  while (szEnd > szText && isspace((unsigned char)szEnd[-1])) *--szEnd = '\0';
  return szText;
}

/* Reads the file into lines; returns the count, or -1 when it can't be opened. */
static int ReadLines(const char *szFile, char ***pLines)
{
  char szPath[MAX_LINE], szLine[MAX_LINE];
  FILE *fp;
  int nLines = 0;

  LocalPath(szFile, szPath, sizeof(szPath));
  *pLines = calloc(MAX_LINES, sizeof(char *));
  if ((fp = fopen(szPath, "r")) == NULL) return -1;
  while (nLines < MAX_LINES && fgets(szLine, sizeof(szLine), fp))
  {
    szLine[strcspn(szLine, "\r\n")] = '\0';
    (*pLines)[nLines++] = strdup(szLine);
  }
  fclose(fp);
  return nLines;
}

static void FreeLines(char **aLines, int nLines)
{
  int i;
  for (i = 0; i < nLines; i++) free(aLines[i]);
  free(aLines);
}

/* Is this line "[szSection]"? */
static int IsSection(const char *szLine, const char *szSection)
{
  char szCopy[MAX_LINE], *szName, *szClose;
  strncpy(szCopy, szLine, sizeof(szCopy) - 1);
  szCopy[sizeof(szCopy) - 1] = '\0';
  szName = Trim(szCopy);
  if (*szName != '[' || (szClose = strchr(szName, ']')) == NULL) return 0;
  *szClose = '\0';
  return szSection == NULL || strcasecmp(Trim(szName + 1), szSection) == 0;
}

/* Is this line "szKey=..."? Then returns the trimmed value in szValue. */
static int IsKey(const char *szLine, const char *szKey, char *szValue, size_t nSize)
{
  char szCopy[MAX_LINE], *szEqual;
  strncpy(szCopy, szLine, sizeof(szCopy) - 1);
  szCopy[sizeof(szCopy) - 1] = '\0';
  if ((szEqual = strchr(szCopy, '=')) == NULL) return 0;
  *szEqual = '\0';
  if (strcasecmp(Trim(szCopy), szKey) != 0) return 0;
  strncpy(szValue, Trim(szEqual + 1), nSize - 1);
  szValue[nSize - 1] = '\0';
  return 1;
}

int GetPrivateProfileString(const char *szSection, const char *szKey, const char *szDefault,
                            char *szReturned, int nSize, const char *szFile)
{
  char **aLines, szValue[MAX_LINE];
  const char *szResult = szDefault ? szDefault : "";
  int nLines, i, bInSection = 0, nLength;

  nLines = ReadLines(szFile, &aLines);
  for (i = 0; i < nLines; i++)
  {
    if (IsSection(aLines[i], NULL)) bInSection = IsSection(aLines[i], szSection);
    else if (bInSection && IsKey(aLines[i], szKey, szValue, sizeof(szValue)))
    {
      szResult = szValue;
      break;
    }
  }
  if (nSize <= 0) nLength = 0;
  else
  {
    nLength = (int)strlen(szResult);
    if (nLength > nSize - 1) nLength = nSize - 1;
    memcpy(szReturned, szResult, nLength);
    szReturned[nLength] = '\0';
  }
  FreeLines(aLines, nLines < 0 ? 0 : nLines);
  return nLength;
}

int WritePrivateProfileString(const char *szSection, const char *szKey, const char *szValue,
                              const char *szFile)
{
  char **aLines, szPath[MAX_LINE], szOld[MAX_LINE], szNew[MAX_LINE];
  int nLines, i, nSection = -1, nKey = -1, nInsert = -1;
  FILE *fp;

  nLines = ReadLines(szFile, &aLines);
  if (nLines < 0) nLines = 0;
  snprintf(szNew, sizeof(szNew), "%s=%s", szKey, szValue ? szValue : "");
  for (i = 0; i < nLines && nKey < 0; i++)
  {
    if (IsSection(aLines[i], NULL))
    {
      if (nSection >= 0) break;
      if (IsSection(aLines[i], szSection)) nSection = nInsert = i;
    }
    else if (nSection >= 0)
    {
      if (IsKey(aLines[i], szKey, szOld, sizeof(szOld))) nKey = i;
      else if (*Trim(strcpy(szOld, aLines[i])) != '\0') nInsert = i;
    }
  }

  LocalPath(szFile, szPath, sizeof(szPath));
  if ((fp = fopen(szPath, "w")) == NULL)
  {
    FreeLines(aLines, nLines);
    return 0;
  }
  for (i = 0; i < nLines; i++)
  {
    fprintf(fp, "%s\n", i == nKey ? szNew : aLines[i]);
    if (nKey < 0 && i == nInsert) fprintf(fp, "%s\n", szNew);
  }
  if (nSection < 0) fprintf(fp, "[%s]\n%s\n", szSection, szNew);
  fclose(fp);
  FreeLines(aLines, nLines);
  return 1;
}
