-- Classification, fundamentals and index membership of the stock databases' assets; the industry
-- index map of the index database (IndicesUS). Dates are yyyyMMdd integers.
-- scheme: a ClassificationScheme name; code: ICB 8 digits, GICS 10 (core.ngdb's 8-digit gics code
-- followed by 00: its first 2, 4, 6, 8 digits are the gics codes of levels 1 to 4).
CREATE TABLE classification (assetid INTEGER NOT NULL, scheme TEXT NOT NULL, code TEXT NOT NULL, PRIMARY KEY (assetid, scheme));
-- One dated value of a named field (e.g. EPS); the latest date is the current value.
CREATE TABLE fundamentals (assetid INTEGER NOT NULL, field TEXT NOT NULL COLLATE NOCASE, value REAL NOT NULL,
	date INTEGER NOT NULL, PRIMARY KEY (assetid, field, date));
-- A period of membership, first to last day (todate 0: still a member); indexname as Api's index
-- name lists (SP500, ...) or the status series MajorExchange and BlankCheckCompany.
CREATE TABLE indexmember (assetid INTEGER NOT NULL, indexname TEXT NOT NULL COLLATE NOCASE, fromdate INTEGER NOT NULL,
	todate INTEGER NOT NULL DEFAULT 0);
CREATE INDEX indexmember_asset ON indexmember (assetid, indexname);
-- The industry index (assetid) of an index family (Api's number: 1 $SPX, 2 $SP1500, 3 $XJO, 4 $XKO,
-- 9 $SPTSX), ttntrsuffix (1: the select/capped variant), scheme, level and cut code, per flavour
-- (ttntr 1 price, 2 total return).
CREATE TABLE industryindex (family INTEGER NOT NULL, ttntrsuffix INTEGER NOT NULL DEFAULT 0, scheme TEXT NOT NULL,
	level INTEGER NOT NULL, code TEXT NOT NULL, ttntr INTEGER NOT NULL, assetid INTEGER NOT NULL);
