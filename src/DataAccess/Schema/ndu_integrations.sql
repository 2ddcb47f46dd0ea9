-- ndu_integrations.ngdb: the programs that use the library (Api.StoreAppFolder). The u2 run
-- counter table is created by the library itself.
CREATE TABLE applicationpaths (applicationname TEXT NOT NULL, applicationpath TEXT NOT NULL, installed INTEGER,
	pluginversion TEXT, statusmsg TEXT, lastfound REAL, PRIMARY KEY (applicationname, applicationpath));
