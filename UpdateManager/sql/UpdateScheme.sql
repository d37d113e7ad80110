-- DataBaseUpdateWorker: an application's update version and its files (flHash is the file's CRC32 + 1).
CREATE TABLE tbUpdate (
	flID int NOT NULL PRIMARY KEY,
	flApplication nvarchar(255) NOT NULL,
	flVersion nvarchar(50) NULL
);
CREATE TABLE tbUpdateFiles (
	flID int NOT NULL PRIMARY KEY,
	flUpdateID int NOT NULL,
	flFileName nvarchar(255) NOT NULL,
	flPath nvarchar(255) NULL,
	flHash bigint NOT NULL,
	flFile varbinary(max) NULL
);
