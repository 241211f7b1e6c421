/*
 * Stand-in for coredll, the Windows CE operating system's library, so that the CeDb library runs
 * off the device: the object store (volumes of databases of records of typed properties) with the
 * handle and local memory calls beside it, only those that the library and its CeDbNet helper make.
 *
 * A volume lives in memory and is written whole to its file after every change, so a later run,
 * or another process, sees it. The system volume (the CEGUID of zeros) is kept in the file that
 * the environment variable CEDB_SYSTEM_VOLUME names, else in "system.cevol" in the working
 * directory; a new one holds the empty "Contacts Database" sorted on 0x4013001F, as the device's
 * store does. Last errors go to errno, where Mono reads them.
 */
#include <errno.h>
#include <iconv.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include "coredll.h"

#define ERROR_FILE_NOT_FOUND		2
#define ERROR_INVALID_HANDLE		6
#define ERROR_INVALID_DATA			13
#define ERROR_DUP_NAME				52
#define ERROR_FILE_EXISTS			80
#define ERROR_INVALID_PARAMETER		87
#define ERROR_INSUFFICIENT_BUFFER	122
#define ERROR_NO_MORE_ITEMS			259

#define VOLUME_MAGIC	"CEDBVOL1"

typedef struct _RECORD {
	CEOID oid;
	WORD cProps;
	CEPROPVAL *rgProps;			/* strings and blobs in blocks of their own */
} RECORD;

typedef struct _DBASE {
	CEOID oid;
	CEDBASEINFO info;
	DWORD cRecords;
	RECORD *rgRecords;			/* in the order of creation */
} DBASE;

typedef struct _VOLUME {
	CEGUID guid;
	char *pszFile;
	CEOID oidNext;
	DWORD cDbases;
	DBASE *rgDbases;
} VOLUME;

typedef struct _DBHANDLE {
	BOOL fOpen;
	CEGUID guid;
	CEOID oidDbase;
	CEPROPID propid;			/* the sort order; 0 keeps the order of creation */
	DWORD dwFlags;
	LONG iCurrent;
} DBHANDLE;

static VOLUME *s_pvolSystem;
static VOLUME **s_rgpvolMounted;
static DWORD s_cMounted;
static DWORD s_dwLastGuid;
static DBHANDLE *s_rgHandles;
static DWORD s_cHandles;
static CEPROPID s_propidSort;	/* for CompareRecords, which qsort calls */

static DWORD StrLen(const WCHAR *lpsz)
{
	DWORD cch = 0;
	while (lpsz[cch])
		cch++;
	return cch;
}

/* where a string's or blob's data is pointed at; NULL for the types held in the value itself */
static LPBYTE *DataPtr(CEPROPVAL *pprop)
{
	switch (TypeFromPropID(pprop->propid)) {
	case CEVT_LPWSTR:
		return (LPBYTE *)&pprop->val.lpwstr;
	case CEVT_BLOB:
		return &pprop->val.blob.lpb;
	}
	return NULL;
}

/* bytes of that data: a string with its terminator, a blob's count */
static DWORD DataSize(const CEPROPVAL *pprop)
{
	switch (TypeFromPropID(pprop->propid)) {
	case CEVT_LPWSTR:
		return (StrLen(pprop->val.lpwstr) + 1) * sizeof(WCHAR);
	case CEVT_BLOB:
		return pprop->val.blob.dwCount;
	}
	return 0;
}

/* copies a property with its data, into pbData, or into a block of its own where that is NULL */
static void CopyProp(CEPROPVAL *pDst, const CEPROPVAL *pSrc, LPBYTE pbData)
{
	DWORD cb = DataSize(pSrc);
	LPBYTE *ppb;

	*pDst = *pSrc;
	ppb = DataPtr(pDst);
	if (ppb) {
		if (!pbData)
			pbData = malloc(cb + 1);
		memcpy(pbData, *ppb, cb);
		*ppb = pbData;
	}
}

