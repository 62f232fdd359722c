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

/* Section d'une ligne "[nom]" : 1 la section cherchée, -1 une autre, 0 pas une section */
static int est_section(const char *sLigne, const char *sSection)
{
	char sLig[MAX_LIG], *s, *e;
	strcpy(sLig, sLigne);
	s = nettoie(sLig);
	if (*s != '[' || !(e = strchr(s, ']')))
		return 0;
	*e = 0;
	return strcasecmp(s + 1, sSection) == 0 ? 1 : -1;
}

/* 1 si la ligne est "cle=valeur" pour la clé cherchée ; la valeur nettoyée va dans sVal */
static int est_cle(const char *sLigne, const char *sCle, char *sVal)
{
	char sLig[MAX_LIG], *pEgal;
	strcpy(sLig, sLigne);
	pEgal = strchr(sLig, '=');
	if (!pEgal)
		return 0;
	*pEgal = 0;
	if (strcasecmp(nettoie(sLig), sCle) != 0)
		return 0;
	strcpy(sVal, nettoie(pEgal + 1));
	return 1;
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
			int iSec = est_section(sLig, sSection);
			if (iSec != 0)
				bDans = iSec > 0;
			else if (bDans && sCle && est_cle(sLig, sCle, sCopie))
			{
				sVal = sCopie;
				break;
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
		rewind(f);
	}
	sTout = malloc(lTout + 3 * MAX_LIG);
	if (!sTout)
	{
		if (f)
			fclose(f);
		return 0;
	}
	sTout[0] = 0;
	if (f)
	{
		while (fgets(sLig, sizeof sLig, f))
		{
			int iSec = est_section(sLig, sSection);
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
				if (!sCle)
					continue;
				if (est_cle(sLig, sCle, sCopie))
				{
					if (sValeur && !bFait)
						sprintf(sTout + strlen(sTout), "%s=%s\n", sCle, sValeur);
					bFait = 1;
					continue;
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
