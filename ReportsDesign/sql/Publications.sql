-- PluginsDBPublicationManager and ReferencesDBPublicationManager: stored publications and the one row naming the current ones.
CREATE TABLE tbCurrentPublicationIds (
	flPluginsPublicationId int NULL,
	flReferencesPublicationId int NULL
);
INSERT INTO tbCurrentPublicationIds (flPluginsPublicationId, flReferencesPublicationId) VALUES (NULL, NULL);
CREATE TABLE tbPluginsPublications (
	flId int NOT NULL PRIMARY KEY,
	flPluginsPublicationInfo varbinary(max) NOT NULL,
	flPluginsPublicationContent varbinary(max) NOT NULL
);
CREATE TABLE tbPluginsInstallPackets (
	flPluginsPublicationId int NOT NULL,
	flPluginId nvarchar(255) NOT NULL,
	flPluginInstallPacket varbinary(max) NOT NULL,
	PRIMARY KEY (flPluginsPublicationId, flPluginId)
);
CREATE TABLE tbReferencesPublications (
	flId int NOT NULL PRIMARY KEY,
	flReferencesInfo varbinary(max) NOT NULL,
	flReferencesPacket varbinary(max) NOT NULL
);