static void FreeProp(CEPROPVAL *pprop)
{
	LPBYTE *ppb = DataPtr(pprop);
	if (ppb)
		free(*ppb);
}

static void FreeRecord(RECORD *prec)
{
	WORD i;
	for (i = 0; i < prec->cProps; i++)
		FreeProp(&prec->rgProps[i]);
	free(prec->rgProps);
}

static void FreeVolume(VOLUME *pvol)
{
	DWORD iDb, iRec;
	if (!pvol)
		return;
	for (iDb = 0; iDb < pvol->cDbases; iDb++) {
		for (iRec = 0; iRec < pvol->rgDbases[iDb].cRecords; iRec++)
			FreeRecord(&pvol->rgDbases[iDb].rgRecords[iRec]);
		free(pvol->rgDbases[iDb].rgRecords);
	}
	free(pvol->rgDbases);
	free(pvol->pszFile);
	free(pvol);
}

static VOLUME *NewVolume(const char *pszFile)
{
	VOLUME *pvol = calloc(1, sizeof(VOLUME));
	pvol->pszFile = strdup(pszFile);
	pvol->oidNext = 1;
	return pvol;
}

/* the volume file: magic, next oid, databases; each with its records; each with its properties */
static BOOL SaveVolume(VOLUME *pvol)
{
	FILE *pf = fopen(pvol->pszFile, "wb");
	DWORD iDb, iRec, cb;
	WORD iProp;
	if (!pf)
		return FALSE;
	fwrite(VOLUME_MAGIC, 8, 1, pf);
	fwrite(&pvol->oidNext, sizeof(CEOID), 1, pf);
	fwrite(&pvol->cDbases, sizeof(DWORD), 1, pf);
	for (iDb = 0; iDb < pvol->cDbases; iDb++) {
		DBASE *pdb = &pvol->rgDbases[iDb];
		fwrite(&pdb->oid, sizeof(CEOID), 1, pf);
		fwrite(&pdb->info, sizeof(CEDBASEINFO), 1, pf);
		fwrite(&pdb->cRecords, sizeof(DWORD), 1, pf);
		for (iRec = 0; iRec < pdb->cRecords; iRec++) {
			RECORD *prec = &pdb->rgRecords[iRec];
			fwrite(&prec->oid, sizeof(CEOID), 1, pf);
			fwrite(&prec->cProps, sizeof(WORD), 1, pf);
			for (iProp = 0; iProp < prec->cProps; iProp++) {
				CEPROPVAL *pprop = &prec->rgProps[iProp];
				LPBYTE *ppb = DataPtr(pprop);
				fwrite(pprop, 8, 1, pf);
				if (ppb) {
					cb = DataSize(pprop);
					fwrite(&cb, sizeof(DWORD), 1, pf);
					fwrite(*ppb, 1, cb, pf);
				}
				else
					fwrite(&pprop->val, 8, 1, pf);
			}
		}
	}
	return fclose(pf) == 0;
}

static BOOL ReadBytes(FILE *pf, void *pv, DWORD cb)
{
	return fread(pv, 1, cb, pf) == cb;
}

