-- DataBaseDataManager: a report's streams (table name given to its constructor) and its child data managers.
CREATE TABLE tbReportStreams (
	flReportId int NOT NULL,
	flDataManagerId int NOT NULL,
	flStreamId nvarchar(255) NOT NULL,
	flStreamData varbinary(max) NOT NULL,
	PRIMARY KEY (flReportId, flDataManagerId, flStreamId)
);
CREATE TABLE tbChildDataManagers (
	flId int NOT NULL PRIMARY KEY,
	flReportId int NOT NULL,
	flParentId int NOT NULL,
	flIdentifier nvarchar(255) NOT NULL
);
