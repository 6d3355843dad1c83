-- Schema of the admin database (MariaDB) that 010 SELDANOR.Deploy.Soldavik.DL and 014 SELDANOR.Deploy.Web.DAL both map
-- through their AdminEntities models (AdminModel / WebAdminModel .csdl/.ssdl/.msl). Creates only the missing tables.
SET NAMES utf8mb4;
SET FOREIGN_KEY_CHECKS = 0;

CREATE TABLE IF NOT EXISTS `AgentComponents` (
  `Id` CHAR(36) NOT NULL,
  `AgentId` CHAR(36) NOT NULL,
  `ComponentId` CHAR(36) NOT NULL,
  `Version` LONGTEXT,
  `DeployRelativePath` LONGTEXT,
  `IsActive` TINYINT(1) NOT NULL,
  `DeployRootPath` LONGTEXT,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_AgentComponents_1` FOREIGN KEY (`AgentId`) REFERENCES `Agents` (`Id`),
  CONSTRAINT `FK_AgentComponents_2` FOREIGN KEY (`ComponentId`) REFERENCES `Components` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `Agents` (
  `Id` CHAR(36) NOT NULL,
  `Name` LONGTEXT,
  `IP` LONGTEXT,
  `DateCreated` DATETIME NOT NULL,
  `IsActive` TINYINT(1) NOT NULL,
  `CalraliaVersion` LONGTEXT,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `AgentInstallationComponents` (
  `Id` CHAR(36) NOT NULL,
  `AgentId` CHAR(36) NOT NULL,
  `InstallationComponentId` CHAR(36) NOT NULL,
  `CurrentVersion` LONGTEXT,
  `StartDate` DATETIME NOT NULL,
  `EndDate` DATETIME,
  `Success` TINYINT(1) NOT NULL,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_AgentInstallationComponents_1` FOREIGN KEY (`AgentId`) REFERENCES `Agents` (`Id`),
  CONSTRAINT `FK_AgentInstallationComponents_2` FOREIGN KEY (`InstallationComponentId`) REFERENCES `InstallationComponents` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `AgentInstallationComponentsLogs` (
  `Id` BIGINT NOT NULL AUTO_INCREMENT,
  `AgentInstallationComponentId` CHAR(36) NOT NULL,
  `Date` DATETIME NOT NULL,
  `Message` LONGTEXT,
  `Type` INT NOT NULL,
  `Tags` LONGTEXT,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_AgentInstallationComponentsLogs_1` FOREIGN KEY (`AgentInstallationComponentId`) REFERENCES `AgentInstallationComponents` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `InstallationComponents` (
  `Id` CHAR(36) NOT NULL,
  `InstallationId` CHAR(36) NOT NULL,
  `ComponentId` CHAR(36) NOT NULL,
  `Version` LONGTEXT,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_InstallationComponents_1` FOREIGN KEY (`ComponentId`) REFERENCES `Components` (`Id`),
  CONSTRAINT `FK_InstallationComponents_2` FOREIGN KEY (`InstallationId`) REFERENCES `Installations` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `Components` (
  `Id` CHAR(36) NOT NULL,
  `Name` LONGTEXT,
  `Type` SMALLINT NOT NULL,
  `DeployName` LONGTEXT,
  `DeployRelativePath` LONGTEXT,
  `IsActive` TINYINT(1) NOT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `ComponentSettings` (
  `Id` CHAR(36) NOT NULL,
  `ComponentId` CHAR(36) NOT NULL,
  `Name` LONGTEXT,
  `Value` LONGTEXT,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_ComponentSettings_1` FOREIGN KEY (`ComponentId`) REFERENCES `Components` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `InstalledApplicationComponents` (
  `Id` CHAR(36) NOT NULL,
  `InstalledApplicationId` CHAR(36) NOT NULL,
  `ComponentId` CHAR(36) NOT NULL,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_InstalledApplicationComponents_1` FOREIGN KEY (`ComponentId`) REFERENCES `Components` (`Id`),
  CONSTRAINT `FK_InstalledApplicationComponents_2` FOREIGN KEY (`InstalledApplicationId`) REFERENCES `InstalledApplications` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `InstalledApplications` (
  `Id` CHAR(36) NOT NULL,
  `ApplicationId` CHAR(36) NOT NULL,
  `Name` LONGTEXT,
  `InstallationId` CHAR(36),
  `MasterKey` LONGBLOB,
  `PublicKey` LONGBLOB,
  `PrivateKey` LONGBLOB,
  `SourcePublicKey` LONGBLOB,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_InstalledApplications_1` FOREIGN KEY (`InstallationId`) REFERENCES `Installations` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `Installations` (
  `Id` CHAR(36) NOT NULL,
  `StartDate` DATETIME,
  `EndDate` DATETIME,
  `ApplicationId` CHAR(36),
  `ApplicationVersionId` INT,
  `DateAdded` DATETIME NOT NULL,
  `VersionName` LONGTEXT,
  `Status` INT NOT NULL,
  `UserName` LONGTEXT,
  `IsVerified` TINYINT(1) NOT NULL,
  `Stage` LONGTEXT,
  `Branch` LONGTEXT,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `InstallationLogs` (
  `Id` BIGINT NOT NULL AUTO_INCREMENT,
  `InstallationId` CHAR(36) NOT NULL,
  `Date` DATETIME NOT NULL,
  `Message` LONGTEXT,
  `Type` INT NOT NULL,
  `Tags` LONGTEXT,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_InstallationLogs_1` FOREIGN KEY (`InstallationId`) REFERENCES `Installations` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `ScheduledInstallations` (
  `Id` CHAR(36) NOT NULL,
  `ApplicationId` CHAR(36) NOT NULL,
  `EnvironmentId` CHAR(36) NOT NULL,
  `InstallationId` CHAR(36),
  `ScheduledDate` DATETIME NOT NULL,
  `IsExpired` TINYINT(1) NOT NULL,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_ScheduledInstallations_1` FOREIGN KEY (`EnvironmentId`) REFERENCES `Environments` (`Id`),
  CONSTRAINT `FK_ScheduledInstallations_2` FOREIGN KEY (`InstallationId`) REFERENCES `Installations` (`Id`),
  CONSTRAINT `FK_ScheduledInstallations_3` FOREIGN KEY (`ApplicationId`) REFERENCES `InstalledApplications` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `Environments` (
  `Id` CHAR(36) NOT NULL,
  `Name` LONGTEXT,
  `StageId` CHAR(36) NOT NULL,
  `Database` LONGTEXT,
  `LogDatabase` LONGTEXT,
  `NeedsSync` TINYINT(1),
  `IsSSSEnabled` TINYINT(1) NOT NULL,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_Environments_1` FOREIGN KEY (`StageId`) REFERENCES `Stages` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `EnvironmentInstances` (
  `Id` CHAR(36) NOT NULL,
  `EnvironmentId` CHAR(36) NOT NULL,
  `SQLInstanceId` INT NOT NULL,
  `IsPrimary` TINYINT(1) NOT NULL,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_EnvironmentInstances_1` FOREIGN KEY (`EnvironmentId`) REFERENCES `Environments` (`Id`),
  CONSTRAINT `FK_EnvironmentInstances_2` FOREIGN KEY (`SQLInstanceId`) REFERENCES `SQLInstances` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `SQLInstances` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `Name` LONGTEXT,
  `Username` LONGTEXT,
  `Password` LONGTEXT,
  `AuthenticationType` INT NOT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `ServerEnvironments` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `ServerId` INT NOT NULL,
  `EnvironmentId` CHAR(36) NOT NULL,
  `DateAdded` DATETIME NOT NULL,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_ServerEnvironments_1` FOREIGN KEY (`EnvironmentId`) REFERENCES `Environments` (`Id`),
  CONSTRAINT `FK_ServerEnvironments_2` FOREIGN KEY (`ServerId`) REFERENCES `Servers` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `Servers` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `Name` LONGTEXT,
  `IP` LONGTEXT,
  `WindowsVersion` LONGTEXT,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `Stages` (
  `Id` CHAR(36) NOT NULL,
  `Name` LONGTEXT,
  `Order` INT NOT NULL,
  `Branch` LONGTEXT,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `InstallationComponentConfigurationFiles` (
  `Id` CHAR(36) NOT NULL,
  `InstallationComponentId` CHAR(36) NOT NULL,
  `Name` LONGTEXT,
  `RelativePath` LONGTEXT,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_InstallationComponentConfigurationFiles_1` FOREIGN KEY (`InstallationComponentId`) REFERENCES `InstallationComponents` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `InstallationComponentItems` (
  `Id` CHAR(36) NOT NULL,
  `InstallationComponentId` CHAR(36) NOT NULL,
  `Status` INT NOT NULL,
  `Identifier` LONGTEXT,
  `Date` DATETIME NOT NULL,
  `Version` LONGTEXT,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_InstallationComponentItems_1` FOREIGN KEY (`InstallationComponentId`) REFERENCES `InstallationComponents` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `InstallationComponentPlatformApplications` (
  `Id` CHAR(36) NOT NULL,
  `InstallationComponentId` CHAR(36) NOT NULL,
  `PlatformApplicationId` CHAR(36) NOT NULL,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_InstallationComponentPlatformApplications_1` FOREIGN KEY (`InstallationComponentId`) REFERENCES `InstallationComponents` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `InstallationComponentSettings` (
  `Id` CHAR(36) NOT NULL,
  `InstallationComponentId` CHAR(36) NOT NULL,
  `Code` LONGTEXT,
  `Value` LONGTEXT,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_InstallationComponentSettings_1` FOREIGN KEY (`InstallationComponentId`) REFERENCES `InstallationComponents` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `CommandBatchesSteps` (
  `Id` CHAR(36) NOT NULL,
  `AgentComponentId` CHAR(36) NOT NULL,
  `DateSent` DATETIME NOT NULL,
  `DateReceived` DATETIME,
  `Error` LONGTEXT,
  `BatchId` CHAR(36) NOT NULL,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_CommandBatchesSteps_1` FOREIGN KEY (`AgentComponentId`) REFERENCES `AgentComponents` (`Id`),
  CONSTRAINT `FK_CommandBatchesSteps_2` FOREIGN KEY (`BatchId`) REFERENCES `CommandBatches` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `CommandBatches` (
  `Id` CHAR(36) NOT NULL,
  `DateAdded` DATETIME NOT NULL,
  `Command` LONGTEXT,
  `Data` LONGTEXT,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `Applications` (
  `Id` CHAR(36) NOT NULL,
  `Name` LONGTEXT,
  `IsDeleted` TINYINT(1) NOT NULL,
  `DateCreated` DATETIME NOT NULL,
  `UserId` CHAR(36),
  `WebServiceUrl` LONGTEXT,
  `Url` LONGTEXT,
  `IsActive` TINYINT(1) NOT NULL,
  `MasterApplicationId` CHAR(36),
  `SecretKey` LONGTEXT,
  `HasRoles` TINYINT(1) NOT NULL,
  `HasCustomAccessData` TINYINT(1) NOT NULL,
  `DefaultDocumentRelativePath` LONGTEXT,
  `PictureId` CHAR(36),
  `Code` LONGTEXT,
  `Order` INT NOT NULL,
  `UseDBManagementSystem` TINYINT(1) NOT NULL,
  `LogoutRelativePath` LONGTEXT,
  `UseSubdomains` TINYINT(1) NOT NULL,
  `DefaultThemeId` CHAR(36),
  `FullName` LONGTEXT,
  `ToolsRelativePath` LONGTEXT,
  `Color` LONGTEXT,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_Applications_1` FOREIGN KEY (`MasterApplicationId`) REFERENCES `Applications` (`Id`),
  CONSTRAINT `FK_Applications_2` FOREIGN KEY (`UserId`) REFERENCES `Users` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `CompanyApplications` (
  `Id` CHAR(36) NOT NULL,
  `CompanyId` CHAR(36) NOT NULL,
  `ApplicationId` CHAR(36) NOT NULL,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_CompanyApplications_1` FOREIGN KEY (`ApplicationId`) REFERENCES `Applications` (`Id`),
  CONSTRAINT `FK_CompanyApplications_2` FOREIGN KEY (`CompanyId`) REFERENCES `Companies` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `Companies` (
  `Id` CHAR(36) NOT NULL,
  `Name` LONGTEXT,
  `UserId` CHAR(36) NOT NULL,
  `DateCreated` DATETIME NOT NULL,
  `CIF` LONGTEXT,
  `RC` LONGTEXT,
  `Address` LONGTEXT,
  `IsDeleted` TINYINT(1) NOT NULL,
  `PictureId` CHAR(36),
  `DomainId` CHAR(36) NOT NULL,
  `Code` LONGTEXT,
  `IsStandard` TINYINT(1) NOT NULL,
  `HasTwoFactorAuthentication` TINYINT(1) NOT NULL,
  `TwoFactorAuthenticationType` CHAR(36),
  `TwoFactorAuthenticationRequiredNumber` INT,
  `AutomaticUpdate` TINYINT(1) NOT NULL,
  `PlatformUrl` LONGTEXT,
  `IsInCloud` TINYINT(1) NOT NULL,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_Companies_1` FOREIGN KEY (`DomainId`) REFERENCES `Domains` (`Id`),
  CONSTRAINT `FK_Companies_2` FOREIGN KEY (`UserId`) REFERENCES `Users` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `Domains` (
  `Id` CHAR(36) NOT NULL,
  `DomainName` LONGTEXT,
  `UserId` CHAR(36) NOT NULL,
  `DateCreated` DATETIME,
  `IsActive` TINYINT(1) NOT NULL,
  `Username` LONGTEXT,
  `Password` LONGTEXT,
  `ADName` LONGTEXT,
  `ADFSEndpoint` LONGTEXT,
  `ADServiceEndpoint` LONGTEXT,
  `DefaultDataConsumerId` CHAR(36),
  `RelyingParty` LONGTEXT,
  `CustomAuthenticationDLL` LONGTEXT,
  `Origin` LONGTEXT,
  `ADUsername` LONGTEXT,
  `ADPassword` LONGTEXT,
  `PlatformUrl` LONGTEXT,
  `IsInitialized` TINYINT(1) NOT NULL,
  `IsTrial` TINYINT(1) NOT NULL,
  `DateInitialized` DATETIME,
  `ReadOnlyUserName` LONGTEXT,
  `ReadOnlyPassword` LONGTEXT,
  `UseLicensingSystem` TINYINT(1) NOT NULL,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_Domains_1` FOREIGN KEY (`UserId`) REFERENCES `Users` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `Users` (
  `Id` CHAR(36) NOT NULL,
  `FirstName` LONGTEXT,
  `LastName` LONGTEXT,
  `JobTitle` LONGTEXT,
  `Phone` LONGTEXT,
  `Company` LONGTEXT,
  `PostalCode` LONGTEXT,
  `DateCreated` DATETIME NOT NULL,
  `PasswordSalt` LONGTEXT,
  `PasswordHash` LONGTEXT,
  `IsDeleted` TINYINT(1) NOT NULL,
  `PictureId` CHAR(36),
  `CreatedByUserId` CHAR(36),
  `CreatedByApplicationId` CHAR(36),
  `LanguageId` CHAR(36) NOT NULL,
  `CompanyEmployeesNumberValueId` CHAR(36),
  `TwoFactorAuthenticationTries` INT NOT NULL,
  `TwoFactorAuthenticationSuccessfull` INT NOT NULL,
  `IsBlocked` TINYINT(1) NOT NULL,
  `IsConfirmed` TINYINT(1) NOT NULL,
  `BlockingReason` INT,
  `tPassword` LONGTEXT,
  `tConfirmPassword` LONGTEXT,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_Users_1` FOREIGN KEY (`CreatedByApplicationId`) REFERENCES `Applications` (`Id`),
  CONSTRAINT `FK_Users_2` FOREIGN KEY (`CreatedByUserId`) REFERENCES `Users` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `UserApplicationsAccesses` (
  `Id` CHAR(36) NOT NULL,
  `UserId` CHAR(36) NOT NULL,
  `DateGranted` DATETIME NOT NULL,
  `UserIdGranted` CHAR(36),
  `CompanyApplicationId` CHAR(36) NOT NULL,
  `CustomData` LONGTEXT,
  `VisibleInSAAS` TINYINT(1) NOT NULL,
  `CustomXml` LONGTEXT,
  `ContractId` CHAR(36),
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_UserApplicationsAccesses_1` FOREIGN KEY (`CompanyApplicationId`) REFERENCES `CompanyApplications` (`Id`),
  CONSTRAINT `FK_UserApplicationsAccesses_2` FOREIGN KEY (`UserId`) REFERENCES `Users` (`Id`),
  CONSTRAINT `FK_UserApplicationsAccesses_3` FOREIGN KEY (`UserIdGranted`) REFERENCES `Users` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `UserEmails` (
  `Id` CHAR(36) NOT NULL,
  `UserId` CHAR(36) NOT NULL,
  `Email` LONGTEXT,
  `DateAdded` DATETIME NOT NULL,
  `IsActive` TINYINT(1) NOT NULL,
  `Type` LONGTEXT,
  `IsPrimary` TINYINT(1) NOT NULL,
  `CanAuthenticate` TINYINT(1) NOT NULL,
  `IsTest` TINYINT(1) NOT NULL,
  `IsConfirmed` TINYINT(1) NOT NULL,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_UserEmails_1` FOREIGN KEY (`UserId`) REFERENCES `Users` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `CompanyDatabases` (
  `Id` CHAR(36) NOT NULL,
  `InstanceId` CHAR(36) NOT NULL,
  `DatabaseName` LONGTEXT,
  `DateAdded` DATETIME NOT NULL,
  `CompanyApplicationId` CHAR(36) NOT NULL,
  `IsInitialized` TINYINT(1),
  `Version` LONGTEXT,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_CompanyDatabases_1` FOREIGN KEY (`CompanyApplicationId`) REFERENCES `CompanyApplications` (`Id`),
  CONSTRAINT `FK_CompanyDatabases_2` FOREIGN KEY (`InstanceId`) REFERENCES `Instances` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `Instances` (
  `Id` CHAR(36) NOT NULL,
  `Name` LONGTEXT,
  `ServerId` CHAR(36) NOT NULL,
  `Username` LONGTEXT,
  `Password` LONGTEXT,
  `NoDaysKeepDatabase` INT NOT NULL,
  `AllowAddDatabases` TINYINT(1) NOT NULL,
  `IsLocal` TINYINT(1),
  `MasterLinkServer` LONGTEXT,
  `LinkServer` LONGTEXT,
  `ServerName` LONGTEXT,
  `GatewayIdPowerBI` LONGTEXT,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_Instances_1` FOREIGN KEY (`ServerId`) REFERENCES `InstanceServers` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `InstanceServers` (
  `Id` CHAR(36) NOT NULL,
  `Name` LONGTEXT,
  `IP` LONGTEXT,
  `Status` INT NOT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `Videos` (
  `Id` CHAR(36) NOT NULL,
  `ApplicationId` CHAR(36) NOT NULL,
  `Title` LONGTEXT,
  `ShortDescription` LONGTEXT,
  `Description` LONGTEXT,
  `ActionName` LONGTEXT,
  `ActionUrl` LONGTEXT,
  `Source` LONGTEXT,
  `Thumbnail` LONGTEXT,
  `UploadDate` DATETIME NOT NULL,
  `IsActive` TINYINT(1) NOT NULL,
  `VideoHash` LONGTEXT,
  `ThumbnailHash` LONGTEXT,
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_Videos_1` FOREIGN KEY (`ApplicationId`) REFERENCES `Applications` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `VideoLocalizations` (
  `Id` CHAR(36) NOT NULL,
  `LanguageISO` LONGTEXT,
  `Title` LONGTEXT,
  `ShortDescription` LONGTEXT,
  `Description` LONGTEXT,
  `ActionName` LONGTEXT,
  `VideoId` CHAR(36),
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_VideoLocalizations_1` FOREIGN KEY (`VideoId`) REFERENCES `Videos` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `DatabaseUpdates` (
  `Id` CHAR(36) NOT NULL,
  `Version` LONGTEXT,
  `DateApplied` DATETIME NOT NULL,
  `IsSuccess` TINYINT(1) NOT NULL,
  `Error` LONGTEXT,
  `UsedDacPac` TINYINT(1) NOT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `LicenseHistories` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `Date` DATETIME NOT NULL,
  `Name` INT NOT NULL,
  `Details` LONGTEXT,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `Profiles` (
  `Id` CHAR(36) NOT NULL,
  `Name` LONGTEXT,
  `IsDefault` TINYINT(1) NOT NULL,
  `MasterProfileId` CHAR(36),
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_Profiles_1` FOREIGN KEY (`MasterProfileId`) REFERENCES `Profiles` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `ProfileSettings` (
  `Id` CHAR(36) NOT NULL,
  `ProfileId` CHAR(36) NOT NULL,
  `Name` LONGTEXT,
  `Value` LONGTEXT,
  `IsClientSpecific` TINYINT(1) NOT NULL,
  `Description` LONGTEXT,
  `IsRequired` TINYINT(1) NOT NULL,
  `IsPublic` TINYINT(1) NOT NULL,
  `Type` INT,
  `ValidationExpression` LONGTEXT,
  `NeedsVerification` TINYINT(1),
  PRIMARY KEY (`Id`),
  CONSTRAINT `FK_ProfileSettings_1` FOREIGN KEY (`ProfileId`) REFERENCES `Profiles` (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `Synchronizations` (
  `Id` CHAR(36) NOT NULL,
  `Date` DATETIME NOT NULL,
  `Error` LONGTEXT,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS `Versions` (
  `Id` CHAR(36) NOT NULL,
  `Version` LONGTEXT,
  `UpdateDate` DATETIME NOT NULL,
  `SyncVersion` LONGTEXT,
  `SyncUpdateDate` LONGTEXT,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

SET FOREIGN_KEY_CHECKS = 1;

-- EF6 sends Guid.NewGuid() inside queries as NewGuid(), which MySql.Data.Entity 6.9.5 does not translate (SQL Server: NEWID()).
CREATE FUNCTION IF NOT EXISTS NewGuid() RETURNS CHAR(36) NOT DETERMINISTIC RETURN UUID();
