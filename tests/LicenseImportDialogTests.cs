/*
 * Checks that the activation import refuses bad files without saving anything. Three .kop files
 * are made: two by KopFile as schema-carrying XML tables and one as plain text. Ui.Run presses
 * Autoryzuj once per file, feeds each path to the file dialog and records every message box
 * caption; a fourth press cancels the file dialog. At the end the dialog must still be visible and
 * QTB_MitevexKody must be empty.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Qaction.Utils;
using Xunit;

/// <summary>The activation-file import, as the start opens it: every file here is refused.</summary>
public class LicenseImportDialogTests
{
    // A table written as XML with its schema, as an activation file is; these values do not pass.
    private static string KopFile(string sposobKoercji, string iZewnetrzny)
    {
        var table = new DataTable("kod");
        table.Columns.Add("sposobKoercji");
        table.Columns.Add("iZewnetrzny");
        table.Rows.Add(sposobKoercji, iZewnetrzny);
        string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".kop");
        // WriteSchema stores the column definitions with the row, so a reader can rebuild the
        // "kod" table from the file alone.
        table.WriteXml(file, XmlWriteMode.WriteSchema);
        return file;
    }

    [Fact]
    public void RefusedFilesLeaveTheDialogOpenAndWriteNothing()
    {
        Ui.FreshDatabase();
        string wrongForm = KopFile("123456", new string('0', 32));
        string wrongChecksum = KopFile("303ABC", "FF" + new string('0', 30));
        string notActivation = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".kop");
        File.WriteAllText(notActivation, "to nie jest plik aktywacyjny");
        var captions = new List<string>();
        bool openAtTheEnd = false;

        using (Form form = Program.CreateForm(new[] { "licence" }))
            Ui.Run(form,
                Ui.On<LicenseImportDialog>(d => Ui.Press(d, "Autoryzuj")),
                Ui.FileDialog(wrongForm),
                Ui.MessageBox(captions.Add),
                Ui.On<LicenseImportDialog>(d => Ui.Press(d, "Autoryzuj")),
                Ui.FileDialog(wrongChecksum),
                Ui.MessageBox(captions.Add),
                Ui.On<LicenseImportDialog>(d => Ui.Press(d, "Autoryzuj")),
                Ui.FileDialog(notActivation),
                Ui.MessageBox(captions.Add),
                Ui.On<LicenseImportDialog>(d => Ui.Press(d, "Autoryzuj")),
                Ui.FileDialog(null),
                Ui.On<LicenseImportDialog>(d =>
                {
                    openAtTheEnd = d.Visible;
                    Ui.Press(d, "Wyjdź");
                }));

        // The cancelled fourth dialog adds no caption, so exactly three captions are expected, in
        // the order the files were offered.
        Assert.Equal(new[] { "Uwaga", "Uwaga", "Błąd" }, captions);
        Assert.True(openAtTheEnd);
        Assert.Equal(0, MsSqlU.ExeComToInt("SELECT COUNT(*) FROM QTB_MitevexKody"));
    }
}
