-- MariaDB schema of the ZenlaVik tables, in its plainest working form.
-- Load it with:  mysql -u <user> -p <database> < 006_ZenlaVikTables/sql/mariadb.sql

CREATE TABLE IF NOT EXISTS tblEmployees (
  ID VARCHAR(15) NOT NULL,
  Shortcut VARCHAR(10) NULL,
  Surname VARCHAR(50) NULL,
  Forename VARCHAR(50) NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblConstants (
  `Grouping` VARCHAR(30) NOT NULL,
  Nr INT NOT NULL,
  Lettering VARCHAR(255) NULL,
  PRIMARY KEY (`Grouping`, Nr)
);

CREATE TABLE IF NOT EXISTS tblFileAttachments (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  SourceTable VARCHAR(50) NULL,
  SourceField VARCHAR(50) NULL,
  SourceId VARCHAR(100) NULL,
  FilePath VARCHAR(255) NULL,
  FileName VARCHAR(255) NULL,
  Details LONGTEXT NULL,
  FreeField1 VARCHAR(255) NULL,
  FreeField2 VARCHAR(255) NULL,
  FreeField3 VARCHAR(255) NULL,
  FreeField4 VARCHAR(255) NULL,
  FreeField5 VARCHAR(255) NULL,
  UserCreated VARCHAR(15) NULL,
  DateCreated DATETIME NULL,
  Version INT NULL DEFAULT 0,
  IdState INT NULL DEFAULT 0,
  LockedUser VARCHAR(15) NULL,
  LockID VARCHAR(50) NULL,
  PRIMARY KEY (IdAuto)
);
