-- core_<db>.ngdb: the GICS sub-industry (8 digits) of a security, for the nav tree's sector filters
-- (navtreefilter.tables "navtreegics s1").
CREATE TABLE navtreegics (assetid INTEGER PRIMARY KEY, gicscode INTEGER NOT NULL);
