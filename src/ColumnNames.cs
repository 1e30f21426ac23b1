using System;

/// <summary>
/// The column names the SQL uses, one nested enum a table; Name gives the name the grids' tables use.
/// </summary>
public static class ColumnNames
{
    public enum eadr { adr_Id, adr_NIP }

    public enum TemplateColumns { SiId, SiNazwa, SiTypDok }

    public enum ItemColumns { SiiId, SiiIdSzablonu, SiiIdDzialu, SiiIdPola, SiiCol1, SiiRow1 }

    public static string Name(Enum kolumna)
    {
        return kolumna.ToString();
    }
}
