/*
 * Stand-in for the install dialog's DLL: a plain stand-in for its progress window, which has
 * no host here. Show, step and hide each write a line on standard error.
 */
#include <stdio.h>

static int nStep = 0;
static int nRange = 0;

void PP_ShowProgressBar(const char *szTitle, int nMax, int nLeft, int nTop, int nWidth, int nHeight)
{
  nStep = 0;
  nRange = nMax;
  fprintf(stderr, "[progress] %s (0 of %d)\n", szTitle ? szTitle : "", nRange);
}

void PP_StepProgressBar(void)
{
  fprintf(stderr, "[progress] step %d of %d\n", ++nStep, nRange);
}

void PP_HideProgressBar(void)
{
  fprintf(stderr, "[progress] hidden\n");
}
