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
-- The random fingerprint-change interval, in minutes (the range SetRandomTimer falls back to).
INSERT INTO Config ([Key], [Value]) VALUES ('TimerStart', '30'), ('TimerEnd', '60');

-- The plugins fingerprint obfuscation picks from (IDs 1-10).
INSERT INTO Standard_Plugins ([ID], [PluginName], [PluginFileName], [PluginDesc], [MimeDesc], [MimeSuffix], [MimeType]) VALUES
  (1, 'Document Viewer', 'docview.dll', 'Portable Document Format', 'Portable Document Format', 'pdf', 'application/pdf'),
  (2, 'Media Player Plug-in', 'mediaplay.dll', 'Plays video in pages', 'MP4 video', 'mp4', 'video/mp4'),
  (3, 'Audio Player Plug-in', 'audioplay.dll', 'Plays audio in pages', 'MP3 audio', 'mp3', 'audio/mpeg'),
  (4, 'Vector Graphics Viewer', 'vecview.dll', 'Scalable vector graphics', 'SVG image', 'svg', 'image/svg+xml'),
  (5, 'Native Module Host', 'nativehost.dll', 'Runs native modules', 'Native module', 'nexe', 'application/x-nacl'),
  (6, 'Spreadsheet Viewer', 'sheetview.dll', 'Shows spreadsheets', 'Spreadsheet', 'xls', 'application/vnd.ms-excel'),
  (7, 'Slide Show Viewer', 'slideview.dll', 'Shows presentations', 'Presentation', 'ppt', 'application/vnd.ms-powerpoint'),
  (8, 'Word Document Viewer', 'wordview.dll', 'Shows text documents', 'Word document', 'doc', 'application/msword'),
  (9, 'Applet Runner', 'appletrun.dll', 'Runs applets', 'Applet', 'class', 'application/x-java-applet'),
  (10, 'Rich Text Viewer', 'rtfview.dll', 'Shows rich text', 'Rich Text Format', 'rtf', 'application/rtf');