static VOLUME *LoadVolume(const char *pszFile)
{
	FILE *pf = fopen(pszFile, "rb");
	VOLUME *pvol;
	char szMagic[8];
	DWORD iDb, iRec, cb;
	WORD iProp;
	BOOL fOk;
	if (!pf) {
		errno = ERROR_FILE_NOT_FOUND;
		return NULL;
	}
	pvol = NewVolume(pszFile);
	fOk = ReadBytes(pf, szMagic, 8) && memcmp(szMagic, VOLUME_MAGIC, 8) == 0
		&& ReadBytes(pf, &pvol->oidNext, sizeof(CEOID)) && ReadBytes(pf, &pvol->cDbases, sizeof(DWORD));
	if (fOk)
		pvol->rgDbases = calloc(pvol->cDbases + 1, sizeof(DBASE));
	else
		pvol->cDbases = 0;
	for (iDb = 0; fOk && iDb < pvol->cDbases; iDb++) {
		DBASE *pdb = &pvol->rgDbases[iDb];
		fOk = ReadBytes(pf, &pdb->oid, sizeof(CEOID)) && ReadBytes(pf, &pdb->info, sizeof(CEDBASEINFO))
			&& ReadBytes(pf, &pdb->cRecords, sizeof(DWORD));
		pdb->rgRecords = calloc(fOk ? pdb->cRecords + 1 : 1, sizeof(RECORD));
		for (iRec = 0; fOk && iRec < pdb->cRecords; iRec++) {
			RECORD *prec = &pdb->rgRecords[iRec];
			fOk = ReadBytes(pf, &prec->oid, sizeof(CEOID)) && ReadBytes(pf, &prec->cProps, sizeof(WORD));
			prec->rgProps = calloc(fOk ? prec->cProps + 1 : 1, sizeof(CEPROPVAL));
			for (iProp = 0; fOk && iProp < prec->cProps; iProp++) {
				CEPROPVAL *pprop = &prec->rgProps[iProp];
				LPBYTE *ppb;
				fOk = ReadBytes(pf, pprop, 8);
				if (fOk && (ppb = DataPtr(pprop)) != NULL) {
					fOk = ReadBytes(pf, &cb, sizeof(DWORD));
					*ppb = calloc(1, fOk ? cb + 1 : 1);
					fOk = fOk && ReadBytes(pf, *ppb, cb);
					if (TypeFromPropID(pprop->propid) == CEVT_BLOB)
						pprop->val.blob.dwCount = cb;
				}
				else if (fOk)
					fOk = ReadBytes(pf, &pprop->val, 8);
			}
		}
	}
	fclose(pf);
	if (!fOk) {
		FreeVolume(pvol);
		errno = ERROR_INVALID_DATA;
		return NULL;
	}
	return pvol;
}

/* a database by its oid, or by its name where oid is 0 */
static DBASE *FindDbase(VOLUME *pvol, CEOID oid, const WCHAR *lpszName)
{
	DWORD iDb, ich;
	for (iDb = 0; iDb < pvol->cDbases; iDb++) {
		DBASE *pdb = &pvol->rgDbases[iDb];
		if (oid != 0) {
			if (pdb->oid == oid)
				return pdb;
			continue;
		}
		for (ich = 0; ich < CEDB_MAXDBASENAMELEN && pdb->info.szDbaseName[ich] == lpszName[ich]; ich++)
			if (lpszName[ich] == 0)
				return pdb;
		if (ich == CEDB_MAXDBASENAMELEN)
			return pdb;
	}
	errno = ERROR_FILE_NOT_FOUND;
	return NULL;
}

static CEOID CreateDbase(VOLUME *pvol, const CEDBASEINFO *pInfo)
{
	DBASE *pdb;
	if (FindDbase(pvol, 0, pInfo->szDbaseName)) {
		errno = ERROR_DUP_NAME;
		return 0;
	}
	pvol->rgDbases = realloc(pvol->rgDbases, (pvol->cDbases + 1) * sizeof(DBASE));
	pdb = &pvol->rgDbases[pvol->cDbases++];
	memset(pdb, 0, sizeof(DBASE));
	pdb->oid = pvol->oidNext++;
	pdb->info = *pInfo;
	pdb->info.wNumRecords = 0;
	return SaveVolume(pvol) ? pdb->oid : 0;
}

