-- Packaging reports and imports: objects of the school database
-- Runs after School.sql.
-- Each student has a row of user-defined data, made with the student's demographic row whichever job adds it
-- (Packaging's ISIR Data import, student lists, records and award letters join it)
CREATE TRIGGER trg_A_Demographic_UserDatabase AFTER INSERT ON tbl_A_Demographic BEGIN INSERT OR IGNORE INTO tbl_A_UserDatabase (SSNORIG, ADDID, ADDDATETIME, UPDID, UPDDATETIME) VALUES (NEW.SSNORIG, NEW.ADDID, COALESCE(NEW.ADDDATETIME, datetime('now', 'localtime')), COALESCE(NEW.UPDID, NEW.ADDID), COALESCE(NEW.UPDDATETIME, datetime('now', 'localtime'))); END;
