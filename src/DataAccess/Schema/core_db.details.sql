-- core_<db>.ngdb: security and futures details (DBBase.Details.cs).
CREATE TABLE exchange (exchangeid INTEGER PRIMARY KEY, exchangename TEXT NOT NULL, exchangenamefull TEXT NOT NULL);
-- One row per asset that has details; a NULL column is a value the asset lacks. summarylastupdate: yyyy-MM-dd.
CREATE TABLE assetdetail (assetid INTEGER PRIMARY KEY, exchangeid INTEGER, currency TEXT, reportingcurrency TEXT,
	listingtype TEXT, equitytype TEXT, website TEXT, domicile TEXT, businesssummary TEXT, financialsummary TEXT,
	summarylastupdate TEXT);
-- The futures market of a contract is the one of its issuer (issuerfuturesdetail). symbol is unique.
ALTER TABLE futuresmarket ADD COLUMN symbol TEXT;
ALTER TABLE futuresmarket ADD COLUMN name TEXT;
ALTER TABLE futuresmarket ADD COLUMN lowestticksize REAL;
ALTER TABLE futuresmarket ADD COLUMN pointvalue REAL;
ALTER TABLE futuresmarket ADD COLUMN margin REAL;
-- A trading session of a market (e.g. day, electronic, combined); its contracts name it.
CREATE TABLE futuressession (sessionsymbol TEXT PRIMARY KEY, sessionname TEXT NOT NULL, sessiontype TEXT NOT NULL);
-- Dates as yyyyMMdd, NULL for none. priordayfnd: the first notice date the previous update held.
CREATE TABLE futurescontract (assetid INTEGER PRIMARY KEY, sessionsymbol TEXT, firstnoticedate INTEGER,
	priordayfnd INTEGER);