static VOLUME *SystemVolume(void)
{
	static const char szContacts[] = "Contacts Database";
	const char *pszFile = getenv("CEDB_SYSTEM_VOLUME");
	CEDBASEINFO info;
	DWORD ich;

	if (!pszFile || !*pszFile)
		pszFile = "system.cevol";
	if (s_pvolSystem && strcmp(s_pvolSystem->pszFile, pszFile) == 0)
		return s_pvolSystem;
	FreeVolume(s_pvolSystem);
	s_pvolSystem = LoadVolume(pszFile);
	if (!s_pvolSystem && errno == ERROR_FILE_NOT_FOUND) {
		s_pvolSystem = NewVolume(pszFile);
		memset(&info, 0, sizeof(info));
		info.dwFlags = 0x17;	/* name, type, sort order and flags are valid */
		for (ich = 0; szContacts[ich]; ich++)
			info.szDbaseName[ich] = szContacts[ich];
		info.wNumSortOrder = 1;
		info.rgSortSpecs[0].propid = 0x4013001F;
		CreateDbase(s_pvolSystem, &info);
	}
	return s_pvolSystem;
}

static VOLUME *FindVolume(PCEGUID pceguid)
{
	static const CEGUID guidSystem;
	DWORD i;
	if (memcmp(pceguid, &guidSystem, sizeof(CEGUID)) == 0)
		return SystemVolume();
	for (i = 0; i < s_cMounted; i++)
		if (memcmp(pceguid, &s_rgpvolMounted[i]->guid, sizeof(CEGUID)) == 0)
			return s_rgpvolMounted[i];
	errno = ERROR_INVALID_PARAMETER;
	return NULL;
}

static DBHANDLE *LookupHandle(HANDLE hObject)
{
	intptr_t i = (intptr_t)hObject - 1;
	if (i < 0 || i >= (intptr_t)s_cHandles || !s_rgHandles[i].fOpen) {
		errno = ERROR_INVALID_HANDLE;
		return NULL;
	}
	return &s_rgHandles[i];
}

/* an open database handle with its volume and database */
static DBHANDLE *GetDbase(HANDLE hDbase, VOLUME **ppvol, DBASE **ppdb)
{
	DBHANDLE *phdl = LookupHandle(hDbase);
	*ppvol = phdl ? FindVolume(&phdl->guid) : NULL;
	*ppdb = *ppvol ? FindDbase(*ppvol, phdl->oidDbase, NULL) : NULL;
	return *ppdb ? phdl : NULL;
}

static RECORD *FindRecord(DBASE *pdb, CEOID oid)
{
	DWORD i;
	for (i = 0; i < pdb->cRecords; i++)
		if (pdb->rgRecords[i].oid == oid)
			return &pdb->rgRecords[i];
	errno = ERROR_INVALID_PARAMETER;
	return NULL;
}

static CEPROPVAL *FindProp(const RECORD *prec, CEPROPID propid)
{
	WORD i;
	for (i = 0; i < prec->cProps; i++)
		if (prec->rgProps[i].propid == propid)
			return &prec->rgProps[i];
	return NULL;
}

#define CMP(a, b)	(((a) > (b)) - ((a) < (b)))

/* two values of one property id: strings as text, blobs by their bytes, the rest as numbers */
static int CompareValues(const CEPROPVAL *p1, const CEPROPVAL *p2)
{
	DWORD i;
	int n;
	switch (TypeFromPropID(p1->propid)) {
	case CEVT_I2:
		return CMP(p1->val.iVal, p2->val.iVal);
	case CEVT_UI2:
		return CMP(p1->val.uiVal, p2->val.uiVal);
	case CEVT_I4:
		return CMP(p1->val.lVal, p2->val.lVal);
	case CEVT_UI4:
		return CMP(p1->val.ulVal, p2->val.ulVal);
	case CEVT_BOOL:
		return CMP(p1->val.boolVal, p2->val.boolVal);
	case CEVT_R8:
		return CMP(p1->val.dblVal, p2->val.dblVal);
	case CEVT_FILETIME:
		n = CMP(p1->val.filetime.dwHighDateTime, p2->val.filetime.dwHighDateTime);
		return n ? n : CMP(p1->val.filetime.dwLowDateTime, p2->val.filetime.dwLowDateTime);
	case CEVT_LPWSTR:
		for (i = 0; p1->val.lpwstr[i] && p1->val.lpwstr[i] == p2->val.lpwstr[i]; i++)
			;
		return CMP(p1->val.lpwstr[i], p2->val.lpwstr[i]);
	case CEVT_BLOB:
		n = memcmp(p1->val.blob.lpb, p2->val.blob.lpb,
			p1->val.blob.dwCount < p2->val.blob.dwCount ? p1->val.blob.dwCount : p2->val.blob.dwCount);
		return n ? n : CMP(p1->val.blob.dwCount, p2->val.blob.dwCount);
	}
	return 0;
}

