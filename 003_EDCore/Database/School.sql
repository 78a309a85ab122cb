-- Core tables and rows of the school database
-- Microsoft Access (Jet) DDL: one statement per ;-terminated line group.
-- Apply the parts in this order: 003_EDCore, 002_Installation19, 001_CodeApps19Apps, 004_Packaging.
CREATE TABLE DataDictionary (
  [ID] TEXT(50) NOT NULL,
  [Module] TEXT(1) NOT NULL,
  Category TEXT(2) NOT NULL,
  [Caption] TEXT(255),
  AltCaption TEXT(255),
  [Description] MEMO,
  TableFieldName TEXT(100),
  FieldSize INTEGER,
  PrimitiveType TEXT(50),
  DisplayFormat TEXT(50),
  ValidValues MEMO,
  DataRestrictionType TEXT(20),
  DataRestrictionValue MEMO,
  ValidationExpression TEXT(255),
  IsRequired YESNO,
  DefaultValue TEXT(255),
  CONSTRAINT PK_DataDictionary PRIMARY KEY ([ID], [Module], Category));
CREATE TABLE Tbl_A_QueryFields (
  QryFieldID LONG NOT NULL,
  [Module] TEXT(1),
  ModuleOfField TEXT(1),
  [ID] TEXT(50),
  CaptionType INTEGER,
  FieldSizeOverride INTEGER,
  DisplayFormatOverride TEXT(50),
  CONSTRAINT PK_Tbl_A_QueryFields PRIMARY KEY (QryFieldID));
CREATE TABLE tbl_A_DatabaseQuery (
  [Module] TEXT(1) NOT NULL,
  [Title] TEXT(100) NOT NULL,
  Criteria MEMO,
  Parameterized YESNO,
  CONSTRAINT PK_tbl_A_DatabaseQuery PRIMARY KEY ([Module], [Title]));
CREATE TABLE tbl_A_Version (
  [Version] TEXT(20) NOT NULL,
  SoftwareVersion LONGBINARY,
  CONSTRAINT PK_tbl_A_Version PRIMARY KEY ([Version]));
INSERT INTO tbl_A_Version ([Version], SoftwareVersion) VALUES ('19.0.0.0', NULL);
INSERT INTO DataDictionary ([ID], [Module], Category, [Caption], AltCaption, [Description], TableFieldName, FieldSize, PrimitiveType, DisplayFormat, ValidValues, DataRestrictionType, DataRestrictionValue, ValidationExpression, IsRequired, DefaultValue) VALUES ('USERDATA1', '*', 'F', 'STUDENTID', NULL, 'Student ID number of the school', 'tbl_A_UserDatabase.STUDENTID', 10, 'System.String', NULL, NULL, 'Free', NULL, NULL, False, NULL);
INSERT INTO Tbl_A_QueryFields (QryFieldID, [Module], ModuleOfField, [ID], CaptionType) VALUES (-1, '*', '*', 'USERDATA1', 0);
INSERT INTO DataDictionary ([ID], [Module], Category, [Caption], AltCaption, [Description], TableFieldName, FieldSize, PrimitiveType, DisplayFormat, ValidValues, DataRestrictionType, DataRestrictionValue, ValidationExpression, IsRequired, DefaultValue) VALUES ('USERDATA2', '*', 'F', 'MAJOR', NULL, 'Major', 'tbl_A_UserDatabase.MAJOR', 20, 'System.String', NULL, NULL, 'Free', NULL, NULL, False, NULL);
INSERT INTO Tbl_A_QueryFields (QryFieldID, [Module], ModuleOfField, [ID], CaptionType) VALUES (-2, '*', '*', 'USERDATA2', 0);
INSERT INTO DataDictionary ([ID], [Module], Category, [Caption], AltCaption, [Description], TableFieldName, FieldSize, PrimitiveType, DisplayFormat, ValidValues, DataRestrictionType, DataRestrictionValue, ValidationExpression, IsRequired, DefaultValue) VALUES ('USERDATA3', '*', 'F', 'ADVISOR', NULL, 'Advisor', 'tbl_A_UserDatabase.ADVISOR', 30, 'System.String', NULL, NULL, 'Free', NULL, NULL, False, NULL);
INSERT INTO Tbl_A_QueryFields (QryFieldID, [Module], ModuleOfField, [ID], CaptionType) VALUES (-3, '*', '*', 'USERDATA3', 0);
INSERT INTO DataDictionary ([ID], [Module], Category, [Caption], AltCaption, [Description], TableFieldName, FieldSize, PrimitiveType, DisplayFormat, ValidValues, DataRestrictionType, DataRestrictionValue, ValidationExpression, IsRequired, DefaultValue) VALUES ('USERDATA4', '*', 'F', 'CREDITHOURS', NULL, 'Credit hours enrolled', 'tbl_A_UserDatabase.CREDITHOURS', 6, 'System.Int32', NULL, NULL, 'Free', '0|999', NULL, False, NULL);
INSERT INTO Tbl_A_QueryFields (QryFieldID, [Module], ModuleOfField, [ID], CaptionType) VALUES (-4, '*', '*', 'USERDATA4', 0);
INSERT INTO DataDictionary ([ID], [Module], Category, [Caption], AltCaption, [Description], TableFieldName, FieldSize, PrimitiveType, DisplayFormat, ValidValues, DataRestrictionType, DataRestrictionValue, ValidationExpression, IsRequired, DefaultValue) VALUES ('USERDATA5', '*', 'F', 'ADMITDATE', NULL, 'Admission date', 'tbl_A_UserDatabase.ADMITDATE', 8, 'System.DateTime', 'SD', NULL, 'Free', '01/01/1900|12/31/2099', NULL, False, NULL);
INSERT INTO Tbl_A_QueryFields (QryFieldID, [Module], ModuleOfField, [ID], CaptionType) VALUES (-5, '*', '*', 'USERDATA5', 0);
INSERT INTO DataDictionary ([ID], [Module], Category, [Caption], AltCaption, [Description], TableFieldName, FieldSize, PrimitiveType, DisplayFormat, ValidValues, DataRestrictionType, DataRestrictionValue, ValidationExpression, IsRequired, DefaultValue) VALUES ('USERDATA6', '*', 'F', 'ATHLETE', NULL, 'Student athlete', 'tbl_A_UserDatabase.ATHLETE', 1, 'System.Boolean', NULL, NULL, 'Free', NULL, NULL, False, NULL);
INSERT INTO Tbl_A_QueryFields (QryFieldID, [Module], ModuleOfField, [ID], CaptionType) VALUES (-6, '*', '*', 'USERDATA6', 0);
