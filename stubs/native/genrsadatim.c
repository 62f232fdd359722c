/* Remplaçant (stand-in) des convertisseurs natifs RSS groupés -> RSA, introuvables hors de
 * Windows. Un seul source, compilé une fois par bibliothèque :
 *   -DGENRSA1  libgenrsadatim1.so   genrsa, 7 arguments, formats 111-112, vue 211
 *   -DGENRSA2  libgenrsadatim2.so   genrsa, 8 arguments (le 8e : version), formats 111-112, vue 211
 *   -DGENRSA79 libgenrsadatim79.so  genrsa79, sans fichier d'UM, formats 107-110, vue 210
 *   -DGENRSAP  libgenrsapdatim1.so  genrsap, soins palliatifs 0, 1 ou 2, formats 109-112, vue 211
 * Les tables de sRepTab ne sont pas lues. Une ligne de RSA et une ligne de transcodage par séjour
 * (RUM consécutifs de même n° de RSS) ; le journal et le fichier des RUM d'UM absentes du fichier
 * d'UM non vide sont toujours créés. Codes : 0 fait, 1 paramètre incorrect, 2 fichier impossible à
 * ouvrir ou créer, 4 format de RUM non pris, 6 séjour de plus de 25 RUM, 7 lignes mal formées. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include "chemin.h"

#define MAX_LIG 8192
#define MAX_RUM 64

static FILE *ouvrir(const char *sFic, const char *sMode)
{
	char s[4096];
	chemin(s, sFic, sizeof s);
	return fopen(s, sMode);
}

static int nombre(const char *s, int n)
{
	int i, v = 0;
	for (i = 0; i < n; i++)
	{
		if (!isdigit((unsigned char)s[i]))
			return -1;
		v = v * 10 + (s[i] - '0');
	}
	return v;
}

typedef struct
{
	const char *sFormats;   /* formats de RUM acceptés */
	int bVue210;
	char aUM[4096][5];      /* UM du fichier d'UM */
	int iNbUM;
	FILE *fSor, *fTrans, *fLog, *fDiff;
	int iNoRsa;
	int bTrop, bMalForme;
} Conv;

static char aRum[MAX_RUM][MAX_LIG];

/* position d'un champ : à partir de 27, 3 de moins pour les formats 107 et 108 */
static int pos(const char *sRum, int iOff)
{
	return (iOff >= 27 && (strncmp(sRum + 9, "107", 3) == 0 || strncmp(sRum + 9, "108", 3) == 0)) ? iOff - 3 : iOff;
}

static void ecrire_sejour(Conv *c, int iNbRum, int iLigne, const char *sNumRss)
{
	const char *p = aRum[0], *d = aRum[iNbRum - 1];
	int r, i, iNbDas = 0, iNbAct = 0;
	char sSortie[6];
	if (iNbRum > 25)
	{
		fprintf(c->fLog, "Ligne %d : le RSS %s a %d RUM (plus de 25)\n", iLigne, sNumRss, iNbRum);
		c->bTrop = 1;
		return;
	}
	for (r = 0; r < iNbRum; r++)
	{
		iNbDas += nombre(aRum[r] + pos(aRum[r], 110), 2);
		iNbAct += nombre(aRum[r] + pos(aRum[r], 114), 2);
	}
	c->iNoRsa++;
	memcpy(sSortie, d + pos(d, 89) + 2, 6);
	fprintf(c->fSor, "%.9s%s%010d%.3s%.2s%.6s%.3s%.2s%.4s%c%c%c%c%c   %02d%.6s%.6s%80s%02d%04d",
		p + 15, c->bVue210 ? "210" : "211", c->iNoRsa, p + 9, p, p + 2, p + 12, sSortie, sSortie + 2,
		p[pos(p, 72)], p[pos(p, 87)], p[pos(p, 88)], d[pos(d, 97)], d[pos(d, 98)],
		iNbRum, p + pos(p, 116), p + pos(p, 122), "", iNbDas, iNbAct);
	if (!c->bVue210)
		for (r = 0; r < iNbRum; r++)
			fprintf(c->fSor, "%.4s%.2s%c%c%c%c", aRum[r] + pos(aRum[r], 73), aRum[r] + pos(aRum[r], 77),
				aRum[r][pos(aRum[r], 87)], aRum[r][pos(aRum[r], 88)], aRum[r][pos(aRum[r], 97)], aRum[r][pos(aRum[r], 98)]);
	for (r = 0; r < iNbRum; r++)
		for (i = 0; i < nombre(aRum[r] + pos(aRum[r], 110), 2); i++)
			fprintf(c->fSor, "%.6s", aRum[r] + pos(aRum[r], 146) + 6 * i);
	for (r = 0; r < iNbRum; r++)
	{
		const char *a = aRum[r] + pos(aRum[r], 146) + 6 * (nombre(aRum[r] + pos(aRum[r], 110), 2) + nombre(aRum[r] + pos(aRum[r], 112), 2));
		for (i = 0; i < nombre(aRum[r] + pos(aRum[r], 114), 2); i++, a += 20)
		{
			if (c->bVue210)
				fprintf(c->fSor, "%.8s%.2s", a + 8, a + 18);
			else
				fprintf(c->fSor, "%03d%.8s%.8s%.2s", r + 1, a + 8, a, a + 18);
		}
	}
	fprintf(c->fSor, "\n");
	fprintf(c->fTrans, "%07d%010d%-7s\n", iLigne, c->iNoRsa, sNumRss);
}