static int CompareRecords(const void *pv1, const void *pv2)
{
	const RECORD *prec1 = *(RECORD * const *)pv1;
	const RECORD *prec2 = *(RECORD * const *)pv2;
	const CEPROPVAL *p1 = FindProp(prec1, s_propidSort);
	const CEPROPVAL *p2 = FindProp(prec2, s_propidSort);
	/* those without the property go last; equals keep the order of creation */
	int n = (p1 && p2) ? CompareValues(p1, p2) : !p1 - !p2;
	return n ? n : CMP(prec1, prec2);
}

/* the record at iRecord in the handle's order, NULL out of range */
static RECORD *RecordAt(DBHANDLE *phdl, DBASE *pdb, LONG iRecord)
{
	RECORD **rgprec, *prec;
	DWORD i;
	if (iRecord < 0 || (DWORD)iRecord >= pdb->cRecords) {
		errno = ERROR_NO_MORE_ITEMS;
		return NULL;
	}
	rgprec = malloc(pdb->cRecords * sizeof(RECORD *));
	for (i = 0; i < pdb->cRecords; i++)
		rgprec[i] = &pdb->rgRecords[i];
	if (phdl->propid != 0) {
		s_propidSort = phdl->propid;
		qsort(rgprec, pdb->cRecords, sizeof(RECORD *), CompareRecords);
	}
	prec = rgprec[iRecord];
	free(rgprec);
	return prec;
}

static char *NarrowPath(const WCHAR *lpsz)
{
	size_t cbIn = StrLen(lpsz) * sizeof(WCHAR);
	size_t cbOut = cbIn * 2;
	char *pszPath = calloc(1, cbOut + 1);
	char *pIn = (char *)lpsz, *pOut = pszPath;
	iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
	iconv(cd, &pIn, &cbIn, &pOut, &cbOut);
	iconv_close(cd);
	return pszPath;
}

HLOCAL LocalAlloc(UINT uFlags, UINT uBytes)
{
	return (uFlags & LMEM_ZEROINIT) ? calloc(1, uBytes + 1) : malloc(uBytes + 1);
}

HLOCAL LocalFree(HLOCAL hMem)
{
	free(hMem);
	return NULL;
}

BOOL CloseHandle(HANDLE hObject)
{
	DBHANDLE *phdl = LookupHandle(hObject);
	if (!phdl)
		return FALSE;
	phdl->fOpen = FALSE;
	return TRUE;
}

BOOL CeMountDBVol(PCEGUID pceguid, LPWSTR lpszDBVol, DWORD dwFlags)
{
	char *pszFile = NarrowPath(lpszDBVol);
	BOOL fExists = access(pszFile, F_OK) == 0;
	VOLUME *pvol = NULL;

	switch (dwFlags) {
	case CREATE_NEW:
		if (fExists)
			errno = ERROR_FILE_EXISTS;
		else
			pvol = NewVolume(pszFile);
		break;
	case CREATE_ALWAYS:
		pvol = NewVolume(pszFile);
		break;
	case OPEN_EXISTING:
		pvol = LoadVolume(pszFile);
		break;
	case OPEN_ALWAYS:
		pvol = fExists ? LoadVolume(pszFile) : NewVolume(pszFile);
		break;
	case TRUNCATE_EXISTING:
		if (fExists)
			pvol = NewVolume(pszFile);
		else
			errno = ERROR_FILE_NOT_FOUND;
		break;
	default:
		errno = ERROR_INVALID_PARAMETER;
	}
	free(pszFile);
	if (!pvol || !SaveVolume(pvol)) {
		FreeVolume(pvol);
		return FALSE;
	}
	pvol->guid.Data1 = ++s_dwLastGuid;
	s_rgpvolMounted = realloc(s_rgpvolMounted, (s_cMounted + 1) * sizeof(VOLUME *));
	s_rgpvolMounted[s_cMounted++] = pvol;
	*pceguid = pvol->guid;
	return TRUE;
}

