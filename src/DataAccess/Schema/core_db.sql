-- core_<db>.ngdb, one per database. Other areas add their tables in core_db.<area>.sql.
-- asset: one row per security; statuscode >= 100 means delisted; pcode holds the product bits
-- (LastUpdates); basetype and subtype1-3 are assettype ids of core.ngdb.
CREATE TABLE asset (assetid INTEGER PRIMARY KEY, symbol TEXT NOT NULL, name TEXT NOT NULL, shortname TEXT NOT NULL,
	pcode INTEGER NOT NULL, issuerid INTEGER NOT NULL, statuscode INTEGER NOT NULL DEFAULT 0,
	basetype INTEGER NOT NULL DEFAULT 0, subtype1 INTEGER NOT NULL DEFAULT 0, subtype2 INTEGER NOT NULL DEFAULT 0,
	subtype3 INTEGER NOT NULL DEFAULT 0);
CREATE INDEX asset_symbol ON asset (symbol);
-- fractiondisplayid: the fraction base of the price display (e.g. 32), 0 for decimals.
CREATE TABLE futuresmarket (futuresmarketid INTEGER PRIMARY KEY, fractiondisplayid INTEGER NOT NULL, ticksize REAL NOT NULL);
-- The futures market of an issuer (the contracts of one market share an issuer).
CREATE TABLE issuerfuturesdetail (issuerid INTEGER PRIMARY KEY, futuresmarketid INTEGER NOT NULL);
