using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace Qaction.Utils
{
    /// <summary>The grid the forms use, bound to a DataTable.</summary>
    public class GridPodstawowy : GridControl
    {
        /// <summary>Adds a row at the end of the bound table and focuses it.</summary>
        public void ViewAddRow()
        {
            DataTable tabela = (DataTable)DataSource;
            tabela.Rows.Add(tabela.NewRow());
            MainView.FocusedRowHandle = tabela.Rows.Count - 1;
        }

        /// <summary>Takes the focused row out of the bound table.</summary>
        public void ViewDeleteFocusedRow()
        {
            DataRow wiersz = MainView.GetFocusedDataRow();
            wiersz.Table.Rows.Remove(wiersz);
        }
    }

    /// <summary>Loads a section of an import template into a grid.</summary>
    public static class GridLoader
    {
        /// <summary>
        /// Reads the section's rows of the template into a table with the columns Id (the row's SiiId,
        /// 0 for a new row), SiiIdPola, SiiCol1 and SiiRow1, and lets the field column offer the
        /// section's fields by caption.
        /// </summary>
        public static void Load(GridPodstawowy grid, int idSzablonu, GridKind dzial)
        {
            DataTable zapisane = MsSqlU.ExeComToDataTable(
                "SELECT SiiId, SiiIdPola, SiiCol1, SiiRow1 FROM Zzzqa_Mgi_SzabImpItem" +
                " WHERE SiiIdSzablonu = @p0 AND SiiIdDzialu = @p1 ORDER BY SiiId", idSzablonu, (int)dzial);

            var tabela = new DataTable();
            foreach (string kolumna in new[] { "Id", ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola),
                         ColumnNames.Name(ColumnNames.ItemColumns.SiiCol1), ColumnNames.Name(ColumnNames.ItemColumns.SiiRow1) })
                tabela.Columns.Add(kolumna, typeof(int)).DefaultValue = 0;
            foreach (DataRow wiersz in zapisane.Rows)
                tabela.Rows.Add(wiersz.ItemArray);
            tabela.AcceptChanges();
            grid.DataSource = tabela;

            GridView widok = grid.MainView;
            widok.Columns["Id"].Visible = false;
            widok.Columns[ColumnNames.Name(ColumnNames.ItemColumns.SiiCol1)].Caption = "Kolumna";
            widok.Columns[ColumnNames.Name(ColumnNames.ItemColumns.SiiRow1)].Caption = "Wiersz";
            var pola = new RepositoryItemImageComboBox();
            foreach (Enum pole in Enum.GetValues(dzial == GridKind.ImportKolumny ? typeof(eDzialKontrahent) : typeof(eDzialKolumny)))
                pola.Items.Add(new ImageComboBoxItem(EnumU.Opis(pole), Convert.ToInt32(pole), -1));
            widok.Columns[ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola)].Caption = "Pole";
            widok.Columns[ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola)].ColumnEdit = pola;
        }
    }

    /// <summary>A validation rule that fails while the combo's value is 0 (nothing chosen).</summary>
    public class VrNieZerowyIndeksCombo : ValidationRule
    {
        public VrNieZerowyIndeksCombo(string komunikat)
        {
            ErrorText = komunikat;
        }

        public override bool Validate(Control control, object value)
        {
            return Convert.ToInt32(value) != 0;
        }
    }
}
