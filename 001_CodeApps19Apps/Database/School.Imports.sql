-- Columns and rows of the Application Processing imports (school database), run after School.sql
-- Microsoft Access (Jet) DDL: one statement per ;-terminated line group.
ALTER TABLE tbl_E_ISIR ADD COLUMN REJECTS TEXT(50);
ALTER TABLE tbl_E_ISIR ADD COLUMN COMMENTS TEXT(80);
ALTER TABLE tbl_E_NSLDS ADD COLUMN REASONCODE TEXT(2);
INSERT INTO tbl_A_Filenames (FILETITLE, FILEGROUP, FILEDIR, FILENAME) VALUES ('ISIR', 'Imports', 'Imports', 'IDSA19OP.DAT');
INSERT INTO tbl_A_Filenames (FILETITLE, FILEGROUP, FILEDIR, FILENAME) VALUES ('APPERRORS', 'Imports', 'Imports', 'APPERR19.DAT');
