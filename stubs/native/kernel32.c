/* Remplaçant (stand-in) des appels de profil de kernel32 (GetPrivateProfileString,
 * WritePrivateProfileString) sur les fichiers ini, hors de Windows. Sans dossier, le chemin
 * est pris dans le dossier courant. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "chemin.h"

#define MAX_LIG 4096

static char *nettoie(char *s)
{
	char *e;
	while (*s == ' ' || *s == '\t')
		s++;
	e = s + strlen(s);
	while (e > s && (e[-1] == ' ' || e[-1] == '\t' || e[-1] == '\n' || e[-1] == '\r'))
		*--e = 0;
	return s;
}

/* Section d'une ligne "[nom]" (0 si la ligne n'en est pas une) */
static int est_section(char *sLig, const char *sSection)
{
	char *s = nettoie(sLig), *e;
	if (*s != '[' || !(e = strchr(s, ']')))
		return 0;
	*e = 0;
	return strcasecmp(s + 1, sSection) == 0 ? 1 : -1;
}

int GetPrivateProfileString(const char *sSection, const char *sCle, const char *sDefaut, char *sRetour, int iTaille, const char *sFichier)
{
	char sFic[MAX_LIG], sLig[MAX_LIG], sCopie[MAX_LIG];
	const char *sVal = sDefaut ? sDefaut : "";
	int bDans = 0;
	FILE *f;
	chemin(sFic, sFichier, sizeof sFic);
	f = fopen(sFic, "r");
	if (f)
	{
		while (fgets(sLig, sizeof sLig, f))
		{
			int iSec;
			strcpy(sCopie, sLig);
			iSec = est_section(sCopie, sSection);
			if (iSec != 0)
			{
				bDans = iSec > 0;
				continue;
			}
			if (bDans && sCle)
			{
				char *pEgal = strchr(sLig, '=');
				if (pEgal)
				{
					*pEgal = 0;
					if (strcasecmp(nettoie(sLig), sCle) == 0)
					{
						strcpy(sCopie, nettoie(pEgal + 1));
						sVal = sCopie;
						break;
					}
				}
			}
		}
		fclose(f);
	}
	if (iTaille <= 0)
		return 0;
	strncpy(sRetour, sVal, (size_t)iTaille - 1);
	sRetour[iTaille - 1] = 0;
	return (int)strlen(sRetour);
}

long WritePrivateProfileString(const char *sSection, const char *sCle, const char *sValeur, const char *sFichier)
{
	char sFic[MAX_LIG], sLig[MAX_LIG], sCopie[MAX_LIG];
	char *sTout = NULL;
	size_t lTout = 0;
	int bDans = 0, bSection = 0, bFait = 0;
	FILE *f;
	chemin(sFic, sFichier, sizeof sFic);
	f = fopen(sFic, "r");
	if (f)
	{
		fseek(f, 0, SEEK_END);
		lTout = (size_t)ftell(f);
		fclose(f);
	}
	sTout = malloc(lTout + 3 * MAX_LIG);
	if (!sTout)
		return 0;
	sTout[0] = 0;
	f = fopen(sFic, "r");
	if (f)
	{
		while (fgets(sLig, sizeof sLig, f))
		{
			int iSec;
			strcpy(sCopie, sLig);
			iSec = est_section(sCopie, sSection);
			if (iSec != 0)
			{
				/* fin de la section : la clé nouvelle s'y ajoute */
				if (bDans && !bFait && sCle && sValeur)
				{
					sprintf(sTout + strlen(sTout), "%s=%s\n", sCle, sValeur);
					bFait = 1;
				}
				bDans = iSec > 0;
				bSection |= bDans;
				if (bDans && !sCle)
					continue;
			}
			else if (bDans)
			{
				char *pEgal;
				if (!sCle)
					continue;
				strcpy(sCopie, sLig);
				pEgal = strchr(sCopie, '=');
				if (pEgal)
				{
					*pEgal = 0;
					if (strcasecmp(nettoie(sCopie), sCle) == 0)
					{
						if (sValeur && !bFait)
							sprintf(sTout + strlen(sTout), "%s=%s\n", sCle, sValeur);
						bFait = 1;
						continue;
					}
				}
			}
			strcat(sTout, sLig);
			if (sLig[strlen(sLig) - 1] != '\n')
				strcat(sTout, "\n");
		}
		fclose(f);
	}
	if (sCle && sValeur && !bFait)
	{
		if (!bSection)
			sprintf(sTout + strlen(sTout), "[%s]\n", sSection);
		sprintf(sTout + strlen(sTout), "%s=%s\n", sCle, sValeur);
	}
	f = fopen(sFic, "w");
	if (!f)
	{
		free(sTout);
		return 0;
	}
	fputs(sTout, f);
	fclose(f);
	free(sTout);
	return 1;
}
