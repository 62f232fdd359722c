/* Remplaçant (stand-in) de echsecur.dll, la bibliothèque native des fichiers d'échange sécurisés,
 * introuvable hors de Windows. Format propre au remplaçant : ligne "ECHSECUR 1", ligne de
 * l'empreinte (hexadécimal) de la signature du produit, puis pour chaque fichier son nom, sa
 * taille en octets et ses octets. Codes : 0 fait, 7 signature différente, 2 archive absente,
 * 3 archive mal formée, 4 fichier à empaqueter introuvable, 5 écriture impossible. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "chemin.h"

static void empreinte(const char *sSig, char *sHex)
{
	unsigned long long h = 1469598103934665603ULL;
	for (; *sSig; sSig++)
		h = (h ^ (unsigned char)*sSig) * 1099511628211ULL;
	sprintf(sHex, "%016llx", h);
}

int creer_ficsec(const char *sSigProduit, const char *sFicEch, const char *sLstFic)
{
	char sArch[4096], sHex[17], sFic[4096];
	const char *p = sLstFic;
	FILE *fOut;
	chemin(sArch, sFicEch, sizeof sArch);
	fOut = fopen(sArch, "wb");
	if (!fOut)
		return 5;
	empreinte(sSigProduit, sHex);
	fprintf(fOut, "ECHSECUR 1\n%s\n", sHex);
	while (*p)
	{
		const char *pFin = strchr(p, '\n');
		size_t n = pFin ? (size_t)(pFin - p) : strlen(p);
		char sBrut[4096], *sNom;
		FILE *fIn;
		long lTaille;
		int c;
		if (n >= sizeof sBrut)
			n = sizeof sBrut - 1;
		memcpy(sBrut, p, n);
		sBrut[n] = 0;
		p += n + (pFin ? 1 : 0);
		if (n == 0)
			continue;
		chemin(sFic, sBrut, sizeof sFic);
		fIn = fopen(sFic, "rb");
		if (!fIn)
		{
			fclose(fOut);
			remove(sArch);
			return 4;
		}
		fseek(fIn, 0, SEEK_END);
		lTaille = ftell(fIn);
		fseek(fIn, 0, SEEK_SET);
		sNom = strrchr(sFic, '/');
		fprintf(fOut, "%s\n%ld\n", sNom ? sNom + 1 : sFic, lTaille);
		while ((c = fgetc(fIn)) != EOF)
			fputc(c, fOut);
		fclose(fIn);
	}
	fclose(fOut);
	return 0;
}

static int lire_ligne(FILE *f, char *s, size_t n)
{
	size_t l;
	if (!fgets(s, (int)n, f))
		return 0;
	l = strlen(s);
	if (l == 0 || s[l - 1] != '\n')
		return 0;
	s[l - 1] = 0;
	return 1;
}

int extract_ficsec(const char *sSigProduit, const char *sFicEch, const char *sRepExtract)
{
	char sArch[4096], sRep[4096], sLig[4096], sHex[17], sSor[8192];
	FILE *fIn, *fOut;
	long lTaille, i;
	size_t l;
	chemin(sArch, sFicEch, sizeof sArch);
	chemin(sRep, sRepExtract, sizeof sRep);
	l = strlen(sRep);
	if (l > 0 && sRep[l - 1] == '/')
		sRep[l - 1] = 0;
	fIn = fopen(sArch, "rb");
	if (!fIn)
		return 2;
	if (!lire_ligne(fIn, sLig, sizeof sLig) || strcmp(sLig, "ECHSECUR 1") != 0 || !lire_ligne(fIn, sLig, sizeof sLig))
	{
		fclose(fIn);
		return 3;
	}
	empreinte(sSigProduit, sHex);
	if (strcmp(sLig, sHex) != 0)
	{
		fclose(fIn);
		return 7;
	}
	while (lire_ligne(fIn, sLig, sizeof sLig))
	{
		if (strchr(sLig, '/') || strcmp(sLig, "..") == 0)
		{
			fclose(fIn);
			return 3;
		}
		snprintf(sSor, sizeof sSor, "%s/%s", sRep, sLig);
		if (!lire_ligne(fIn, sLig, sizeof sLig) || sscanf(sLig, "%ld", &lTaille) != 1 || lTaille < 0)
		{
			fclose(fIn);
			return 3;
		}
		fOut = fopen(sSor, "wb");
		if (!fOut)
		{
			fclose(fIn);
			return 5;
		}
		for (i = 0; i < lTaille; i++)
		{
			int c = fgetc(fIn);
			if (c == EOF)
			{
				fclose(fOut);
				fclose(fIn);
				return 3;
			}
			fputc(c, fOut);
		}
		fclose(fOut);
	}
	fclose(fIn);
	return 0;
}
