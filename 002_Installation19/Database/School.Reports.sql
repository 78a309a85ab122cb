-- Global reports: rows of the school database
-- Microsoft Access (Jet) DDL: one statement per ;-terminated line group; runs after School.sql.
-- The document tracking letter prints its second and third texts paragraph by paragraph: their paragraphs are separated by line breaks.
UPDATE tbl_A_ReportText SET USERDEFINEDTEXT = 'Please send the documents to the Financial Aid Office.
Your financial aid cannot be processed until they are received.' WHERE [SYSTEM] = 'P' AND [TYPE] = 'DOCTLTR2';
UPDATE tbl_A_ReportText SET USERDEFINEDTEXT = 'If you have questions, please contact the Financial Aid Office.
Thank you.' WHERE [SYSTEM] = 'P' AND [TYPE] = 'DOCTLTR3';
