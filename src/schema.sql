-- Tables the dialogs use (SQL Server).
CREATE TABLE ImportTemplate (
    SiId INT IDENTITY(1,1) PRIMARY KEY,
    SiNazwa NVARCHAR(100) NOT NULL,
    SiTypDok INT NOT NULL
);

CREATE TABLE Zzzqa_Mgi_SzabImpItem (
    SiiId INT IDENTITY(1,1) PRIMARY KEY,
    SiiIdSzablonu INT NOT NULL,
    SiiIdDzialu INT NOT NULL,
    SiiIdPola INT NOT NULL,
    SiiCol1 INT NOT NULL,
    SiiRow1 INT NOT NULL
);

CREATE TABLE QTB_MitevexKody (
    Kod NVARCHAR(100),
    Wplyw NVARCHAR(100),
    LicUzytk NVARCHAR(100),
    Dost NVARCHAR(100),
    adr_NrDomu NVARCHAR(50),
    adr_Wojwodztwo NVARCHAR(50),
    adr_Kraj NVARCHAR(50),
    adr_MIASTO NVARCHAR(100),
    adr_Nip NVARCHAR(20),
    adr_KOD NVARCHAR(10),
    adr_Ulica NVARCHAR(100),
    iZewnetrzny NVARCHAR(32)
);

CREATE TABLE adr__Ewid (
    adr_Ident INT NOT NULL,
    adr_NIP NVARCHAR(20)
);

CREATE TABLE cdn.adresy (
    adr_Id INT NOT NULL,
    adr_Ident INT NOT NULL
);
