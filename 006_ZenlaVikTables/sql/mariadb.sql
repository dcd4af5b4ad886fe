-- MariaDB schema of the ZenlaVik tables, in its plainest working form.
-- Load it with:  mysql -u <user> -p <database> < 006_ZenlaVikTables/sql/mariadb.sql

CREATE TABLE IF NOT EXISTS tblEmployees (
  ID VARCHAR(15) NOT NULL,
  Shortcut VARCHAR(10) NULL,
  Surname VARCHAR(50) NULL,
  Forename VARCHAR(50) NULL,
  City VARCHAR(50) NULL,
  InActive TINYINT(1) NULL DEFAULT 0,
  Birthday DATETIME NULL,
  DateOfEntrance DATETIME NULL,
  DateOfDischarge DATETIME NULL,
  CostingPerHour DECIMAL(18,4) NULL DEFAULT 0,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblEmployees_Permissions (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdEmployee VARCHAR(15) NULL,
  Category VARCHAR(20) NULL,
  ID VARCHAR(50) NULL,
  `Check` INT NULL DEFAULT 0,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblEmployees_Setup (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdEmployee VARCHAR(15) NULL,
  Parameter VARCHAR(50) NULL,
  Content TEXT NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblEmployees_WorkingTimes (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdCompany INT NULL DEFAULT 0,
  IdEmployee VARCHAR(15) NULL,
  Workday DATETIME NULL,
  BeginningTime TIME NULL,
  EndingTime TIME NULL,
  DurationInHours DECIMAL(18,4) NULL DEFAULT 0,
  CostingPerHour DECIMAL(18,4) NULL DEFAULT 0,
  IdKindOfWork INT NULL DEFAULT 0,
  IdWageType INT NULL DEFAULT 0,
  IdCostCentre VARCHAR(15) NULL,
  IdAdress VARCHAR(15) NULL,
  ReferToIdCompany INT NULL DEFAULT 0,
  ReferToIdDocType INT NULL DEFAULT 0,
  ReferToIdDoc INT NULL DEFAULT 0,
  IsCompletelyProcessed TINYINT(1) NULL DEFAULT 0,
  IsPlanned TINYINT(1) NULL DEFAULT 0,
  WorkingDescription TEXT NULL,
  LastUser VARCHAR(15) NULL,
  LastUpdated DATETIME NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblLogins (
  IdAuto INT NOT NULL AUTO_INCREMENT,
  IdEmployee VARCHAR(15) NULL,
  LoginTime DATETIME NULL,
  LogoutTime DATETIME NULL,
  IpAdress VARCHAR(50) NULL,
  ComputerName VARCHAR(50) NULL,
  PRIMARY KEY (IdAuto)
);

CREATE TABLE IF NOT EXISTS tblDocs_Types (
  ID INT NOT NULL,
  DocText VARCHAR(50) NULL,
  PRIMARY KEY (ID)
);

CREATE TABLE IF NOT EXISTS tblDocs (
  IdCompany INT NOT NULL,
  IdDocType INT NOT NULL,
  IdDoc INT NOT NULL,
  Subject VARCHAR(100) NULL,
  DocDate DATETIME NULL,
  PRIMARY KEY (IdCompany, IdDocType, IdDoc)
);

CREATE TABLE IF NOT EXISTS tblAdress (
  ID VARCHAR(15) NOT NULL,
  CompanyName1 VARCHAR(50) NULL,
  CompanyName2 VARCHAR(50) NULL,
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
