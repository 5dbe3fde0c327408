-- The product database (the file the code names ...\Data\MyTestSQLCompactDB.sdf, PrivacyGuardianDB.sdf
-- or PrivaVik.sdf), in SQLite form for the SQL Server CE stand-in: every table the code's SQL names
-- and no code creates, and the Config rows that the code only updates or reads.
-- EllaLioEntries and TrackOFFEntries are read by column position: keep ID, date, ParentURL, ChildURL first.

CREATE TABLE Config ([Key] NVARCHAR(256) NOT NULL, [Value] NVARCHAR(4000));

CREATE TABLE EllaLioEntries ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [EllaLioEntryDate] INT, [ParentURL] NVARCHAR(4000), [ChildURL] NVARCHAR(4000), [EllaLioEntryDateLong] DATETIME,
  [IsBlocked] BIT NOT NULL DEFAULT 1, [Category] NVARCHAR(64) NOT NULL DEFAULT 'generic', [BrowserFor] NVARCHAR(32) NULL, [TrackingScore] NVARCHAR(32) NULL,
  [AvatarId] INT NOT NULL DEFAULT -1, [AvatarName] NVARCHAR(256) NOT NULL DEFAULT -999, [TrackersLost] INT NOT NULL DEFAULT -1);

CREATE TABLE TrackOFFEntries ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [TrackOFFEntryDate] DATETIME, [ParentURL] NVARCHAR(4000), [ChildURL] NVARCHAR(4000), [TrackOFFEntryDateLong] NVARCHAR(64),
  [IsBlocked] BIT NOT NULL DEFAULT 1, [TrackersLost] INT NOT NULL DEFAULT -1, [AvatarId] INT NOT NULL DEFAULT -1, [AvatarName] NVARCHAR(256) NOT NULL DEFAULT -999,
  [TrackingScore] NVARCHAR(32) NULL, [Category] NVARCHAR(64) NOT NULL DEFAULT 'generic', [BrowserFor] NVARCHAR(32) NULL);

CREATE TABLE UA_Intercept ([UserAgent] NVARCHAR(4000), [Plugins] NVARCHAR(4000), [IsRestore] BIT, [IsManual] BIT, [IsManualUA] BIT, [BrowserFor] NVARCHAR(32) NULL);

CREATE TABLE Standard_Plugins ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [PluginName] NVARCHAR(256), [PluginFileName] NVARCHAR(256), [PluginDesc] NVARCHAR(1024), [MimeDesc] NVARCHAR(1024), [MimeSuffix] NVARCHAR(256), [MimeType] NVARCHAR(256));

CREATE TABLE FoundJS ([ID] INTEGER PRIMARY KEY AUTOINCREMENT);

INSERT INTO Config ([Key], [Value]) VALUES
  ('TrackingAttemptsBlocked', '0'), ('TrackingAttemptsBlocked_CurrentID', '0'), ('TrackingAttemptsBlocked_Year', '0'), ('TrackingAttemptsBlocked_Month', '0'),
  ('TrackingAttemptsBlocked_Week', '0'), ('TrackingAttemptsBlocked_Today', '0'), ('TrackingAttemptsBlocked_Yesterday', '0'),
  ('GlobalFGChangesCH', 'false'), ('GlobalFGChangesFF', 'false'), ('GlobalFGChangesIE', 'false'), ('GlobalFGChangesEDGE', 'false'), ('GlobalFGChangesOPERA', 'false'), ('GlobalFGChangesNetFilter', 'false'),
  ('IsFingerprintNotify', 'true'), ('IsTrackingNotify', 'true'), ('hasSuccessfulExit', 'true'),
  ('Fonts_Path', ''), ('FF_PluginPath', ''), ('FontList', ''),
  ('TrackignDetailsAutomatic', ''), ('TrackignDetailsGoogleChrome', ''), ('TrackignDetailsMozillaFirefox', ''), ('TrackignDetailsOpera', '');
INSERT INTO Config ([Key], [Value]) VALUES ('CookiesLastCleared', '');