BOOL CeUnmountDBVol(PCEGUID pceguid)
{
	DWORD i;
	for (i = 0; i < s_cMounted; i++) {
		VOLUME *pvol = s_rgpvolMounted[i];
		if (memcmp(pceguid, &pvol->guid, sizeof(CEGUID)) == 0) {
			BOOL fSaved = SaveVolume(pvol);
			FreeVolume(pvol);
			s_rgpvolMounted[i] = s_rgpvolMounted[--s_cMounted];
			return fSaved;
		}
	}
	errno = ERROR_INVALID_PARAMETER;
	return FALSE;
}

BOOL CeOidGetInfoEx(PCEGUID pceguid, CEOID oid, CEOIDINFO *oidInfo)
{
	VOLUME *pvol = FindVolume(pceguid);
	DBASE *pdb = (pvol && oid != 0) ? FindDbase(pvol, oid, NULL) : NULL;
	if (!pdb) {
		errno = ERROR_INVALID_PARAMETER;
		return FALSE;
	}
	oidInfo->wObjType = OBJTYPE_DATABASE;
	oidInfo->infDatabase = pdb->info;
	oidInfo->infDatabase.wNumRecords = (WORD)pdb->cRecords;
	return TRUE;
}

CEOID CeCreateDatabaseEx(PCEGUID pceguid, CEDBASEINFO *pInfo)
{
	VOLUME *pvol = FindVolume(pceguid);
	return pvol ? CreateDbase(pvol, pInfo) : 0;
}

HANDLE CeOpenDatabaseEx(PCEGUID pceguid, CEOID *poid, LPWSTR lpszName, CEPROPID propid, DWORD dwFlags, void *pRequest)
{
	VOLUME *pvol = FindVolume(pceguid);
	DBASE *pdb = pvol ? FindDbase(pvol, *poid, lpszName) : NULL;
	DWORD i;
	if (!pdb)
		return INVALID_HANDLE_VALUE;
	*poid = pdb->oid;
	for (i = 0; i < s_cHandles && s_rgHandles[i].fOpen; i++)
		;
	if (i == s_cHandles)
		s_rgHandles = realloc(s_rgHandles, ++s_cHandles * sizeof(DBHANDLE));
	s_rgHandles[i].fOpen = TRUE;
	s_rgHandles[i].guid = *pceguid;
	s_rgHandles[i].oidDbase = pdb->oid;
	s_rgHandles[i].propid = propid;
	s_rgHandles[i].dwFlags = dwFlags;
	s_rgHandles[i].iCurrent = 0;
	return (HANDLE)(intptr_t)(i + 1);
}

CEOID CeSeekDatabase(HANDLE hDatabase, DWORD dwSeekType, DWORD dwValue, LPDWORD lpdwIndex)
{
	VOLUME *pvol;
	DBASE *pdb;
	DBHANDLE *phdl = GetDbase(hDatabase, &pvol, &pdb);
	RECORD *prec;
	if (!phdl)
		return 0;
	switch (dwSeekType) {
	case CEDB_SEEK_BEGINNING:
		phdl->iCurrent = (LONG)dwValue;
		break;
	case CEDB_SEEK_CURRENT:
		phdl->iCurrent += (LONG)dwValue;
		break;
	case CEDB_SEEK_END:
		phdl->iCurrent = (LONG)pdb->cRecords - 1 - (LONG)dwValue;
		break;
	default:
		errno = ERROR_INVALID_PARAMETER;
		return 0;
	}
	prec = RecordAt(phdl, pdb, phdl->iCurrent);
	if (!prec)
		return 0;
	*lpdwIndex = (DWORD)phdl->iCurrent;
	return prec->oid;
}

