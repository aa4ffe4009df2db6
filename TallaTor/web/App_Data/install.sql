-- Run once on a new database; the site's SQL upgrade (App_Data/VersionSQL) creates the rest.
CREATE TABLE [XY_Version]([value] BIGINT NOT NULL);
