/*
 * Stand-in for the install dialog's DLL: a plain stand-in for its progress window, which has
 * no host here. Show and hide each write a line on standard error.
 */
#include <stdio.h>

void PP_ShowProgressBar(const char *szTitle, int nMax, int nLeft, int nTop, int nWidth, int nHeight)
{
  fprintf(stderr, "[progress] %s (0 of %d)\n", szTitle ? szTitle : "", nMax);
}

void PP_HideProgressBar(void)
{
  fprintf(stderr, "[progress] hidden\n");
}
