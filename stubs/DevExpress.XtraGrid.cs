// Stand-in for the DevExpress grid (not served by any registry here): a GridControl over a WinForms
// DataGridView, with only the members that this project calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        private readonly DataGridView _table = new DataGridView
        {
            Dock = DockStyle.Fill,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false
        };

        public GridControl()
        {
            Controls.Add(_table);
            MainView = new GridView(_table);
        }

        public GridView MainView { get; }

        // The forms hand the grid a DataTable and read the same table back.
        public object DataSource
        {
            get { return _table.DataSource; }
            set { _table.DataSource = value; }
        }

        /// <summary>
        /// BeginInit and EndInit do nothing in this stub, whereas the DevExpress GridControl defers
        /// its layout updates between them.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public sealed class GridColumn
    {
        private DataGridViewColumn _column;

        internal GridColumn(DataGridViewColumn column) { _column = column; }

        public string FieldName { get { return _column.DataPropertyName; } }
        public string Caption { get { return _column.HeaderText; } set { _column.HeaderText = value; } }
        public bool Visible { get { return _column.Visible; } set { _column.Visible = value; } }

        // A combo editor makes the column offer its items by caption and store their values.
        public RepositoryItemImageComboBox ColumnEdit
        {
            set
            {
                var combo = new DataGridViewComboBoxColumn
                {
                    CellTemplate = new ImageComboBoxCell(),
                    Name = _column.Name,
                    DataPropertyName = _column.DataPropertyName,
                    HeaderText = _column.HeaderText,
                    DataSource = value.Items,
                    DisplayMember = "Description",
                    ValueMember = "Value"
                };
                DataGridView grid = _column.DataGridView;
                int index = _column.Index;
                grid.Columns.RemoveAt(index);
                grid.Columns.Insert(index, combo);
                _column = combo;
            }
        }
    }

    // Shows a value by its item's caption and takes a chosen caption back as the item's value.
    internal sealed class ImageComboBoxCell : DataGridViewComboBoxCell
    {
        private IEnumerable<ImageComboBoxItem> Choices { get { return (IEnumerable<ImageComboBoxItem>)DataSource; } }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            return Choices.FirstOrDefault(item => Equals(item.Value, value))?.Description ?? string.Empty;
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
            TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            return Choices.First(item => item.Description == (string)formattedValue).Value;
        }
    }

    public sealed class GridColumnCollection
    {
        private readonly DataGridView _table;
        internal GridColumnCollection(DataGridView table) { _table = table; }

        public GridColumn this[string fieldName]
        {
            get
            {
                DataGridViewColumn column = _table.Columns.Cast<DataGridViewColumn>()
                    .FirstOrDefault(c => c.DataPropertyName == fieldName);
                return column == null ? null : new GridColumn(column);
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public sealed class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(GridColumn column, object value)
        {
            Column = column;
            Value = value;
        }

        public GridColumn Column { get; }
        public object Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public sealed class GridOptionsView
    {
        /// <summary>
        /// Both flags are only stored in this stub and change nothing on screen; in DevExpress they
        /// show or hide the group panel and the footer.
        /// </summary>
        public bool ShowGroupPanel { get; set; }
        public bool ShowFooter { get; set; }
    }

    public class GridView
    {
        private readonly DataGridView _table;

        internal GridView(DataGridView table)
        {
            _table = table;
            Columns = new GridColumnCollection(table);
            // shows the bound row's column errors at their cells
            _table.CellFormatting += (sender, e) =>
            {
                if (e.RowIndex >= 0)
                    _table[e.ColumnIndex, e.RowIndex].ErrorText =
                        GetDataRow(e.RowIndex).GetColumnError(_table.Columns[e.ColumnIndex].DataPropertyName);
            };
            _table.CellValueChanged += (sender, e) =>
            {
                if (e.RowIndex < 0) return;
                // an edit is posted to its row at once, as the grid does when the cell is left
                ((DataRowView)_table.Rows[e.RowIndex].DataBoundItem).EndEdit();
                CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(
                    Columns[_table.Columns[e.ColumnIndex].DataPropertyName], _table[e.ColumnIndex, e.RowIndex].Value));
            };
        }

        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        /// <summary>
        /// These heights are kept but never applied to the DataGridView here, whereas DevExpress
        /// sizes the column header panel and the footer by them.
        /// </summary>
        public int ColumnPanelRowHeight { get; set; }
        public int FooterPanelHeight { get; set; }
        public GridColumnCollection Columns { get; }

        public event CellValueChangedEventHandler CellValueChanged;

        public int FocusedRowHandle
        {
            // With no current cell this stub gives -1, while DevExpress reports
            // GridControl.InvalidRowHandle when no row is focused.
            get { return _table.CurrentCell == null ? -1 : _table.CurrentCell.RowIndex; }
            set { _table.CurrentCell = _table.Rows[value].Cells.Cast<DataGridViewCell>().First(c => c.Visible); }
        }

        private DataRow GetDataRow(int rowHandle)
        {
            return ((DataRowView)_table.Rows[rowHandle].DataBoundItem).Row;
        }

        public DataRow GetFocusedDataRow()
        {
            return FocusedRowHandle < 0 ? null : GetDataRow(FocusedRowHandle);
        }

        public object GetFocusedRowCellValue(string fieldName)
        {
            return GetFocusedDataRow()?[fieldName];
        }
    }
}
