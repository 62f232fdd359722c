/* Commun aux remplaçants natifs : les chemins arrivent avec des barres obliques inverses. */
#include <stddef.h>

static void chemin(char *sDest, const char *sSrc, size_t n)
{
	size_t i;
	for (i = 0; sSrc[i] && i + 1 < n; i++)
		sDest[i] = sSrc[i] == '\\' ? '/' : sSrc[i];
	sDest[i] = 0;
}