/* Contrôle d'une ligne de RUM : 0 bonne, 4 format non pris, 7 mal formée */
static int controle(Conv *c, const char *s)
{
	size_t l = strlen(s);
	int iDas, iDad, iAct;
	char sFmt[4];
	if (l < 27)
		return 7;
	memcpy(sFmt, s + 9, 3);
	sFmt[3] = 0;
	if (nombre(sFmt, 3) < 0)
		return 7;
	if (!strstr(c->sFormats, sFmt))
		return 4;
	if ((int)l < pos(s, 146))
		return 7;
	iDas = nombre(s + pos(s, 110), 2);
	iDad = nombre(s + pos(s, 112), 2);
	iAct = nombre(s + pos(s, 114), 2);
	if (iDas < 0 || iDad < 0 || iAct < 0 || nombre(s + pos(s, 89), 8) < 0)
		return 7;
	if ((int)l < pos(s, 146) + 6 * (iDas + iDad) + 20 * iAct)
		return 7;
	return 0;
}

static int convertir(Conv *c, const char *sFicEnt, const char *sFicSor, const char *sFicUM, const char *sFicTrans)
{
	char sLig[MAX_LIG], sNumRss[8] = "", sNum[8];
	int iLigne = 0, iNbRum = 0, iPremiere = 0, iCode = 0;
	FILE *fEnt, *fUM;
	if (sFicUM && (fUM = ouvrir(sFicUM, "r")) != NULL)
	{
		while (c->iNbUM < 4096 && fgets(sLig, sizeof sLig, fUM))
			if (strlen(sLig) >= 4)
			{
				memcpy(c->aUM[c->iNbUM], sLig, 4);
				c->aUM[c->iNbUM++][4] = 0;
			}
		fclose(fUM);
	}
	else if (sFicUM && sFicUM[0])
		return 2;
	fEnt = ouvrir(sFicEnt, "r");
	if (!fEnt)
		return 2;
	c->fSor = ouvrir(sFicSor, "w");
	c->fTrans = ouvrir(sFicTrans, "w");
	if (!c->fSor || !c->fTrans)
	{
		fclose(fEnt);
		return 2;
	}
	while (fgets(sLig, sizeof sLig, fEnt))
	{
		size_t l = strlen(sLig);
		int k, bConnue = 0;
		while (l > 0 && (sLig[l - 1] == '\n' || sLig[l - 1] == '\r'))
			sLig[--l] = 0;
		iLigne++;
		if (iLigne == 1 || l == 0)
			continue;
		k = controle(c, sLig);
		if (k == 4)
		{
			iCode = 4;
			break;
		}
		if (k == 7)
		{
			fprintf(c->fLog, "Ligne %d : format non conforme\n", iLigne);
			c->bMalForme = 1;
			continue;
		}
		memcpy(sNum, sLig + pos(sLig, 27), 7);
		sNum[7] = 0;
		for (k = 6; k >= 0 && sNum[k] == ' '; k--)
			sNum[k] = 0;
		if (iNbRum > 0 && strcmp(sNum, sNumRss) != 0)
		{
			ecrire_sejour(c, iNbRum < MAX_RUM ? iNbRum : MAX_RUM, iPremiere, sNumRss);
			iNbRum = 0;
		}
		if (iNbRum == 0)
		{
			strcpy(sNumRss, sNum);
			iPremiere = iLigne;
		}
		if (iNbRum < MAX_RUM)
			strcpy(aRum[iNbRum], sLig);
		iNbRum++;
		for (k = 0; k < c->iNbUM; k++)
			if (strncmp(c->aUM[k], sLig + pos(sLig, 73), 4) == 0)
				bConnue = 1;
		if (c->iNbUM > 0 && !bConnue)
			fprintf(c->fDiff, "%s\n", sLig);
	}
	if (iCode == 0 && iNbRum > 0)
		ecrire_sejour(c, iNbRum < MAX_RUM ? iNbRum : MAX_RUM, iPremiere, sNumRss);
	fclose(fEnt);
	fclose(c->fSor);
	fclose(c->fTrans);
	if (iCode)
		return iCode;
	return c->bTrop ? 6 : (c->bMalForme ? 7 : 0);
}

