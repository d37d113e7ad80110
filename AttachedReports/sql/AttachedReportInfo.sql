-- ucAttachedReport.SaveInfoToDB: name and description of a report attached to a node of a stored report.
CREATE TABLE tbAttachedReportInfo (
	flReportId int NOT NULL,
	flNodeId nvarchar(255) NOT NULL,
	flName nvarchar(255) NOT NULL,
	flInfo nvarchar(max) NOT NULL,
	PRIMARY KEY (flReportId, flNodeId)
);
