/*
 * CeDbNet: the CeDb library's native helper. Converts between CeDbRecord's record buffer and the
 * operating system's CEPROPVAL arrays.
 *
 * The record buffer holds one 16-byte header per property, then each value's bytes padded to 4.
 * Header: property id at 0, length and flags words at 4, value from 8. Strings: data offset at 8,
 * byte size with terminator at 12; blobs: size at 8, data offset at 12; other types: the value
 * itself from 8. Offsets count from the buffer's start.
 */
#include <string.h>
#include "coredll.h"

#define PROP_HEADER_SIZE	16

static DWORD Pad4(DWORD cb)
{
	return (cb + 3) & ~3;
}

static DWORD GetDword(const BYTE *pb)
{
	DWORD dw;
	memcpy(&dw, pb, sizeof(DWORD));
	return dw;
}

static void PutDword(BYTE *pb, DWORD dw)
{
	memcpy(pb, &dw, sizeof(DWORD));
}

/* bytes of a string with its terminator, or of a blob; 0 for the types held in the header */
static DWORD DataSize(const CEPROPVAL *pprop)
{
	DWORD cch = 0;
	switch (TypeFromPropID(pprop->propid)) {
	case CEVT_LPWSTR:
		while (pprop->val.lpwstr[cch])
			cch++;
		return (cch + 1) * sizeof(WCHAR);
	case CEVT_BLOB:
		return pprop->val.blob.dwCount;
	}
	return 0;
}

/* writes the record buffer's properties to record oid, a new record where oid is 0; returns the
   record's oid, 0 on failure */
CEOID CeDbNetWriteRecord(HANDLE hDbase, CEOID oid, WORD nProps, BYTE *pPropVal)
{
	CEPROPVAL *rgProps = LocalAlloc(LPTR, nProps * sizeof(CEPROPVAL));
	WORD i;

	for (i = 0; i < nProps; i++) {
		BYTE *pHeader = pPropVal + i * PROP_HEADER_SIZE;
		CEPROPVAL *pprop = &rgProps[i];
		pprop->propid = GetDword(pHeader);
		memcpy(&pprop->wLenData, pHeader + 4, sizeof(WORD));
		memcpy(&pprop->wFlags, pHeader + 6, sizeof(WORD));
		switch (TypeFromPropID(pprop->propid)) {
		case CEVT_LPWSTR:
			pprop->val.lpwstr = (LPWSTR)(pPropVal + GetDword(pHeader + 8));
			break;
		case CEVT_BLOB:
			pprop->val.blob.dwCount = GetDword(pHeader + 8);
			pprop->val.blob.lpb = pPropVal + GetDword(pHeader + 12);
			break;
		default:
			memcpy(&pprop->val, pHeader + 8, 8);
		}
	}
	oid = CeWriteRecordProps(hDbase, oid, nProps, rgProps);
	LocalFree(rgProps);
	return oid;
}

/* reads the current record into a new record buffer (LocalAlloc'ed, for the caller to free);
   returns the record's oid, 0 where there is none */
CEOID CeDbNetReadRecord(HANDLE hDbase, int16_t *nProps, HLOCAL *pBuffer, int32_t *nSize)
{
	WORD cProps = 0;
	LPBYTE lpBuffer = NULL;
	DWORD cbBuffer = 0;
	DWORD cbSize, cbData, cb;
	BYTE *pRecord;
	CEPROPVAL *rgProps;
	WORD i;
	CEOID oid = CeReadRecordPropsEx(hDbase, CEDB_ALLOWREALLOC, &cProps, NULL, &lpBuffer, &cbBuffer, NULL);

	if (oid == 0)
		return 0;
	rgProps = (CEPROPVAL *)lpBuffer;
	cbSize = cProps * PROP_HEADER_SIZE;
	for (i = 0; i < cProps; i++)
		cbSize += Pad4(DataSize(&rgProps[i]));
	pRecord = LocalAlloc(LPTR, cbSize);
	cbData = cProps * PROP_HEADER_SIZE;
	for (i = 0; i < cProps; i++) {
		BYTE *pHeader = pRecord + i * PROP_HEADER_SIZE;
		CEPROPVAL *pprop = &rgProps[i];
		cb = DataSize(pprop);
		PutDword(pHeader, pprop->propid);
		memcpy(pHeader + 4, &pprop->wLenData, sizeof(WORD));
		memcpy(pHeader + 6, &pprop->wFlags, sizeof(WORD));
		switch (TypeFromPropID(pprop->propid)) {
		case CEVT_LPWSTR:
			PutDword(pHeader + 8, cbData);
			PutDword(pHeader + 12, cb);
			memcpy(pRecord + cbData, pprop->val.lpwstr, cb);
			break;
		case CEVT_BLOB:
			PutDword(pHeader + 8, cb);
			PutDword(pHeader + 12, cbData);
			memcpy(pRecord + cbData, pprop->val.blob.lpb, cb);
			break;
		default:
			memcpy(pHeader + 8, &pprop->val, 8);
		}
		cbData += Pad4(cb);
	}
	LocalFree(lpBuffer);
	*nProps = (int16_t)cProps;
	*pBuffer = pRecord;
	*nSize = (int32_t)cbSize;
	return oid;
}

/* copies nSize bytes of a LocalAlloc'ed block into data */
void CeDbNetLocalToArray(HLOCAL hLocal, BYTE *data, int32_t nSize)
{
	memcpy(data, hLocal, nSize);
}
