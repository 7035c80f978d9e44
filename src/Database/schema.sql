-- The certificate database, written for the SQL Server stand-in (SQLite SQL, batches split by GO,
-- inline table functions in SQL Server's CREATE FUNCTION ... RETURNS TABLE AS RETURN (...) form).
-- Tables: <Root>Set, and <Root>Set_<Type> for each subtype, one column per mapped property.

-- Text columns take the collation of a Russian SQL Server database, which the stand-in registers.

CREATE TABLE OperationTypeSet (Id integer PRIMARY KEY, Name nvarchar COLLATE Cyrillic_General_CI_AS);
CREATE TABLE SpecialDocumentTypeSet (Id integer PRIMARY KEY, Name nvarchar COLLATE Cyrillic_General_CI_AS);
CREATE TABLE SpecialDocumentSubtypeSet (Id integer PRIMARY KEY, Name nvarchar COLLATE Cyrillic_General_CI_AS);
CREATE TABLE SpecialDocumentBlockSet (Id integer PRIMARY KEY, Serie nvarchar COLLATE Cyrillic_General_CI_AS, Subtype_Id integer);
CREATE TABLE SpecialDocumentSet (Id integer PRIMARY KEY, Number int NOT NULL, SpecialDocumentBlock_Id integer);
CREATE TABLE InspectorateSet (Id integer PRIMARY KEY, Code int NOT NULL, Name nvarchar COLLATE Cyrillic_General_CI_AS);
CREATE TABLE InspectorSet (Id integer PRIMARY KEY, Name nvarchar COLLATE Cyrillic_General_CI_AS, Inspectorate_Id integer);
CREATE TABLE PersonSet (Id integer PRIMARY KEY, Number integer, Fullname nvarchar COLLATE Cyrillic_General_CI_AS);
-- SerieNumberPassport is read by the registers only; no entity maps it.
CREATE TABLE PersonSet_PhysicalPerson (Id integer PRIMARY KEY, BirthDate datetime, SerieNumberPassport nvarchar COLLATE Cyrillic_General_CI_AS);
CREATE TABLE PersonRestrictionSet (Id integer PRIMARY KEY, PersonName nvarchar COLLATE Cyrillic_General_CI_AS, BirthDate datetime, INN nvarchar COLLATE Cyrillic_General_CI_AS, Restriction nvarchar COLLATE Cyrillic_General_CI_AS);

CREATE TABLE OperationSet (Id integer PRIMARY KEY, OperationDate datetime NOT NULL, Person_Id integer, Inspector_Id integer,
    OperationType_Id integer, EPGUStatement_Id nvarchar COLLATE Cyrillic_General_CI_AS);
CREATE TABLE OperationSet_CommonCertificateOperation (Id integer PRIMARY KEY,
    A bit NOT NULL, AI bit NOT NULL, AII bit NOT NULL, AIII bit NOT NULL, AIV bit NOT NULL,
    B bit NOT NULL, C bit NOT NULL, D bit NOT NULL, E bit NOT NULL, F bit NOT NULL,
    ReasonIssued nvarchar COLLATE Cyrillic_General_CI_AS, ExamProtocolDate datetime, ExamIssueProtocol nvarchar COLLATE Cyrillic_General_CI_AS, ExamProtocolNumber nvarchar COLLATE Cyrillic_General_CI_AS,
    MedicalCertificateNumber nvarchar COLLATE Cyrillic_General_CI_AS, MedicalCertificateIssued nvarchar COLLATE Cyrillic_General_CI_AS, MedicalCertificateIssueDate datetime,
    IsNational bit NOT NULL, CertificateSerie nvarchar COLLATE Cyrillic_General_CI_AS, CertificateNumber int);
-- UpdateTimestamp is SQL Server's rowversion: the triggers below move it on insert and update.
CREATE TABLE OperationSet_CertificateIssueOperation (Id integer PRIMARY KEY, SerieCertificateBefore nvarchar COLLATE Cyrillic_General_CI_AS,
    NumberCertificateBefore int, IssueCertificateBefore nvarchar COLLATE Cyrillic_General_CI_AS, IssueDateCertificateBefore datetime,
    CategoryCertificateBefore nvarchar COLLATE Cyrillic_General_CI_AS, UpdateTimestamp integer);
CREATE TABLE OperationSet_TempCertificateIssueOperation (Id integer PRIMARY KEY);
CREATE TABLE OperationSet_TimeResolutionIssueOperation (Id integer PRIMARY KEY,
    A bit NOT NULL, AI bit NOT NULL, AII bit NOT NULL, AIII bit NOT NULL, AIV bit NOT NULL,
    B bit NOT NULL, C bit NOT NULL, D bit NOT NULL, E bit NOT NULL, F bit NOT NULL,
    TimeResolutionSerie nvarchar COLLATE Cyrillic_General_CI_AS, TimeResolutionNumber int);

CREATE TABLE OperationSpecialDocumentSet (Id integer PRIMARY KEY, Operation_Id integer NOT NULL, SpecialDocument_Id integer,
    SpecialDocumentType_Id integer);
CREATE TABLE PaidActionSet (Id integer PRIMARY KEY, Operation_Id integer NOT NULL);
CREATE TABLE PaymentSet (Id integer PRIMARY KEY, PaidAction_Id integer);
CREATE TABLE SubmittedDocumentSet (Id integer PRIMARY KEY, Operation_Id integer NOT NULL);
CREATE TABLE PhotocopySet (Id integer PRIMARY KEY, Object_Id integer NOT NULL, ObjectType nvarchar COLLATE Cyrillic_General_CI_AS);
CREATE TABLE SurrenderedGrzSet (Id integer PRIMARY KEY, Operation_Id integer NOT NULL);
CREATE TABLE StealingSpecialDocumentSet (Id integer PRIMARY KEY, Operation_Id integer NOT NULL);
CREATE TABLE GISGMPChargeReferenceSet (Id integer PRIMARY KEY, Operation_Id integer NOT NULL, Charge_Id integer,
    PaymentDocument_Id integer);

CREATE TABLE EducationDocumentSet (Id integer PRIMARY KEY, Number nvarchar COLLATE Cyrillic_General_CI_AS, Type nvarchar COLLATE Cyrillic_General_CI_AS, Issued nvarchar COLLATE Cyrillic_General_CI_AS, Categories nvarchar COLLATE Cyrillic_General_CI_AS,
    Qualification nvarchar COLLATE Cyrillic_General_CI_AS, IssueDate datetime, PhysicalPerson_Id integer, Inspectorate_Id integer);
CREATE TABLE EducationDocumentCertificateIssueOperationSet (Id integer PRIMARY KEY, EducationDocument_Id integer NOT NULL,
    CertificateIssueOperation_Id integer NOT NULL);
CREATE TABLE EducationDocumentTypeSet (Id integer PRIMARY KEY, Name nvarchar COLLATE Cyrillic_General_CI_AS);
CREATE TABLE ReasonIssuedSet (Id integer PRIMARY KEY, Name nvarchar COLLATE Cyrillic_General_CI_AS);
CREATE TABLE CategorySet (Id integer PRIMARY KEY, Name nvarchar COLLATE Cyrillic_General_CI_AS);
CREATE TABLE CertificateSpecialMarkSet (Id integer PRIMARY KEY, Name nvarchar COLLATE Cyrillic_General_CI_AS, Inspectorate_Id integer);
CREATE TABLE CertificateFinallySet (Id integer PRIMARY KEY);
CREATE TABLE RegionOptionSet (Id integer PRIMARY KEY, Value nvarchar COLLATE Cyrillic_General_CI_AS);
CREATE TABLE ExamineeEducationDocumentSet (Id integer PRIMARY KEY, Examinee_Id integer NOT NULL, Institution_Id integer,
    Institution_Guid uniqueidentifier, Serie nvarchar COLLATE Cyrillic_General_CI_AS, Number nvarchar COLLATE Cyrillic_General_CI_AS, Type nvarchar COLLATE Cyrillic_General_CI_AS, Issued nvarchar COLLATE Cyrillic_General_CI_AS, Categories nvarchar COLLATE Cyrillic_General_CI_AS,
    Qualification nvarchar COLLATE Cyrillic_General_CI_AS, IssueDate datetime);
CREATE TABLE ExamineeExamSet (Id integer PRIMARY KEY, Operation_Id integer);
CREATE TABLE EPGUCertificateIssueStatementSet (Id integer PRIMARY KEY, PguId nvarchar COLLATE Cyrillic_General_CI_AS,
    SerieCertificateBefore nvarchar COLLATE Cyrillic_General_CI_AS, NumberCertificateBefore nvarchar COLLATE Cyrillic_General_CI_AS, IssuedCertificateBefore nvarchar COLLATE Cyrillic_General_CI_AS,
    IssueDateCertificateBefore datetime, CategoryCertificateBefore nvarchar COLLATE Cyrillic_General_CI_AS,
    SerieCertificateBeforeNational nvarchar COLLATE Cyrillic_General_CI_AS, NumberCertificateBeforeNational nvarchar COLLATE Cyrillic_General_CI_AS, IssuedCertificateBeforeNational nvarchar COLLATE Cyrillic_General_CI_AS,
    IssueDateCertificateBeforeNational datetime, StateOfExtraditionNational nvarchar COLLATE Cyrillic_General_CI_AS);

-- The database's last rowversion, as SQL Server's @@DBTS: it only grows, so no stamp is handed out twice.
CREATE TABLE RowVersionCounter (Value integer NOT NULL);
INSERT INTO RowVersionCounter VALUES (0);
CREATE TRIGGER trCertificateIssueOperationInsert AFTER INSERT ON OperationSet_CertificateIssueOperation
BEGIN
    UPDATE RowVersionCounter SET Value = Value + 1;
    UPDATE OperationSet_CertificateIssueOperation SET UpdateTimestamp = (SELECT Value FROM RowVersionCounter) WHERE Id = NEW.Id;
END;
CREATE TRIGGER trCertificateIssueOperationUpdate AFTER UPDATE ON OperationSet_CertificateIssueOperation
    WHEN NEW.UpdateTimestamp IS OLD.UpdateTimestamp
BEGIN
    UPDATE RowVersionCounter SET Value = Value + 1;
    UPDATE OperationSet_CertificateIssueOperation SET UpdateTimestamp = (SELECT Value FROM RowVersionCounter) WHERE Id = NEW.Id;
END;

-- Reference rows: DaldeNiaOperationTypeEnum, PlatformSpecialDocumentTypeConsts, region options.
INSERT INTO OperationTypeSet VALUES (1, 'Первичное получение удостоверения'), (2, 'Очередное получение удостоверения'),
    (3, 'Продление, повышение'), (4, 'Повышение с подтверждением обучения');
INSERT INTO SpecialDocumentTypeSet VALUES (1, 'Удостоверение тракториста-машиниста'), (2, 'Временное удостоверение'),
    (3, 'Временное разрешение');
-- 292: months after expiry that a certificate is still noticed; 293: months before expiry.
INSERT INTO RegionOptionSet VALUES (292, '3'), (293, '3');
GO

-- Categories of a certificate or permit as a comma list in fixed order, NULL when none.
CREATE VIEW vwOperationCategories AS
SELECT Id, NULLIF(substr(
    CASE WHEN A THEN ',A' ELSE '' END || CASE WHEN AI THEN ',AI' ELSE '' END || CASE WHEN AII THEN ',AII' ELSE '' END ||
    CASE WHEN AIII THEN ',AIII' ELSE '' END || CASE WHEN AIV THEN ',AIV' ELSE '' END || CASE WHEN B THEN ',B' ELSE '' END ||
    CASE WHEN C THEN ',C' ELSE '' END || CASE WHEN D THEN ',D' ELSE '' END || CASE WHEN E THEN ',E' ELSE '' END ||
    CASE WHEN F THEN ',F' ELSE '' END, 2), '') AS Categories
FROM (SELECT Id, A, AI, AII, AIII, AIV, B, C, D, E, F FROM OperationSet_CommonCertificateOperation
      UNION ALL SELECT Id, A, AI, AII, AIII, AIV, B, C, D, E, F FROM OperationSet_TimeResolutionIssueOperation);
GO

-- Every permanent (IsCertificate 1) and temporary certificate; PersonRank 1 is the person's latest of its kind.
CREATE VIEW vwCertificateOperation AS
SELECT o.Id, o.OperationDate, o.Person_Id AS PersonId, p.Number AS PersonNumber, p.Fullname AS FullName, pp.BirthDate,
    pp.SerieNumberPassport, i.Inspectorate_Id, ins.Code AS CodeInsp, ins.Name AS InspectorateName,
    c.CertificateSerie AS Serie, c.CertificateNumber AS Number, c.CertificateSerie || ' ' || c.CertificateNumber AS SerieNumber,
    c.ReasonIssued, c.MedicalCertificateNumber AS NumberMedical, c.MedicalCertificateIssued AS IssuedMedical,
    c.MedicalCertificateIssueDate AS DateIssuedMedical, cat.Categories, ci.Id IS NOT NULL AS IsCertificate,
    datetime(o.OperationDate, CASE WHEN ci.Id IS NULL THEN '+2 months' ELSE '+10 years' END) AS EndDate, ci.UpdateTimestamp,
    ROW_NUMBER() OVER (PARTITION BY p.Number, ci.Id IS NOT NULL ORDER BY o.OperationDate DESC, o.Id DESC) AS PersonRank
FROM OperationSet_CommonCertificateOperation c
JOIN OperationSet o ON o.Id = c.Id
JOIN vwOperationCategories cat ON cat.Id = c.Id
LEFT JOIN OperationSet_CertificateIssueOperation ci ON ci.Id = c.Id
LEFT JOIN PersonSet p ON p.Id = o.Person_Id
LEFT JOIN PersonSet_PhysicalPerson pp ON pp.Id = o.Person_Id
LEFT JOIN InspectorSet i ON i.Id = o.Inspector_Id
LEFT JOIN InspectorateSet ins ON ins.Id = i.Inspectorate_Id;
GO

CREATE VIEW vwCertificate AS
SELECT 'Удостоверение' AS Type, IsCertificate, Serie, Number, Categories, OperationDate AS DateIssued, NULL AS StartDate, EndDate, Id,
    NumberMedical, IssuedMedical, DateIssuedMedical, PersonId, PersonNumber, Inspectorate_Id,
    NULL AS SpecialNotes, NULL AS PauseBegin, NULL AS PauseEnd
FROM vwCertificateOperation WHERE IsCertificate = 1;
GO

CREATE VIEW vwTempCertificate AS
SELECT 'Временное удостоверение' AS Type, IsCertificate, Serie, Number, Categories, OperationDate AS DateIssued,
    OperationDate AS StartDate, EndDate, Id, NumberMedical, IssuedMedical, DateIssuedMedical, PersonId, PersonNumber,
    Inspectorate_Id, NULL AS SpecialNotes, NULL AS PauseBegin, NULL AS PauseEnd
FROM vwCertificateOperation WHERE IsCertificate = 0;
GO

-- Register rows; IsNotValid is 1 when the certificate was surrendered or stolen or a later one exists.
CREATE VIEW vwRegisterCertificateOperation AS
SELECT Id, OperationDate, FullName, BirthDate, SerieNumber, SerieNumberPassport, ReasonIssued, Categories, Inspectorate_Id,
    CodeInsp, EndDate, IsCertificate, PersonRank,
    PersonRank > 1 OR EXISTS (SELECT 1 FROM SurrenderedGrzSet s WHERE s.Operation_Id = c.Id)
        OR EXISTS (SELECT 1 FROM StealingSpecialDocumentSet s WHERE s.Operation_Id = c.Id) AS IsNotValid
FROM vwCertificateOperation c;
GO

CREATE VIEW vwRegisterCertificate AS SELECT * FROM vwRegisterCertificateOperation WHERE IsCertificate = 1;
GO
CREATE VIEW vwRegisterTempCertificate AS SELECT * FROM vwRegisterCertificateOperation WHERE IsCertificate = 0;
GO
CREATE VIEW vwRegisterCertificateActual AS SELECT * FROM vwRegisterCertificate WHERE PersonRank = 1;
GO
CREATE VIEW vwInvalidCertificate AS SELECT * FROM vwRegisterCertificate;
GO
CREATE VIEW vwCertificateActualForGeps AS SELECT * FROM vwRegisterCertificateActual;
GO

CREATE VIEW vwCertificateWithPersonInfo AS
SELECT Id, PersonNumber, FullName AS PersonName, BirthDate, Serie, Number, Inspectorate_Id, InspectorateName
FROM vwCertificateOperation WHERE IsCertificate = 1 AND PersonRank = 1;
GO

CREATE VIEW vwCertificateExport AS
SELECT Id, Serie, Number, FullName AS PersonName, OperationDate AS DateIssued, UpdateTimestamp
FROM vwCertificateOperation WHERE IsCertificate = 1;
GO

CREATE VIEW vwTimeResolution AS
SELECT o.Id, p.Number AS PersonNumber, p.Fullname AS FullName, t.TimeResolutionSerie AS Serie, t.TimeResolutionNumber AS Number,
    cat.Categories, o.OperationDate AS DateIssued, o.OperationDate, i.Inspectorate_Id
FROM OperationSet_TimeResolutionIssueOperation t
JOIN OperationSet o ON o.Id = t.Id
JOIN vwOperationCategories cat ON cat.Id = t.Id
LEFT JOIN PersonSet p ON p.Id = o.Person_Id
LEFT JOIN InspectorSet i ON i.Id = o.Inspector_Id;
GO
CREATE VIEW vwRegisterTimeResolutionIssueOperation AS SELECT * FROM vwTimeResolution;
GO

CREATE VIEW vwUnitedPersonRestriction AS SELECT PersonName, BirthDate, INN, Restriction FROM PersonRestrictionSet;
GO
CREATE VIEW vwPersonLight AS
SELECT p.Id, p.Fullname AS Name, pp.BirthDate FROM PersonSet p LEFT JOIN PersonSet_PhysicalPerson pp ON pp.Id = p.Id;
GO

-- Issues counted by the register functions: 1 permanent, 0 temporary certificates, 2 permits.
CREATE VIEW vwRegisterIssue AS
SELECT IsCertificate AS Kind, OperationDate AS DateIssued, Inspectorate_Id FROM vwCertificateOperation
UNION ALL SELECT 2, DateIssued, Inspectorate_Id FROM vwTimeResolution;
GO

CREATE FUNCTION fnReportReasonIssued(@inspectorate_Id bigint, @beginDate datetime, @endDate datetime)
RETURNS TABLE AS RETURN (
    SELECT ReasonIssued, COUNT(*) AS Count FROM vwCertificateOperation
    WHERE (@inspectorate_Id IS NULL OR Inspectorate_Id = @inspectorate_Id)
        AND OperationDate >= IFNULL(@beginDate, OperationDate) AND OperationDate <= IFNULL(@endDate, OperationDate)
    GROUP BY ReasonIssued
)
GO

-- Every month from the start's to the end's, with the issues of that kind counted in it.
CREATE FUNCTION fnGetRegisterIssueByMonth(@kind int, @start datetime, @end datetime, @inspectorate_Id bigint)
RETURNS TABLE AS RETURN (
    WITH RECURSIVE Months(CurrentMonth) AS (
        SELECT date(@start, 'start of month')
        UNION ALL SELECT date(CurrentMonth, '+1 month') FROM Months WHERE date(CurrentMonth, '+1 month') <= @end)
    SELECT CurrentMonth, (SELECT COUNT(*) FROM vwRegisterIssue r WHERE r.Kind = @kind
            AND r.DateIssued >= CurrentMonth AND r.DateIssued < date(CurrentMonth, '+1 month')
            AND (@inspectorate_Id IS NULL OR r.Inspectorate_Id = @inspectorate_Id)) AS CertificatesCount
    FROM Months
)
GO

CREATE FUNCTION fnGetRegisterIssueByYear(@kind int, @start datetime, @end datetime, @inspectorate_Id bigint)
RETURNS TABLE AS RETURN (
    SELECT date(CurrentMonth, 'start of year') AS CurrentYear, SUM(CertificatesCount) AS CertificatesCount
    FROM fnGetRegisterIssueByMonth(@kind, @start, @end, @inspectorate_Id) GROUP BY date(CurrentMonth, 'start of year')
)
GO

CREATE FUNCTION fnGetRegisterCertificateByMonth(@start datetime, @end datetime, @inspectorate_Id bigint)
RETURNS TABLE AS RETURN (SELECT * FROM fnGetRegisterIssueByMonth(1, @start, @end, @inspectorate_Id))
GO
CREATE FUNCTION fnGetRegisterTempCertificateByMonth(@start datetime, @end datetime, @inspectorate_Id bigint)
RETURNS TABLE AS RETURN (SELECT * FROM fnGetRegisterIssueByMonth(0, @start, @end, @inspectorate_Id))
GO
CREATE FUNCTION fnGetRegisterTimeResolutionByMonth(@start datetime, @end datetime, @inspectorate_Id bigint)
RETURNS TABLE AS RETURN (SELECT * FROM fnGetRegisterIssueByMonth(2, @start, @end, @inspectorate_Id))
GO
CREATE FUNCTION fnGetRegisterCertificateByYear(@start datetime, @end datetime, @inspectorate_Id bigint)
RETURNS TABLE AS RETURN (SELECT * FROM fnGetRegisterIssueByYear(1, @start, @end, @inspectorate_Id))
GO
CREATE FUNCTION fnGetRegisterTempCertificateByYear(@start datetime, @end datetime, @inspectorate_Id bigint)
RETURNS TABLE AS RETURN (SELECT * FROM fnGetRegisterIssueByYear(0, @start, @end, @inspectorate_Id))
GO
CREATE FUNCTION fnGetRegisterTimeResolutionByYear(@start datetime, @end datetime, @inspectorate_Id bigint)
RETURNS TABLE AS RETURN (SELECT * FROM fnGetRegisterIssueByYear(2, @start, @end, @inspectorate_Id))
GO
