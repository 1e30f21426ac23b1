/// <summary>
/// Defines 28 named record kinds with implicit values numbered from zero, so NieWybrano is 0 and
/// the default; inserting or reordering members shifts the numbers of every member after it.
/// </summary>
public enum RecordKind
{
    NieWybrano,
    Zest_Import,
    ImportTemplate,
    Zest_UsunNiezrealizZk,
    kh__Kontrahent,    
    Zzzqa_Srw_Urzadzenie,
    Zzzqa_Srw_Zlecenie,
    OrderQuote,
    Zzzqa_Srw_ZlStatus,
    Zzzqa_Srw_SlZlStatus,
    Zzzqa_Srw_SlTekstow,
    Zzzqa_Srw_Szablony,
    Zest_NadawStatusow,
    Zzzqa_Srw_ZlecWstepne,
    LanguageDictionary,
    Zzzqa_Srw_Tlumaczenia,
    adr__Ewid,
    Zzzqa_Mgi_Ustawienia,
    Zzzqa_Mgi_Pamietanie,
    Zzzqa_Mgi_SzabImpItem,
    Zzzqa_Srw_Teksty,
    kh_Pracownik,
    tw__Towar,
    Zzzqa_Srw_UstawieniaWww,
    Changes,
    Zzzqa_Srw_UpsListPrzew,
    UpsDefaults,
    Zzzqa_Srw_ZlListPrzew
}
