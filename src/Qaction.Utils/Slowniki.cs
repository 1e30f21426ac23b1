using System.ComponentModel;

namespace Qaction
{
    /// <summary>What a form is opened for.</summary>
    public enum EditMode
    {
        NowyRekord,
        EdycjaRekordu,
        Kopiowanie
    }

    /// <summary>The section of an import template that a row belongs to (stored in SiiIdDzialu).</summary>
    public enum GridKind
    {
        ImportKolumny,
        ImportWiersze
    }

    /// <summary>The trade document types an import template can be used in.</summary>
    public enum DocumentType
    {
        [Description("(nie wybrano)")] NieWybrano,
        [Description("Faktura zakupu")] FakturaZakupu,
        [Description("Przyjęcie zewnętrzne")] PrzyjecieZewnetrzne,
        [Description("Zamówienie do dostawcy")] ZamowienieDoDostawcy,
        [Description("Faktura sprzedaży")] FakturaSprzedazy,
        [Description("Wydanie zewnętrzne")] WydanieZewnetrzne
    }

    /// <summary>The fields of a template's mandatory columns.</summary>
    public enum eDzialKontrahent
    {
        [Description("Symbol")] Symbol = 1
    }

    /// <summary>The fields of a template's additional columns.</summary>
    public enum eDzialKolumny
    {
        [Description("Symbol magazynu")] SymbolMagazyn = 2,
        [Description("Symbol towaru")] SymbolTowaru = 5,
        [Description("Nazwa towaru")] NazwaTowaru = 30,
        [Description("Cena zakupu")] CenaZakupu = 35
    }
}
