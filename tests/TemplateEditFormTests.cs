/*
 * Drives TemplateEditForm as a user would and checks what lands in the database. Each test starts
 * from Ui.FreshDatabase and opens the form through Program.CreateForm with "new", or with "edit"
 * or "copy" plus a template id. Ui.Run then plays a queue of steps that fill the two grids, click
 * links and buttons, and answer refusals. After the form closes, Templates and Items read
 * ImportTemplate and Zzzqa_Mgi_SzabImpItem back as short strings, so one Assert.Equal compares a
 * whole saved state. Shown, Error and Invalid read the form's state while it is still open.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Qaction.Utils;
using Xunit;

/// <summary>The template editor's jobs, through the forms as the start creates them, on a fresh database.</summary>
public class TemplateEditFormTests
{
    /// <summary>
    /// These names serve twice: as the grids' DataPropertyName, which Ui.Type uses to pick a cell,
    /// and as columns of the saved item rows.
    /// </summary>
    private const string Field = "SiiIdPola", Column = "SiiCol1", Row = "SiiRow1";

    // A new template as a user fills it: the upper row and both lower rows get their cells.
    private static void CreateNew(string name, int first)
    {
        using (Form form = Program.CreateForm(new[] { "new" }))
            Ui.Run(form, Ui.On<TemplateEditForm>(f =>
            {
                f.NameEdit.Text = name;
                Ui.Choose(Ui.Find<ComboBox>(f, "cbTyp"), "Faktura zakupu");
                DataGridView upper = Ui.Cells(f, "gvKolumny1"), lower = Ui.Cells(f, "gvKolumny2");
                // For first = 1 the upper row gets column 1, the lower rows columns 2 and 3, and
                // Items(1) later reads "0:1:1:2 1:5:2:5 1:2:3:5".
                Ui.Type(upper, 0, Column, first.ToString());
                Ui.Type(upper, 0, Row, "2");
                Ui.Type(lower, 0, Column, (first + 1).ToString());
                Ui.Type(lower, 1, Column, (first + 2).ToString());
                // Only lower row 0 gets a row number, yet both lower rows are saved with 5,
                // because the lower grid keeps one row number for all its rows.
                Ui.Type(lower, 0, Row, "5");
                Ui.Press(f, "OK");
            }));
    }

    private static string Templates()
    {
        // Each template reads as id:name:type, joined by ", ". An empty table gives "", which the
        // cancel tests rely on.
        return string.Join(", ", MsSqlU.ExeComToDataTable("SELECT SiId, SiNazwa, SiTypDok FROM ImportTemplate ORDER BY SiId")
            .Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[1] + ":" + r[2]));
    }

    // The template's rows as section:field:column:row, in the order they were saved.
    private static string Items(int template)
    {
        // @p0 takes the template id. Ordering by SiiId lists the items in save order, so a row
        // added in the editor shows up last.
        return string.Join(" ", MsSqlU.ExeComToDataTable(
                "SELECT SiiIdDzialu, SiiIdPola, SiiCol1, SiiRow1 FROM Zzzqa_Mgi_SzabImpItem WHERE SiiIdSzablonu = @p0 ORDER BY SiiId", template)
            .Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[1] + ":" + r[2] + ":" + r[3]));
    }

    [Fact]
    public void NewTemplatesAreSavedEachOnItsOwnId()
    {
        Ui.FreshDatabase();
        CreateNew("Hurtownia A", 1);
        CreateNew("Hurtownia B", 11);

        // Fresh databases number templates from 1, and "Faktura zakupu" is stored as type 1 for
        // both.
        Assert.Equal("1:Hurtownia A:1, 2:Hurtownia B:1", Templates());
        Assert.Equal("0:1:1:2 1:5:2:5 1:2:3:5", Items(1));
        Assert.Equal("0:1:11:2 1:5:12:5 1:2:13:5", Items(2));
    }

    private static string Shown(DataGridView cells)
    {
        // The field column shows its caption through FormattedValue, while column and row give
        // their raw values.
        return string.Join(", ", cells.Rows.Cast<DataGridViewRow>().Select(r =>
            r.Cells[Field].FormattedValue + ":" + r.Cells[Column].Value + ":" + r.Cells[Row].Value));
    }

    private static string Error(DataGridView cells, int row, string field)
    {
        // The rule messages sit on the bound DataRow's column, not on the grid cell, and an empty
        // string means no error.
        return ((DataRowView)cells.Rows[row].DataBoundItem).Row.GetColumnError(field);
    }

    [Fact]
    public void EditUpdatesTheTemplateAndItsRows()
    {
        Ui.FreshDatabase();
        CreateNew("Hurtownia A", 1);

        // A purchase price needs the goods' name; a row that fails to save keeps the form open.
        string caption = null;
        using (Form form = Program.CreateForm(new[] { "edit", "1" }))
            Ui.Run(form,
                Ui.On<TemplateEditForm>(f =>
                {
                    // Editing reloads the saved name, type and both grids from template 1.
                    Assert.Equal("Hurtownia A", f.NameEdit.Text);
                    Assert.Equal("Faktura zakupu", Ui.Find<ComboBox>(f, "cbTyp").Text);
                    DataGridView upper = Ui.Cells(f, "gvKolumny1"), lower = Ui.Cells(f, "gvKolumny2");
                    Assert.Equal("Symbol:1:2", Shown(upper));
                    Assert.Equal("Symbol towaru:2:5, Symbol magazynu:3:5", Shown(lower));
                    f.NameEdit.Text = "Hurtownia C";
                    Ui.Type(upper, 0, Column, "7");
                    ((DataRowView)upper.Rows[0].DataBoundItem).Row[Row] = DBNull.Value; // a cleared cell
                    // Dodaj appends lower row 2, which then gets a field and a column.
                    Ui.Link(f, "gvKolumny2", "Dodaj");
                    Ui.Type(lower, 2, Field, "Cena zakupu");
                    Ui.Type(lower, 2, Column, "9");
                    Ui.Press(f, "OK");
                }),
                Refused("gvKolumny2", 2, Field, "Jeżeli występuje kolumna Cena zakupu to musi być kolumna nazwa towaru.",
                    f => Ui.Type(Ui.Cells(f, "gvKolumny2"), 2, Field, "Nazwa towaru")),
                Ui.MessageBox(c => caption = c),
                Ui.On<TemplateEditForm>(f =>
                {
                    // Typing the row number back lets the third OK save and close the form.
                    Ui.Type(Ui.Cells(f, "gvKolumny1"), 0, Row, "2");
                    Ui.Press(f, "OK");
                }));
        Assert.Equal("Błąd", caption);
        Assert.Equal("1:Hurtownia C:1", Templates());
        // The name, the upper column 7 and the appended row (stored as field 30, column 9) are
        // saved. The new row took row 5 from the lower grid's shared row number.
        Assert.Equal("0:1:7:2 1:5:2:5 1:2:3:5 1:30:9:5", Items(1));

        using (Form form = Program.CreateForm(new[] { "edit", "1" }))
            Ui.Run(form, Ui.On<TemplateEditForm>(f =>
            {
                DataGridView lower = Ui.Cells(f, "gvKolumny2");
                // Usuń acts on the current cell's row, so row 2, the one added above, is the one
                // removed.
                lower.CurrentCell = lower[Column, 2];
                Ui.Link(f, "gvKolumny2", "Usuń");
                Ui.Press(f, "OK");
            }));
        // Saving after the removal deletes that item row from the table.
        Assert.Equal("0:1:7:2 1:5:2:5 1:2:3:5", Items(1));
    }

    [Fact]
    public void CopyMakesANewTemplateUnderANewName()
    {
        Ui.FreshDatabase();
        CreateNew("Hurtownia A", 1);

        // Copy opens with template 1's type and grids. After the first OK, the next step again
        // finds a TemplateEditForm on top, still named "Hurtownia A", and nothing has been saved
        // yet.
        using (Form form = Program.CreateForm(new[] { "copy", "1" }))
            Ui.Run(form,
                Ui.On<TemplateEditForm>(f =>
                {
                    Assert.Equal("Faktura zakupu", Ui.Find<ComboBox>(f, "cbTyp").Text);
                    Assert.Equal("Symbol:1:2", Shown(Ui.Cells(f, "gvKolumny1")));
                    Assert.Equal("Symbol towaru:2:5, Symbol magazynu:3:5", Shown(Ui.Cells(f, "gvKolumny2")));
                    Ui.Press(f, "OK");
                }),
                Ui.On<TemplateEditForm>(f =>
                {
                    Assert.Equal("Hurtownia A", f.NameEdit.Text);
                    Assert.Equal("1:Hurtownia A:1", Templates());
                    // The copy needs a name of its own; it is saved only after the rename and the
                    // second OK.
                    f.NameEdit.Text = "Hurtownia D";
                    Ui.Press(f, "OK");
                }));

        Assert.Equal("1:Hurtownia A:1, 2:Hurtownia D:1", Templates());
        Assert.Equal("0:1:1:2 1:5:2:5 1:2:3:5", Items(1));
        // The copy gets the same item rows under id 2, and the original's items are left
        // unchanged.
        Assert.Equal("0:1:1:2 1:5:2:5 1:2:3:5", Items(2));
    }

    [Fact]
    public void RowLinksAddAndRemoveRowsAndKeepTheRowNumber()
    {
        Ui.FreshDatabase();
        using (Form form = Program.CreateForm(new[] { "new" }))
            Ui.Run(form, Ui.On<TemplateEditForm>(f =>
            {
                DataGridView upper = Ui.Cells(f, "gvKolumny1"), lower = Ui.Cells(f, "gvKolumny2");
                Ui.Link(f, "gvKolumny1", "Dodaj");
                // A row added by Dodaj has no field, which shows as a space, and zeros for its
                // column and row.
                Assert.Equal(" :0:0", Shown(upper).Split(',')[1]);
                Ui.Link(f, "gvKolumny1", "Usuń");
                upper.CurrentCell = upper[Column, 0];
                // After the added row is gone, Usuń on row 0 leaves it in place: a single Symbol
                // row stays.
                Ui.Link(f, "gvKolumny1", "Usuń");
                Assert.Equal("Symbol:0:0", Shown(upper));

                // Typing 4 on lower row 1 shows 4 on both lower rows, since they share one row
                // number.
                Ui.Type(lower, 1, Row, "4");
                Assert.Equal("Symbol towaru:0:4, Symbol magazynu:0:4", Shown(lower));
                Ui.Link(f, "gvKolumny2", "Dodaj");
                // A lower row added afterwards takes that shared row number, 4.
                Assert.Equal(" :0:4", Shown(lower).Split(',')[2]);
                Ui.Link(f, "gvKolumny2", "Usuń");
                foreach (int row in new[] { 0, 1 })
                {
                    lower.CurrentCell = lower[Column, row];
                    // Usuń on rows 0 and 1 removes neither; both preset lower rows stay, as the
                    // next assert shows.
                    Ui.Link(f, "gvKolumny2", "Usuń");
                }
                Assert.Equal("Symbol towaru:0:4, Symbol magazynu:0:4", Shown(lower));
                // Anuluj closes without saving, so no template exists afterwards.
                Ui.Press(f, "Anuluj");
            }));
        Assert.Equal("", Templates());
    }

    [Fact]
    public void NameAndTypeAreRefused()
    {
        Ui.FreshDatabase();
        CreateNew("Hurtownia A", 1);
        using (Form form = Program.CreateForm(new[] { "new" }))
            Ui.Run(form,
                Ui.On<TemplateEditForm>(f =>
                {
                    // A one-letter name with no type chosen is refused on both controls.
                    f.NameEdit.Text = "A";
                    Ui.Press(f, "OK");
                }),
                Ui.On<TemplateEditForm>(f =>
                {
                    // Invalid sorts the control names, so the order of the expected array does not
                    // depend on the order of validation.
                    Assert.Equal(new[] { "cbTyp", "tbNazwa" }, Invalid(f));
                    f.NameEdit.Text = "Hurtownia A";
                    Ui.Choose(Ui.Find<ComboBox>(f, "cbTyp"), "Faktura zakupu");
                    Ui.Press(f, "OK");
                }),
                Ui.On<TemplateEditForm>(f =>
                {
                    // With a type chosen, only the name is refused, because "Hurtownia A" is
                    // already template 1's name.
                    Assert.Equal(new[] { "tbNazwa" }, Invalid(f));
                    Ui.Press(f, "Anuluj");
                }));
        Assert.Equal("1:Hurtownia A:1", Templates());
    }

    private static string[] Invalid(Form form)
    {
        // The validation provider is a private field of the form, so it is read through
        // reflection.
        var provider = (DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider)typeof(TemplateEditForm)
            .GetField("validationProvider", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form);
        return provider.GetInvalidControls().Select(c => c.Name).OrderBy(n => n).ToArray();
    }

    // After a refused OK: the error at its cell, then the next change and OK again.
    private static Ui.Step Refused(string grid, int row, string field, string error, Action<TemplateEditForm> change)
    {
        // The step runs after a refused OK: it checks the message on the expected cell, makes one
        // change and presses OK again for the next rule.
        return Ui.On<TemplateEditForm>(f =>
        {
            Assert.Equal(error, Error(Ui.Cells(f, grid), row, field));
            change(f);
            Ui.Press(f, "OK");
        });
    }

    // The grids' rules: a row with no field, a field chosen twice, the same spreadsheet cell twice.
    [Fact]
    public void GridRowsAreRefused()
    {
        const string NoField = "Wybierz pole dla kolumny.", Twice = "Powielone wystąpienie dla kolumny.",
            SameCell = "Powielone wystąpienie dla odczytu z excela.";
        Ui.FreshDatabase();
        using (Form form = Program.CreateForm(new[] { "new" }))
            Ui.Run(form,
                Ui.On<TemplateEditForm>(f =>
                {
                    f.NameEdit.Text = "Hurtownia A";
                    Ui.Choose(Ui.Find<ComboBox>(f, "cbTyp"), "Faktura zakupu");
                    // Lower row 1 gets column 1, which the last refusal reuses to build a clash on
                    // the same spreadsheet cell.
                    Ui.Type(Ui.Cells(f, "gvKolumny2"), 1, Column, "1");
                    Ui.Link(f, "gvKolumny1", "Dodaj");
                    Ui.Press(f, "OK");
                }),
                Refused("gvKolumny1", 1, Field, NoField, f => Ui.Type(Ui.Cells(f, "gvKolumny1"), 1, Field, "Symbol")),
                Refused("gvKolumny1", 0, Field, Twice, f => Ui.Link(f, "gvKolumny2", "Dodaj")),
                Refused("gvKolumny2", 2, Field, NoField, f => Ui.Type(Ui.Cells(f, "gvKolumny2"), 2, Field, "Symbol magazynu")),
                Refused("gvKolumny2", 2, Field, Twice, f =>
                {
                    // Once the field is unique, column 1 on lower row 2 repeats row 1's column
                    // under the shared row number.
                    Ui.Type(Ui.Cells(f, "gvKolumny2"), 2, Field, "Nazwa towaru");
                    Ui.Type(Ui.Cells(f, "gvKolumny2"), 2, Column, "1");
                }),
                Ui.On<TemplateEditForm>(f =>
                {
                    DataGridView lower = Ui.Cells(f, "gvKolumny2");
                    Assert.Equal(SameCell, Error(lower, 2, Column));
                    // Only the later row of the clashing pair is marked; row 0, with its own
                    // column, has no error.
                    Assert.Equal("", Error(lower, 0, Column));
                    Ui.Press(f, "Anuluj");
                }));
        Assert.Equal("", Templates());
    }
}