/* Journal et fichier des différences d'abord, puis la conversion */
static int lancer(const char *sFormats, int bVue210, const char *sFicEnt, const char *sFicSor, const char *sFicUM,
	const char *sFicTrans, const char *sPathLog, const char *sPathDiff, int bParamOk)
{
	static Conv c;
	int iRet;
	memset(&c, 0, sizeof c);
	c.sFormats = sFormats;
	c.bVue210 = bVue210;
	c.fLog = ouvrir(sPathLog, "w");
	c.fDiff = ouvrir(sPathDiff, "w");
	if (!c.fLog || !c.fDiff)
		iRet = 2;
	else if (!bParamOk)
		iRet = 1;
	else
		iRet = convertir(&c, sFicEnt, sFicSor, sFicUM, sFicTrans);
	if (c.fLog)
		fclose(c.fLog);
	if (c.fDiff)
		fclose(c.fDiff);
	return iRet;
}

#if defined(GENRSA1)
int genrsa(const char *sFicEnt, const char *sFicSor, const char *sRepTab, const char *sFicUM, const char *sFicTrans,
	const char *sPathLog, const char *sPathDiff)
{
	return lancer("111 112", 0, sFicEnt, sFicSor, sFicUM, sFicTrans, sPathLog, sPathDiff, 1);
}
#elif defined(GENRSA2)
int genrsa(const char *sFicEnt, const char *sFicSor, const char *sRepTab, const char *sFicUM, const char *sFicTrans,
	const char *sPathLog, const char *sPathDiff, const char *sVersion)
{
	return lancer("111 112", 0, sFicEnt, sFicSor, sFicUM, sFicTrans, sPathLog, sPathDiff, sVersion != NULL);
}
#elif defined(GENRSA79)
int genrsa79(const char *sFicEnt, const char *sFicSor, const char *sRepTab, const char *sFicTrans,
	const char *sPathLog, const char *sPathDiff)
{
	return lancer("107 108 109 110", 1, sFicEnt, sFicSor, NULL, sFicTrans, sPathLog, sPathDiff, 1);
}
#elif defined(GENRSAP)
int genrsap(const char *sFicEnt, const char *sFicSor, const char *sRepTab, const char *sFicTrans, const char *sPathLog,
	const char *sPathErr, const char *sPathRes, const char *sPathDiff, int iSoinsP)
{
	return lancer("109 110 111 112", 0, sFicEnt, sFicSor, NULL, sFicTrans, sPathLog, sPathDiff, iSoinsP >= 0 && iSoinsP <= 2);
}
#endif
