-- core.ngdb: the nav tree and its filters, predefined watchlists, GICS, asset and dilution types.
-- The columns are those the library's own queries read (by ordinal); the updater fills the rows.
CREATE TABLE navtree (navid INTEGER PRIMARY KEY, description TEXT, dbs TEXT, parentnavid INTEGER NOT NULL DEFAULT 0,
	tables TEXT, tableswhere TEXT, subsetspresent INTEGER NOT NULL DEFAULT 0, printorder INTEGER NOT NULL DEFAULT 0,
	pcode INTEGER NOT NULL, recordstatus INTEGER NOT NULL DEFAULT 1);
CREATE TABLE navtreefilter (filterid INTEGER PRIMARY KEY, filtergroupid INTEGER NOT NULL, filterdependency TEXT,
	filtername TEXT, description TEXT, tables TEXT, joinwhere TEXT, filterwhere TEXT, printorder INTEGER NOT NULL DEFAULT 0,
	navids TEXT, filtergroupdependency TEXT, pcode INTEGER NOT NULL, recordstatus INTEGER NOT NULL DEFAULT 1);
CREATE TABLE navtreefiltergroup (filtergroupid INTEGER PRIMARY KEY, filtergroupname TEXT, filtergrouptype TEXT,
	filterdependency TEXT NOT NULL DEFAULT '', tabgroup TEXT, tabgroupid INTEGER NOT NULL DEFAULT 0,
	defaultfilterid INTEGER NOT NULL DEFAULT 0, navids TEXT NOT NULL DEFAULT '', printorder INTEGER NOT NULL DEFAULT 0,
	pcode INTEGER NOT NULL, recordstatus INTEGER NOT NULL DEFAULT 1);
CREATE TABLE navtreetabgroup (tabgroupid INTEGER PRIMARY KEY, tabgroupname TEXT, printorder INTEGER NOT NULL DEFAULT 0,
	recordstatus INTEGER NOT NULL DEFAULT 1);
-- clientdbs: one Database name.
CREATE TABLE predefinedwatchlists (description TEXT NOT NULL, navid INTEGER NOT NULL, clientdbs TEXT NOT NULL,
	pcode INTEGER NOT NULL, recordstatus INTEGER NOT NULL DEFAULT 1);
-- prefix: the code of the parent level (0 at level 1).
CREATE TABLE gics (gicscode INTEGER PRIMARY KEY, prefix INTEGER NOT NULL, level INTEGER NOT NULL, description TEXT,
	definition TEXT, active INTEGER NOT NULL DEFAULT 1, recordstatus INTEGER NOT NULL DEFAULT 1);
CREATE TABLE assettype (assettypeid INTEGER PRIMARY KEY, assettypename TEXT, assetgroup TEXT,
	recordstatus INTEGER NOT NULL DEFAULT 1);
CREATE TABLE dilutiontype (diltypeid INTEGER PRIMARY KEY, diltypedesc TEXT, recordstatus INTEGER NOT NULL DEFAULT 1);
