-- Schema of the Projects database (MariaDB) that 033 SELDANOR.Tasks.Tester.DAL maps through ProjectsEntities
-- (ProjectsModel.csdl/.ssdl/.msl). Creates only the missing tables.
SET NAMES utf8mb4;
SET FOREIGN_KEY_CHECKS = 0;

CREATE TABLE IF NOT EXISTS `ApplicationBuildLogs` (
  `Id` BIGINT NOT NULL AUTO_INCREMENT,
  `ApplicationBuildId` INT NOT NULL,
  `Date` DATETIME NOT NULL,
  `Message` LONGTEXT,
  `Type` INT NOT NULL,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_ApplicationBuildLogs_1` FOREIGN KEY (`ApplicationBuildId`) REFERENCES `ApplicationBuilds` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `ApplicationBuilds` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `ApplicationStageId` CHAR(36) NOT NULL,
  `UserId` INT,
  `DateAdded` DATETIME NOT NULL,
  `DateStarted` DATETIME,
  `DateEnded` DATETIME,
  `State` INT NOT NULL,
  `SId` CHAR(36),
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `TestResults` (
  `Id` CHAR(36) NOT NULL,
  `Content` LONGTEXT,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

SET FOREIGN_KEY_CHECKS = 1;

-- EF6 sends Guid.NewGuid() inside queries as NewGuid(), which MySql.Data.Entity 6.9.5 does not translate (SQL Server: NEWID()).
CREATE FUNCTION IF NOT EXISTS NewGuid() RETURNS CHAR(36) NOT DETERMINISTIC RETURN UUID();