BOOL CeDeleteRecord(HANDLE hDatabase, CEOID oidRecord)
{
	VOLUME *pvol;
	DBASE *pdb;
	RECORD *prec = GetDbase(hDatabase, &pvol, &pdb) ? FindRecord(pdb, oidRecord) : NULL;
	if (!prec)
		return FALSE;
	FreeRecord(prec);
	pdb->cRecords--;
	memmove(prec, prec + 1, (&pdb->rgRecords[pdb->cRecords] - prec) * sizeof(RECORD));
	return SaveVolume(pvol);
}

/* reads all the current record's properties (rgPropID is not looked at) into one buffer: the
   CEPROPVAL array, then the strings and blobs that it points at */
CEOID CeReadRecordPropsEx(HANDLE hDbase, DWORD dwFlags, LPWORD lpcPropID, CEPROPID *rgPropID, LPBYTE *lplpBuffer, LPDWORD lpcbBuffer, HANDLE hHeap)
{
	VOLUME *pvol;
	DBASE *pdb;
	DBHANDLE *phdl = GetDbase(hDbase, &pvol, &pdb);
	RECORD *prec = phdl ? RecordAt(phdl, pdb, phdl->iCurrent) : NULL;
	LPBYTE pbData;
	DWORD cb, i;
	if (!prec)
		return 0;
	cb = prec->cProps * sizeof(CEPROPVAL);
	for (i = 0; i < prec->cProps; i++)
		cb += (DataSize(&prec->rgProps[i]) + 7) & ~7;
	if (!*lplpBuffer || *lpcbBuffer < cb) {
		if (!(dwFlags & CEDB_ALLOWREALLOC)) {
			errno = ERROR_INSUFFICIENT_BUFFER;
			return 0;
		}
		LocalFree(*lplpBuffer);
		*lplpBuffer = LocalAlloc(LPTR, cb);
	}
	pbData = *lplpBuffer + prec->cProps * sizeof(CEPROPVAL);
	for (i = 0; i < prec->cProps; i++) {
		CopyProp((CEPROPVAL *)*lplpBuffer + i, &prec->rgProps[i], pbData);
		pbData += (DataSize(&prec->rgProps[i]) + 7) & ~7;
	}
	*lpcPropID = prec->cProps;
	*lpcbBuffer = cb;
	if (phdl->dwFlags & CEDB_AUTOINCREMENT)
		phdl->iCurrent++;
	return prec->oid;
}

/* oidRecord 0 adds a record; else the given properties are set and the others kept */
CEOID CeWriteRecordProps(HANDLE hDbase, CEOID oidRecord, WORD cPropID, CEPROPVAL *rgPropVal)
{
	VOLUME *pvol;
	DBASE *pdb;
	RECORD *prec;
	CEPROPVAL *pprop;
	WORD i;
	if (!GetDbase(hDbase, &pvol, &pdb))
		return 0;
	if (oidRecord == 0) {
		pdb->rgRecords = realloc(pdb->rgRecords, (pdb->cRecords + 1) * sizeof(RECORD));
		prec = &pdb->rgRecords[pdb->cRecords++];
		memset(prec, 0, sizeof(RECORD));
		prec->oid = pvol->oidNext++;
	}
	else if (!(prec = FindRecord(pdb, oidRecord)))
		return 0;
	for (i = 0; i < cPropID; i++) {
		pprop = FindProp(prec, rgPropVal[i].propid);
		if (pprop)
			FreeProp(pprop);
		else {
			prec->rgProps = realloc(prec->rgProps, (prec->cProps + 1) * sizeof(CEPROPVAL));
			pprop = &prec->rgProps[prec->cProps++];
		}
		CopyProp(pprop, &rgPropVal[i], NULL);
	}
	return SaveVolume(pvol) ? prec->oid : 0;
}
