/*
 * Stand-in for user32.dll: PostThreadMessage queues a message for a thread id, and
 * PeekThreadMessage, which the interface engine stand-in calls the way a Windows thread calls
 * PeekMessage, takes the oldest message queued for the calling thread. A thread id is
 * (int)pthread_self(), which is what Mono's AppDomain.GetCurrentThreadId() gives. DestroyIcon
 * releases an icon handle; on Mono, Bitmap.GetHicon's handle is a libgdiplus image.
 */
#include <dlfcn.h>
#include <pthread.h>
#include <stdlib.h>

struct ThreadMessage
{
  int nThreadID;
  int nMsg;
  struct ThreadMessage *pNext;
};

static struct ThreadMessage *pQueue = NULL;
static pthread_mutex_t mtxQueue = PTHREAD_MUTEX_INITIALIZER;

int PostThreadMessage(int nThreadID, int nMsg, int wParam, int lParam)
{
  struct ThreadMessage *pMessage, **ppLast;

  if ((pMessage = malloc(sizeof(*pMessage))) == NULL) return 0;
  pMessage->nThreadID = nThreadID;
  pMessage->nMsg = nMsg;
  pMessage->pNext = NULL;
  pthread_mutex_lock(&mtxQueue);
  for (ppLast = &pQueue; *ppLast; ppLast = &(*ppLast)->pNext);
  *ppLast = pMessage;
  pthread_mutex_unlock(&mtxQueue);
  return 1;
}

/* Returns the message taken, or 0 when none is queued for this thread. */
int PeekThreadMessage(void)
{
  struct ThreadMessage **ppMessage, *pMessage;
  int nThreadID = (int)pthread_self(), nMsg = 0;

  pthread_mutex_lock(&mtxQueue);
  for (ppMessage = &pQueue; *ppMessage; ppMessage = &(*ppMessage)->pNext)
  {
    if ((*ppMessage)->nThreadID == nThreadID)
    {
      pMessage = *ppMessage;
      *ppMessage = pMessage->pNext;
      nMsg = pMessage->nMsg;
      free(pMessage);
      break;
    }
  }
  pthread_mutex_unlock(&mtxQueue);
  return nMsg;
}

/* Returns 1 when the icon's image was released. */
int DestroyIcon(void *hIcon)
{
  static int (*pDisposeImage)(void *) = NULL;
  void *hGdiPlus;

  if (pDisposeImage == NULL && (hGdiPlus = dlopen("libgdiplus.so.0", RTLD_LAZY)) != NULL)
    pDisposeImage = (int (*)(void *))dlsym(hGdiPlus, "GdipDisposeImage");
  return pDisposeImage != NULL && pDisposeImage(hIcon) == 0;
}
