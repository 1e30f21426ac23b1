/*
 * Provides a DevExpress dialog for creating, editing or copying an import template: a name, a
 * document type and two grids of item definitions, all saved to the database when the user
 * confirms. The constructors fill the document type combo and record the mode and record id. The
 * Load handler then attaches the validators, loads both grids for that id, and either seeds
 * default rows (new record) or reads the template row (edit or copy). On closing with OK, the
 * validation provider and the per-row grid checks all run first. Only if every check passes is the
 * template inserted or updated, its id resolved, and each grid synchronised by ZapiszKolumny.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Qaction;
using Qaction.Utils;

// szalon importu
public sealed class TemplateEditForm : FrmStandart
    {
    public DevExpress.XtraEditors.TextEdit NameEdit;
    public DevExpress.XtraEditors.LabelControl NameLabel;
    /// <summary>
    /// Rules are attached in DodajValidatory during Load and evaluated by Validate() in the closing
    /// handler.
    /// </summary>
    private DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider validationProvider;
    public DevExpress.XtraEditors.LabelControl DocTypeLabel;
    private DevExpress.XtraEditors.ImageComboBoxEdit cbTyp;
    private DevExpress.XtraEditors.SplitContainerControl splitContainerControl2;
    public DevExpress.XtraEditors.LabelControl Panel1TitleLabel;
    private DevExpress.XtraEditors.HyperLinkEdit hlUsunWierszKolumny1;
    private DevExpress.XtraEditors.HyperLinkEdit hlDodajWierszKolumny1;
    private Qaction.Utils.GridPodstawowy gridKolumny1;
    public DevExpress.XtraEditors.LabelControl Panel2TitleLabel;
    private DevExpress.XtraEditors.HyperLinkEdit hlUsunWierszKolumny2;
    private DevExpress.XtraEditors.HyperLinkEdit hlDodajWierszKolumny2;
    private Qaction.Utils.GridPodstawowy gridKolumny2;

    private IContainer components = null;
    // typ formatki
    private EditMode _TypFormatki = EditMode.NowyRekord;

    // id rekordu dla typ edycji
    private int _IdEdytowanegoRekordu = 0;
    /// <summary>
    /// Views are taken from each grid's MainView in the constructor and stay null until then.
    /// </summary>
    private DevExpress.XtraGrid.Views.Grid.GridView gvKolumny1 = null;
    private DevExpress.XtraGrid.Views.Grid.GridView gvKolumny2 = null;

    public TemplateEditForm()
        {
        // Must run before the MainView casts below, because the grids are created inside
        // InitializeComponent.
        InitializeComponent();

        gvKolumny1 = (DevExpress.XtraGrid.Views.Grid.GridView)gridKolumny1.MainView;
        gvKolumny1.OptionsView.ShowGroupPanel = false;
        gvKolumny1.OptionsView.ShowFooter = false;
        gvKolumny1.ColumnPanelRowHeight = 20;
        gvKolumny1.FooterPanelHeight = 20;

        gvKolumny2 = (DevExpress.XtraGrid.Views.Grid.GridView)gridKolumny2.MainView;
        gvKolumny2.OptionsView.ShowGroupPanel = false;
        gvKolumny2.OptionsView.ShowFooter = false;
        gvKolumny2.ColumnPanelRowHeight = 20;
        gvKolumny2.FooterPanelHeight = 20;

        // Only the second grid is hooked, so only its row value is propagated across rows.
        gvKolumny2.CellValueChanged += gvKolumny2_CellValueChanged;

        // zasilam combo itemami
        foreach (DocumentType eTyp in Enum.GetValues(typeof (DocumentType)))
            cbTyp.Properties.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(EnumHelper.Opis(eTyp), (int) eTyp, -1));
        // Each combo item's value is the enum's int, so EditValue holds an int that is later
        // concatenated straight into the INSERT or UPDATE text.
        cbTyp.EditValue = (int) DocumentType.NieWybrano;
        }

    // konstruktor
    public TemplateEditForm(EditMode TypFormatki, int p_IdEdytowanegoRekordu)
        : this()
        {
        // Stored before the form is shown, because the Load and FormClosing handlers both branch
        // on these two values.
        _TypFormatki = TypFormatki;
        _IdEdytowanegoRekordu = p_IdEdytowanegoRekordu;
        }

    protected override void Dispose(bool disposing)
        {
        if (disposing && (components != null))
            {
            components.Dispose();
            }

        base.Dispose(disposing);
        }

    /// <summary>
    /// Designer layout that also wires the four hyperlink OpenLink events to the add and remove
    /// handlers, and Load and FormClosing to the form's handlers.
    /// </summary>
    private void InitializeComponent()
        {
        this.components = new System.ComponentModel.Container();
        this.NameEdit = new DevExpress.XtraEditors.TextEdit();
        this.NameLabel = new DevExpress.XtraEditors.LabelControl();
        this.validationProvider = new DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider(this.components);
        this.DocTypeLabel = new DevExpress.XtraEditors.LabelControl();
        this.cbTyp = new DevExpress.XtraEditors.ImageComboBoxEdit();
        this.splitContainerControl2 = new DevExpress.XtraEditors.SplitContainerControl();
        this.Panel1TitleLabel = new DevExpress.XtraEditors.LabelControl();
        this.hlUsunWierszKolumny1 = new DevExpress.XtraEditors.HyperLinkEdit();
        this.hlDodajWierszKolumny1 = new DevExpress.XtraEditors.HyperLinkEdit();
        this.gridKolumny1 = new Qaction.Utils.GridPodstawowy();
        this.Panel2TitleLabel = new DevExpress.XtraEditors.LabelControl();
        this.hlUsunWierszKolumny2 = new DevExpress.XtraEditors.HyperLinkEdit();
        this.hlDodajWierszKolumny2 = new DevExpress.XtraEditors.HyperLinkEdit();
        this.gridKolumny2 = new Qaction.Utils.GridPodstawowy();
        ((System.ComponentModel.ISupportInitialize)(this.NameEdit.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.cbTyp.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl2)).BeginInit();
        this.splitContainerControl2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.hlUsunWierszKolumny1.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.hlDodajWierszKolumny1.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridKolumny1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.hlUsunWierszKolumny2.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.hlDodajWierszKolumny2.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridKolumny2)).BeginInit();
        this.SuspendLayout();
        // 
        // btnOk
        // 
        this.btnOk.Location = new System.Drawing.Point(371, 480);
        // 
        // btnCancel
        // 
        this.btnCancel.Location = new System.Drawing.Point(454, 480);
        // 
        // tbNazwa
        // 
        this.NameEdit.Location = new System.Drawing.Point(102, 12);
        this.NameEdit.Name = "tbNazwa";
        this.NameEdit.Properties.Mask.EditMask = "[a-z A-Z]*";
        this.NameEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
        this.NameEdit.Properties.MaxLength = 100;
        this.NameEdit.Size = new System.Drawing.Size(400, 20);
        this.NameEdit.TabIndex = 551;
        // 
        // lb_nazwa
        // 
        this.NameLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        this.NameLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
        this.NameLabel.Location = new System.Drawing.Point(-6, 15);
        this.NameLabel.Name = "lb_nazwa";
        this.NameLabel.Size = new System.Drawing.Size(102, 13);
        this.NameLabel.TabIndex = 550;
        this.NameLabel.Text = "Nazwa szablonu";
        // 
        // labelControl3
        // 
        this.DocTypeLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        this.DocTypeLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
        this.DocTypeLabel.Location = new System.Drawing.Point(8, 41);
        this.DocTypeLabel.Name = "labelControl3";
        this.DocTypeLabel.Size = new System.Drawing.Size(88, 13);
        this.DocTypeLabel.TabIndex = 798;
        this.DocTypeLabel.Text = "Typ dokumentu: ";
        // 
        // cbTyp
        // 
        this.cbTyp.Location = new System.Drawing.Point(102, 38);
        this.cbTyp.Name = "cbTyp";
        this.cbTyp.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
        this.cbTyp.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        this.cbTyp.Properties.DropDownRows = 13;
        this.cbTyp.Properties.NullText = "[Wybierz docuentująków handlowych]";
        this.cbTyp.Properties.Sorted = true;
        this.cbTyp.Size = new System.Drawing.Size(210, 20);
        this.cbTyp.TabIndex = 799;
        // 
        // splitContainerControl2
        // 
        this.splitContainerControl2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.splitContainerControl2.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
        this.splitContainerControl2.Horizontal = false;
        this.splitContainerControl2.Location = new System.Drawing.Point(12, 64);
        this.splitContainerControl2.Name = "splitContainerControl2";
        // 
        // splitContainerControl2.Panel1
        // 
        this.splitContainerControl2.Panel1.Controls.Add(this.Panel1TitleLabel);
        this.splitContainerControl2.Panel1.Controls.Add(this.hlUsunWierszKolumny1);
        this.splitContainerControl2.Panel1.Controls.Add(this.hlDodajWierszKolumny1);
        this.splitContainerControl2.Panel1.Controls.Add(this.gridKolumny1);
        this.splitContainerControl2.Panel1.Text = "Panel1";
        // 
        // splitContainerControl2.Panel2
        // 
        this.splitContainerControl2.Panel2.Controls.Add(this.Panel2TitleLabel);
        this.splitContainerControl2.Panel2.Controls.Add(this.hlUsunWierszKolumny2);
        this.splitContainerControl2.Panel2.Controls.Add(this.hlDodajWierszKolumny2);
        this.splitContainerControl2.Panel2.Controls.Add(this.gridKolumny2);
        this.splitContainerControl2.Panel2.Text = "Panel2";
        this.splitContainerControl2.Size = new System.Drawing.Size(518, 409);
        this.splitContainerControl2.SplitterPosition = 243;
        this.splitContainerControl2.TabIndex = 802;
        this.splitContainerControl2.Text = "splitContainerControl2";
        // 
        // xtraGreen1
        // 
        this.Panel1TitleLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
        this.Panel1TitleLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        this.Panel1TitleLabel.Location = new System.Drawing.Point(3, 5);
        this.Panel1TitleLabel.Name = "xtraGreen1";
        this.Panel1TitleLabel.Size = new System.Drawing.Size(180, 13);
        this.Panel1TitleLabel.TabIndex = 770;
        this.Panel1TitleLabel.Text = "Kolumny obowiązkowe";
        // 
        // hlDodajWierszKolumny2
        // 
        this.hlUsunWierszKolumny1.EditValue = "Usuń";
        this.hlUsunWierszKolumny1.Location = new System.Drawing.Point(280, 3);
        this.hlUsunWierszKolumny1.Name = "hlDodajWierszKolumny2";
        this.hlUsunWierszKolumny1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
        this.hlUsunWierszKolumny1.Properties.Appearance.Options.UseBackColor = true;
        this.hlUsunWierszKolumny1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.hlUsunWierszKolumny1.Size = new System.Drawing.Size(30, 18);
        this.hlUsunWierszKolumny1.TabIndex = 790;
        this.hlUsunWierszKolumny1.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(this.hlUsunWierszKolumny1_OpenLink);
        // 
        // hlUsunWierszKolumny2
        // 
        this.hlDodajWierszKolumny1.EditValue = "Dodaj";
        this.hlDodajWierszKolumny1.Location = new System.Drawing.Point(240, 3);
        this.hlDodajWierszKolumny1.Name = "hlUsunWierszKolumny2";
        this.hlDodajWierszKolumny1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
        this.hlDodajWierszKolumny1.Properties.Appearance.Options.UseBackColor = true;
        this.hlDodajWierszKolumny1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.hlDodajWierszKolumny1.Size = new System.Drawing.Size(34, 18);
        this.hlDodajWierszKolumny1.TabIndex = 789;
        this.hlDodajWierszKolumny1.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(this.hlDodajWierszKolumny1_OpenLink);
        // 
        // gvKolumny1
        // 
        this.gridKolumny1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.gridKolumny1.Location = new System.Drawing.Point(0, 22);
        this.gridKolumny1.Name = "gvKolumny1";
        this.gridKolumny1.Size = new System.Drawing.Size(518, 220);
        this.gridKolumny1.TabIndex = 764;
        // 
        // xtraLightBlue1
        // 
        this.Panel2TitleLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
        this.Panel2TitleLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        this.Panel2TitleLabel.Location = new System.Drawing.Point(3, 4);
        this.Panel2TitleLabel.Name = "xtraLightBlue1";
        this.Panel2TitleLabel.Size = new System.Drawing.Size(136, 13);
        this.Panel2TitleLabel.TabIndex = 791;
        this.Panel2TitleLabel.Text = "Kolumny dodatkowe";
        // 
        // HlSumien1
        // 
        this.hlUsunWierszKolumny2.EditValue = "Usuń";
        this.hlUsunWierszKolumny2.Location = new System.Drawing.Point(280, 2);
        this.hlUsunWierszKolumny2.Name = "HlSumien1";
        this.hlUsunWierszKolumny2.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
        this.hlUsunWierszKolumny2.Properties.Appearance.Options.UseBackColor = true;
        this.hlUsunWierszKolumny2.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.hlUsunWierszKolumny2.Size = new System.Drawing.Size(30, 18);
        this.hlUsunWierszKolumny2.TabIndex = 792;
        this.hlUsunWierszKolumny2.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(this.hlUsunWierszKolumny2_OpenLink);
        // 
        // hlSumien2
        // 
        this.hlDodajWierszKolumny2.EditValue = "Dodaj";
        this.hlDodajWierszKolumny2.Location = new System.Drawing.Point(240, 2);
        this.hlDodajWierszKolumny2.Name = "hlSumien2";
        this.hlDodajWierszKolumny2.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
        this.hlDodajWierszKolumny2.Properties.Appearance.Options.UseBackColor = true;
        this.hlDodajWierszKolumny2.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.hlDodajWierszKolumny2.Size = new System.Drawing.Size(34, 18);
        this.hlDodajWierszKolumny2.TabIndex = 791;
        this.hlDodajWierszKolumny2.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(this.hlDodajWierszKolumny2_OpenLink);
        // 
        // gvKolumny2
        // 
        this.gridKolumny2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.gridKolumny2.Location = new System.Drawing.Point(0, 21);
        this.gridKolumny2.Name = "gvKolumny2";
        this.gridKolumny2.Size = new System.Drawing.Size(518, 140);
        this.gridKolumny2.TabIndex = 765;
        // 
        // SzablonImportu
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(542, 516);
        this.Controls.Add(this.splitContainerControl2);
        this.Controls.Add(this.DocTypeLabel);
        this.Controls.Add(this.cbTyp);
        this.Controls.Add(this.NameEdit);
        this.Controls.Add(this.NameLabel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
        this.MaximizeBox = true;
        this.Name = "SzablonImportu";
        this.ShowIcon = true;
        this.Text = "Szablonową hurtowni";
        this.Load += new System.EventHandler(this.SzablonImportu_Load);
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SzablonImportu_FormClosing);
        this.Controls.SetChildIndex(this.btnOk, 0);
        this.Controls.SetChildIndex(this.btnCancel, 0);
        this.Controls.SetChildIndex(this.NameLabel, 0);
        this.Controls.SetChildIndex(this.NameEdit, 0);
        this.Controls.SetChildIndex(this.cbTyp, 0);
        this.Controls.SetChildIndex(this.DocTypeLabel, 0);
        this.Controls.SetChildIndex(this.splitContainerControl2, 0);
        ((System.ComponentModel.ISupportInitialize)(this.NameEdit.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.cbTyp.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl2)).EndInit();
        this.splitContainerControl2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.hlUsunWierszKolumny1.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.hlDodajWierszKolumny1.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridKolumny1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.hlUsunWierszKolumny2.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.hlDodajWierszKolumny2.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridKolumny2)).EndInit();
        this.ResumeLayout(false);

        }

    /// <summary>
    /// After an edit to the row column in any row of the second grid, that value is written to
    /// every row of its DataTable. For example, setting row 3 to 5 sets rows 1 and 2 to 5 as well;
    /// rows already holding 5 are left untouched.
    /// </summary>
    private void gvKolumny2_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
        try
            {
            if (e.Column.FieldName.Equals(ColumnNames.Name(ColumnNames.ItemColumns.SiiRow1)))
                {
                foreach (DataRow dr in ((DataTable) gridKolumny2.DataSource).Rows)
                    {
                    if (!dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiRow1)].Equals(e.Value))
                        dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiRow1)] = e.Value;
                    }
                }
            }
        catch (Exception ex)
            {
            // Exceptions, such as the DataSource not being a DataTable, are shown in a message box
            // instead of propagating out of the grid event.
            MsgU.ErrorStandart(ex.Message);
            }
        }


    // dodanie vr
    private void DodajValidatory()
        {
        // In edit mode the record's own id is passed, so its current name is not counted as a
        // duplicate. New and copy pass 0, so any stored name conflicts, which means a copied
        // template must be renamed before it can be saved.
        validationProvider.SetValidationRule(NameEdit, new NameUniqueValidationRule(@"Nazwa szablonu nie może być krótsza niż 2 znaki i znajdować się już w bazie danych.", (_TypFormatki == EditMode.EdycjaRekordu ? _IdEdytowanegoRekordu : 0)));
        validationProvider.SetValidationRule(cbTyp, new VrNieZerowyIndeksCombo("Wybierz typ dokumentu, w którym funkcjonować będzie szablon"));
        }

    #region Zdarzenia formatki

    /// <summary>
    /// Validators are added first, then both grids are loaded for _IdEdytowanegoRekordu, which is 0
    /// for a new record.
    /// </summary>
    private void SzablonImportu_Load(object sender, EventArgs e)
        {
        DodajValidatory();

        // Sets the base title; the mode suffix is appended below directly onto this text.
        Text = EnumHelper.Opis(RecordKind.ImportTemplate) + " w hurtowni danych";
        // zasilam grida
        GridLoader.Load(gridKolumny1, _IdEdytowanegoRekordu, GridKind.ImportKolumny); // definicje kolumn
        GridLoader.Load(gridKolumny2, _IdEdytowanegoRekordu, GridKind.ImportWiersze); // definiacje rzędów

        //tworze wiersze jeżeli nowy sablon ustawiamy dwa wiersze
        DataTable dt1;
        DataRow dr;
        DataTable dt2;
        string strSQL;
        DataRow drSzablon;

        switch (_TypFormatki)
            {
            case EditMode.NowyRekord:

                Text += "Dodaj";
                Icon = Icons.Add();

                // kolumny 
                dt1 = gridKolumny1.DataSource as DataTable;
                // A new template gets one row in the first grid with field Symbol. These seeded
                // rows are the ones the remove handlers refuse to delete.
                dr = dt1.NewRow();
                dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola)] = (int) eDzialKontrahent.Symbol;
                dt1.Rows.Add(dr);

                dt2 = gridKolumny2.DataSource as DataTable;

                // dwie kolumny wiersze
                dr = dt2.NewRow();
                // The second grid gets two seeded rows, SymbolTowaru and SymbolMagazyn, both also
                // protected from removal.
                dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola)] = (int) eDzialKolumny.SymbolTowaru;
                dt2.Rows.Add(dr);

                dr = dt2.NewRow();
                dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola)] = (int) eDzialKolumny.SymbolMagazyn;
                dt2.Rows.Add(dr);

                break;

            case EditMode.EdycjaRekordu:
            // Edit and copy share the loading of the template row; only the title, the icon and
            // the Id reset differ.
            case EditMode.Kopiowanie:
                if (_TypFormatki == EditMode.EdycjaRekordu)
                    {
                    Text += "Edytuj";
                    Icon = Icons.Edit();
                    }
                else
                    {
                    Text += "Kopiuj";
                    Icon = Icons.Copy();
                    // usuwam idki --
                    foreach (DataRow drI in ((DataTable) gridKolumny1.DataSource).Rows)
                        drI["Id"] = 0;

                    foreach (DataRow drI in ((DataTable) gridKolumny2.DataSource).Rows)
                        drI["Id"] = 0;
                    }

                // Reads the source template by the id passed to the constructor. In copy mode this
                // prefills the copy's name and type from the original.
                strSQL = @"SELECT * FROM " + RecordKind.ImportTemplate +
                         @" WHERE " + ColumnNames.TemplateColumns.SiId + " = " + _IdEdytowanegoRekordu;

                drSzablon = MsSqlU.ExeComToDataRow(strSQL);

                // ustawiam controlki
                NameEdit.Text = (string) drSzablon[ColumnNames.TemplateColumns.SiNazwa.ToString()];
                cbTyp.EditValue = drSzablon[ColumnNames.TemplateColumns.SiTypDok.ToString()];
                break;
            }
        }

    /// <summary>
    /// Acts only when DialogResult is OK. Setting e.Cancel keeps the dialog open so the user can
    /// correct the input.
    /// </summary>
    private void SzablonImportu_FormClosing(object sender, FormClosingEventArgs e)
        {
        try
            {
            if (DialogResult == DialogResult.OK)
                {
                // All three checks are evaluated before being combined, so each invalid grid row
                // gets its error mark in the same pass.
                bool valid = validationProvider.Validate();
                bool c1 = WalidacjaObowiazkowychKolumn();
                bool c2 = WalidacjaDodatkowychKolumn();

                e.Cancel = !valid || !c1 || !c2;

                if (!e.Cancel)
                    {
                    // wykonuje insert do bazy
                    string strSQL = string.Empty;
                    bool operacjaWykonana = false;

                    switch (_TypFormatki)
                        {
                        case EditMode.NowyRekord:
                        // Copy saves as a new template, exactly as a new record does.
                        case EditMode.Kopiowanie:
                            strSQL = @"INSERT INTO " + RecordKind.ImportTemplate + @" 
                                   (" + ColumnNames.TemplateColumns.SiNazwa + @", " + ColumnNames.TemplateColumns.SiTypDok + @") 
                                   VALUES (" + StringUtils.SqlLiteral(NameEdit.Text) + @", " + cbTyp.EditValue + @") ";

                            operacjaWykonana = MsSqlU.ExeCom(strSQL);
                            break;

                        case EditMode.EdycjaRekordu:
                            strSQL = @"UPDATE " + RecordKind.ImportTemplate + @" 
                                   SET " + ColumnNames.TemplateColumns.SiNazwa + @" = " + StringUtils.SqlLiteral(NameEdit.Text) + @", " +
                                     ColumnNames.TemplateColumns.SiTypDok + @" = " + cbTyp.EditValue + @"
                                   WHERE " + ColumnNames.TemplateColumns.SiId + @" = " + _IdEdytowanegoRekordu;

                            operacjaWykonana = MsSqlU.ExeCom(strSQL);
                            break;
                        }

                    // If the header statement fails, the dialog stays open and the grids are not
                    // written.
                    e.Cancel = !operacjaWykonana;

                    if (operacjaWykonana)
                        {
                        // przypisuje id
                        if (_TypFormatki == EditMode.NowyRekord || _TypFormatki == EditMode.Kopiowanie)
                            {
                            // The new template's id is taken as the largest id in the table after
                            // the insert. ZapiszKolumny depends on this value to link the grid
                            // rows to the template.
                            strSQL = @"SELECT MAX(" + ColumnNames.TemplateColumns.SiId + ")" +
                                     @" FROM " + RecordKind.ImportTemplate;

                            _IdEdytowanegoRekordu = MsSqlU.ExeComToInt(strSQL);
                            }

                        // zapisuje zawartość grida
                        bool z1 = ZapiszKolumny(gridKolumny1, GridKind.ImportKolumny);
                        // Both grids are written even when the first one fails; the dialog closes
                        // only if both succeed.
                        bool z2 = ZapiszKolumny(gridKolumny2, GridKind.ImportWiersze);

                        e.Cancel = !z1 || !z2;
                        }
                    }
                }
            }
        catch (Exception ex)
            {
            // Any exception during validation or saving keeps the dialog open.
            MsgU.ErrorStandart(ex.Message);
            e.Cancel = true;
            }
        }

    // zapisuje zawartość grida
    private bool ZapiszKolumny(GridPodstawowy grid, GridKind idDzialu)
        {
        // Synchronises one grid section with the database in three steps. First it deletes stored
        // rows of this template and section whose ids are absent from the grid, then inserts rows
        // with Id 0, then updates the rest. For example, grid ids 7, 0 and 9 give NOT IN ( 0, 7,
        // 0, 9 ): stored rows other than 7 and 9 are deleted, the Id 0 row is inserted, and rows 7
        // and 9 are updated. The leading 0 keeps the list valid when the grid is empty, in which
        // case the whole section is deleted.
        try
            {
            // usuwam
            string strSQL = @"DELETE FROM " + RecordKind.Zzzqa_Mgi_SzabImpItem + @"
                                   WHERE " + ColumnNames.ItemColumns.SiiIdSzablonu + @" = " + _IdEdytowanegoRekordu + @" AND
                                         " + ColumnNames.ItemColumns.SiiIdDzialu + @" = " + (int) idDzialu + @" AND
                                         " + ColumnNames.ItemColumns.SiiId + @" NOT IN ( 0";

            foreach (DataRow dr in ((DataTable) grid.DataSource).Rows)
                {
                strSQL += ", " + dr["Id"];
                }

            strSQL += " ) ";

            // Returns false at the first failed statement; statements already executed remain
            // applied.
            if (!MsSqlU.ExeCom(strSQL)) return false;

            // aktualizuje
            foreach (DataRow dr in ((DataTable) grid.DataSource).Rows)
                {
                // Id 0 marks rows not yet stored: rows added in the grid, and every row in copy
                // mode.
                if ((int) dr["Id"] == 0)
                    {
                    // nowy wiersz
                    strSQL = @"INSERT INTO " + RecordKind.Zzzqa_Mgi_SzabImpItem + @"
                                       (" + ColumnNames.ItemColumns.SiiIdSzablonu + @", " + ColumnNames.ItemColumns.SiiIdDzialu + @", " + ColumnNames.ItemColumns.SiiIdPola + @", " + ColumnNames.ItemColumns.SiiCol1 + @", " + ColumnNames.ItemColumns.SiiRow1 + @")
                                       VALUES (" + _IdEdytowanegoRekordu + @", " + (int) idDzialu + @", " + dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola)] + @", " + dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiCol1)] + @", " + dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiRow1)] + @")";

                    if (!MsSqlU.ExeCom(strSQL)) return false;
                    }
                else
                    {
                    // aktualizacja
                    strSQL = @"UPDATE " + RecordKind.Zzzqa_Mgi_SzabImpItem + @"
                                       SET " + ColumnNames.ItemColumns.SiiIdPola + @" = " + dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola)] + @",
                                            " + ColumnNames.ItemColumns.SiiCol1 + @" = " + dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiCol1)] + @",
                                            " + ColumnNames.ItemColumns.SiiRow1 + @" = " + dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiRow1)] + @"
                                       WHERE " + ColumnNames.ItemColumns.SiiId + @" = " + dr["Id"];

                    if (!MsSqlU.ExeCom(strSQL)) return false;
                    }
                }
            return true;
            }
        catch (Exception ex)
            {
            MsgU.ErrorStandart(ex.Message);
            return false;
            }
        }

    /// <summary>
    /// Runs DaneOK on every row without stopping early, so all faulty rows are flagged at once.
    /// </summary>
    private bool WalidacjaObowiazkowychKolumn()
        {
        DataTable dt = gridKolumny1.DataSource as DataTable;
        bool valid = true;

        foreach (DataRow dr in dt.Rows)
            if (!DaneOK(dr)) valid = false;

        return valid;
        }

    /// <summary>
    /// Applies DaneOK2 to each row, then one cross-row rule: if any row uses field CenaZakupu, some
    /// row must use NazwaTowaru. The error is attached to the first CenaZakupu row.
    /// </summary>
    private bool WalidacjaDodatkowychKolumn()
        {
        DataTable dt = gridKolumny2.DataSource as DataTable;
        bool valid = true;

        foreach (DataRow dr in dt.Rows)
            if (!DaneOK2(dr)) valid = false;

        // The cross-row rule is checked only when every row passed its own checks.
        if (valid)
            {
            DataRow[] drCenaZ = dt.Select(ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola) + "=" + (int) eDzialKolumny.CenaZakupu);
            if (drCenaZ.Length > 0)
                {
                DataRow[] drNazwa = dt.Select(ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola) + "=" + (int) eDzialKolumny.NazwaTowaru);
                if (drNazwa.Length == 0)
                    {
                    valid = false;
                    drCenaZ[0].SetColumnError(ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola), "Jeżeli występuje kolumna Cena zakupu to musi być kolumna nazwa towaru.");
                    }
                }
            }
        return valid;
        }

    // waliduje dane rzędu w np. tabeli pierwszej
    private bool DaneOK(DataRow dr)
        {
        bool valid = true;
        // Clears marks left by an earlier attempt so only current errors show.
        dr.ClearErrors();

        // idPola nie może być pusty
        if ((int)dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola)] == 0)
            {
            valid = false;
            dr.SetColumnError(ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola), "Wybierz pole dla kolumny.");
            }

        // sprawdzam czy nie ma powielonych wartości
        else
            {
            // Select also matches this row itself, so a count above 1 means another row uses the
            // same field.
            string stringFilter = ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola) + "=" + dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola)];

            DataRow[] drid = dr.Table.Select(stringFilter);
            if (drid.Length > 1)
                {
                valid = false;
                dr.SetColumnError(ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola), "Powielone wystąpienie dla kolumny.");
                }

            // sprawdzam czy nie ma powielonego literka w excell
            if (valid)
                {
                // A shared column value is not yet an error. The matching rows are narrowed below
                // to those that also share the row value. For example, (col B, row 1) and (col B,
                // row 2) pass, while two rows with (col B, row 1) are both flagged.
                stringFilter = ColumnNames.Name(ColumnNames.ItemColumns.SiiCol1) + "=" + dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiCol1)];
                drid = dr.Table.Select(stringFilter);

                if (drid.Length > 1)
                    {
                    // sprawdzam czy wiersz tez obowiązkowy
                    DataTable dtt = drid.CopyToDataTable();

                    stringFilter = ColumnNames.Name(ColumnNames.ItemColumns.SiiRow1) + "=" + dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiRow1)];
                    drid = dtt.Select(stringFilter);
                    if (drid.Length > 1)
                        {
                        valid = false;
                        dr.SetColumnError(ColumnNames.Name(ColumnNames.ItemColumns.SiiRow1), "Powielone wystąpienie dla odczytu z excela.");
                        }
                    }
                }
            }

        return valid;
        }

    // waliduje dane rzędu w np. tabeli drugiej
    private bool DaneOK2(DataRow dr)
        {
        // Same checks as DaneOK, except a shared column value alone is an error and the mark goes
        // on SiiCol1. The row value is not compared because the second grid's rows are kept on one
        // row value by gvKolumny2_CellValueChanged and the add handler.
        bool valid = true;
        dr.ClearErrors();

        // idPola nie może być pusty
        if ((int)dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola)] == 0)
            {
            valid = false;
            dr.SetColumnError(ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola), "Wybierz pole dla kolumny.");
            }

        // sprawdzam czy nie ma powielonych wartości
        else
            {
            string stringFilter = ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola) + "=" + dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola)];
            DataRow[] drid = dr.Table.Select(stringFilter);
            if (drid.Length > 1)
                {
                valid = false;
                dr.SetColumnError(ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola), "Powielone wystąpienie dla kolumny.");
                }

            // sprawdzam czy nie ma powielonego literka w excell
            if (valid)
                {
                stringFilter = ColumnNames.Name(ColumnNames.ItemColumns.SiiCol1) + "=" + dr[ColumnNames.Name(ColumnNames.ItemColumns.SiiCol1)];
                drid = dr.Table.Select(stringFilter);

                if (drid.Length > 1)
                    {
                    valid = false;
                    dr.SetColumnError(ColumnNames.Name(ColumnNames.ItemColumns.SiiCol1), "Powielone wystąpienie dla odczytu z excela.");
                    }
                }
            }

        return valid;
        }


    // dodaj wiersz 1
    private void hlDodajWierszKolumny1_OpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e)
        {
        try
            {
            // Adding is left to GridPodstawowy.ViewAddRow; no default field is set here, so DaneOK
            // flags the row until a field is chosen.
            gridKolumny1.ViewAddRow();
            }
        catch (Exception ex)
            {
            MsgU.ErrorStandart(ex.Message);
            }
        }

    // usuwam wiersz 1
    private void hlUsunWierszKolumny1_OpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e)
        {
        try
            {
            // The focused row's field id is read as an enum so that the seeded Symbol row can be
            // recognised.
            eDzialKontrahent idPola = (eDzialKontrahent) gvKolumny1.GetFocusedRowCellValue(ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola));

            // Removing the Symbol row is silently ignored, so the first grid keeps that row.
            if (idPola != eDzialKontrahent.Symbol)
                {
                gridKolumny1.ViewDeleteFocusedRow();
                }
            }
        catch (Exception ex)
            {
            MsgU.ErrorStandart(ex.Message);
            }
        }

    // dodaje wiersz 2
    private void hlDodajWierszKolumny2_OpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e)
        {
        try
            {
            gridKolumny2.ViewAddRow();

            DataTable dt = gridKolumny2.DataSource as DataTable;

            // Treats the table's last row as the one just added and copies the row value from the
            // row before it. This keeps the second grid on one shared row value; when it is the
            // only row, nothing is copied.
            if (dt.Rows.Count > 1)
                dt.Rows[dt.Rows.Count - 1][ColumnNames.Name(ColumnNames.ItemColumns.SiiRow1)] = dt.Rows[dt.Rows.Count - 2][ColumnNames.Name(ColumnNames.ItemColumns.SiiRow1)];
            }
        catch (Exception ex)
            {
            MsgU.ErrorStandart(ex.Message);
            }
        }

    // usuawm wiersz 2
    private void hlUsunWierszKolumny2_OpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e)
        {
        try
            {
            eDzialKolumny idPola = (eDzialKolumny) gvKolumny2.GetFocusedRowCellValue(ColumnNames.Name(ColumnNames.ItemColumns.SiiIdPola));

            // Removing the seeded SymbolTowaru or SymbolMagazyn rows is silently ignored.
            if (idPola != eDzialKolumny.SymbolTowaru && idPola != eDzialKolumny.SymbolMagazyn)
                {
                gridKolumny2.ViewDeleteFocusedRow();
                }
            }
        catch (Exception ex)
            {
            MsgU.ErrorStandart(ex.Message);
            }
        }

    #endregion Zdarzenia formatki

    #region Validators
    /// <summary>
    /// Validation rule for the name editor that enforces a minimum length and uniqueness against
    /// the stored templates.
    /// </summary>
    private sealed class NameUniqueValidationRule : DevExpress.XtraEditors.DXErrorProvider.ValidationRule
        {
        /// <summary>
        /// Id of the template being edited, excluded from the uniqueness lookup; 0 for new and
        /// copy.
        /// </summary>
        private int _Id = 0;

        // validator
        public NameUniqueValidationRule(string msgErroraWalidacji, int id)
            {
            ErrorText = msgErroraWalidacji;
            _Id = id;
            }

        // validacja
        public override bool Validate(Control control, object value)
            {
            // Trimmed length is used only for the two-character minimum.
            string strControlValue = control.Text.Trim();

            if (strControlValue.Length >= 2)
                {
                string strSQL = @"SELECT " + ColumnNames.TemplateColumns.SiId +
                                @" From " + RecordKind.ImportTemplate +
                                @" WHERE " + ColumnNames.TemplateColumns.SiNazwa + @" = " + StringUtils.SqlLiteral(control.Text) +
                                @" AND " + ColumnNames.TemplateColumns.SiId + @" <> " + _Id;

                DataTable dt = MsSqlU.ExeComToDataTable(strSQL);
                // Valid only when no other template has this name. For example, when editing id 4
                // named Abc, row 4 is excluded, so only other records can clash.
                return dt.Rows.Count == 0;
                }
            // Shorter names fail without querying the database, and ErrorText is reset to the
            // length and uniqueness message.
            ErrorText = @"Nazwa szablonu nie może być krótsza niż 2 znaki i znajdować się już w bazie danych.";
            return false;
            }
        }
    #endregion Validators
    }
