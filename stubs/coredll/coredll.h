/*
 * Stand-in for coredll, the Windows CE operating system's library: only the types, constants and
 * calls of its object store, handles and local memory that the CeDb library and its CeDbNet
 * helper use. Strings are UTF-16, as on the device; see coredll.c.
 */
#ifndef COREDLL_H
#define COREDLL_H

#include <stdint.h>

typedef int32_t BOOL;
typedef int32_t LONG;
typedef uint32_t UINT;
typedef uint8_t BYTE, *LPBYTE;
typedef uint16_t WORD, *LPWORD;
typedef uint32_t DWORD, *LPDWORD;
typedef uint16_t WCHAR, *LPWSTR;
typedef void *HANDLE;
typedef void *HLOCAL;
typedef DWORD CEOID;
typedef DWORD CEPROPID;

#define TRUE	1
#define FALSE	0
#define INVALID_HANDLE_VALUE	((HANDLE)(intptr_t)-1)

/* LocalAlloc */
#define LMEM_FIXED		0x0000
#define LMEM_ZEROINIT	0x0040
#define LPTR			(LMEM_FIXED | LMEM_ZEROINIT)

/* CeMountDBVol, as CreateFile's dispositions */
#define CREATE_NEW			1
#define CREATE_ALWAYS		2
#define OPEN_EXISTING		3
#define OPEN_ALWAYS			4
#define TRUNCATE_EXISTING	5

/* property types, the low word of a property id */
#define CEVT_I2			2
#define CEVT_I4			3
#define CEVT_R8			5
#define CEVT_BOOL		11
#define CEVT_UI2		18
#define CEVT_UI4		19
#define CEVT_LPWSTR		31
#define CEVT_FILETIME	64
#define CEVT_BLOB		65
#define TypeFromPropID(propid)	((WORD)(propid))

#define CEDB_AUTOINCREMENT	0x00000001
#define CEDB_ALLOWREALLOC	0x00000001
#define CEDB_SEEK_BEGINNING	0x00000002
#define CEDB_SEEK_END		0x00000004
#define CEDB_SEEK_CURRENT	0x00000008
#define OBJTYPE_DATABASE	3

#define CEDB_MAXDBASENAMELEN	32
#define CEDB_MAXSORTORDER		4

typedef struct _CEGUID {
	DWORD Data1;
	DWORD Data2;
	DWORD Data3;
	DWORD Data4;
} CEGUID, *PCEGUID;

typedef struct _FILETIME {
	DWORD dwLowDateTime;
	DWORD dwHighDateTime;
} FILETIME;

typedef struct _CEBLOB {
	DWORD dwCount;
	LPBYTE lpb;
} CEBLOB;

typedef union _CEVALUNION {
	int16_t iVal;
	uint16_t uiVal;
	LONG lVal;
	DWORD ulVal;
	FILETIME filetime;
	LPWSTR lpwstr;
	CEBLOB blob;
	BOOL boolVal;
	double dblVal;
} CEVALUNION;

typedef struct _CEPROPVAL {
	CEPROPID propid;
	WORD wLenData;
	WORD wFlags;
	CEVALUNION val;
} CEPROPVAL;

typedef struct _SORTORDERSPEC {
	CEPROPID propid;
	DWORD dwFlags;
} SORTORDERSPEC;

typedef struct _CEDBASEINFO {
	DWORD dwFlags;
	WCHAR szDbaseName[CEDB_MAXDBASENAMELEN];
	DWORD dwDbaseType;
	WORD wNumRecords;
	WORD wNumSortOrder;
	DWORD dwSize;
	FILETIME ftLastModified;
	SORTORDERSPEC rgSortSpecs[CEDB_MAXSORTORDER];
} CEDBASEINFO;

/* of the object kinds, only the database is asked for */
typedef struct _CEOIDINFO {
	WORD wObjType;
	WORD wPad;
	CEDBASEINFO infDatabase;
} CEOIDINFO;

HLOCAL LocalAlloc(UINT uFlags, UINT uBytes);
HLOCAL LocalFree(HLOCAL hMem);
BOOL CloseHandle(HANDLE hObject);
BOOL CeMountDBVol(PCEGUID pceguid, LPWSTR lpszDBVol, DWORD dwFlags);
BOOL CeUnmountDBVol(PCEGUID pceguid);
BOOL CeOidGetInfoEx(PCEGUID pceguid, CEOID oid, CEOIDINFO *oidInfo);
CEOID CeCreateDatabaseEx(PCEGUID pceguid, CEDBASEINFO *pInfo);
HANDLE CeOpenDatabaseEx(PCEGUID pceguid, CEOID *poid, LPWSTR lpszName, CEPROPID propid, DWORD dwFlags, void *pRequest);
CEOID CeSeekDatabase(HANDLE hDatabase, DWORD dwSeekType, DWORD dwValue, LPDWORD lpdwIndex);
BOOL CeDeleteRecord(HANDLE hDatabase, CEOID oidRecord);
CEOID CeReadRecordPropsEx(HANDLE hDbase, DWORD dwFlags, LPWORD lpcPropID, CEPROPID *rgPropID, LPBYTE *lplpBuffer, LPDWORD lpcbBuffer, HANDLE hHeap);
CEOID CeWriteRecordProps(HANDLE hDbase, CEOID oidRecord, WORD cPropID, CEPROPVAL *rgPropVal);

#endif
