/*
 * Shows a small authorization dialog and, when the user confirms, imports a licence activation
 * file. The static ImportActivationFile does the work: it lets the user pick a .kop XML file and
 * reads its first row into a DataTable. It checks a hex code, a 32-character checksum string and
 * the client NIP against the database, then replaces the contents of QTB_MitevexKody with that
 * row. When OK is pressed, FormClosing calls the import and keeps the dialog open if it fails. Any
 * exception ends the import with an error message and a false result.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

public sealed class LicenseImportDialog : Qaction.Utils.FrmStandart
{
    /// <summary>
    /// Shows the text passed to the constructor; the Load handler sizes the form around it.
    /// </summary>
    LabelControl labelControl2;
    /// <summary>
    /// Designer container, released in Dispose when disposing is true.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// The text in zapytanie replaces the label's designer text. The form is then resized to that
    /// text on Load.
    /// </summary>
    public LicenseImportDialog(string zapytanie)
    {
        InitializeComponent();
        this.Text = "Podaj kod autoryzacji ";
        this.btnOk.Text = Qaction.Utils.SzyfrHaslaU.OdKoduj("Autoryzuj");
        this.labelControl2.Text = zapytanie;
    }

    #region Konstruktory itp.

    // Clean up any resources being used.
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
        this.SuspendLayout();
        // 
        // btnOk
        // 
        this.btnOk.Location = new System.Drawing.Point(29, 52);
        this.btnOk.Size = new System.Drawing.Size(140, 23);
        // 
        // btnCancel
        // 
        this.btnCancel.Location = new System.Drawing.Point(177, 52);
        this.btnCancel.Text = "Wyjdź";
        // 
        // labelControl2
        // 
        this.labelControl2.Location = new System.Drawing.Point(12, 12);
        this.labelControl2.Name = "labelControl2";
        this.labelControl2.Size = new System.Drawing.Size(22, 13);
        this.labelControl2.TabIndex = 210;
        this.labelControl2.Text = "Haslo";
        // 
        // LicenseImportDialog
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(265, 88);
        this.Controls.Add(this.labelControl2);
        this.Name = "LicenseImportDialog";
        this.Text = "LicenseImportDialog";
        this.Load += new System.EventHandler(this.LicenseImportDialog_Load);
        this.FormClosing += new FormClosingEventHandler(this.LicenseImportDialog_FormClosing);
        this.Controls.SetChildIndex(this.labelControl2, 0);
        this.Controls.SetChildIndex(this.btnOk, 0);
        this.Controls.SetChildIndex(this.btnCancel, 0);
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion

    private void LicenseImportDialog_Load(object sender, EventArgs e)
    {
        // Grows the form only, never shrinks it, keeping a 30-pixel margin: a 300-pixel label
        // gives a width of 330.
        if (this.labelControl2.Width + 30 > this.Width)
        {
            this.Width = this.labelControl2.Width + 30;
        }
        // Height is always set from the label, leaving 47 pixels for the buttons below it.
        this.Height = this.labelControl2.Height + 47;
    }

    private void LicenseImportDialog_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Closing by Cancel or the window frame skips the import. Closing by OK stays blocked
        // until ImportActivationFile returns true, so the user can retry.
        if (this.DialogResult == DialogResult.OK)
        {
            e.Cancel = !ImportActivationFile();
        }
    }

    private static String SqlText(object value)
    {
        // Null or DBNull becomes an empty string, and each apostrophe is doubled so the value
        // stays inside its quoted SQL literal: ab'c becomes ab''c.
        return Convert.ToString(value).Replace("'", "''");
    }

    /// <summary>
    /// Returns true only after a chosen file passes every check and the insert succeeds. It returns
    /// false if the file dialog is cancelled, a check fails or anything throws.
    /// </summary>
    public static Boolean ImportActivationFile()
    {
        Boolean process = true;
        try
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.Filter = "KOP (*.kop)|*.kop";
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Xml.XmlReader xmlr;
                xmlr = System.Xml.XmlReader.Create(openFileDialog1.FileName);
                DataTable myDataTable = new DataTable();
                myDataTable.ReadXml(xmlr);
                Boolean czyPowodzenie = false;
                String sumaKontrolna = String.Empty;
                Int32 checksum = -12;
                // An empty file leaves czyPowodzenie false, which leads to the warning at the end.
                if (myDataTable.Rows.Count> 0)
                {
                    Int32 sposobKoercji = -4;
                    // Only the first row is used. A missing column throws and is reported by the
                    // catch block.
                    if (Int32.TryParse(myDataTable.Rows[0]["sposobKoercji"].ToString(), System.Globalization.NumberStyles.HexNumber, null, out sposobKoercji))
                    {
                        // The value's uppercase hex form must be exactly six digits starting with
                        // 303. Hex 303ABC passes; leading zeros are lost by ToString("X"), so
                        // 0303AB yields 303AB and fails.
                        if (sposobKoercji.ToString("X").Substring(0, 3) == "303" && sposobKoercji.ToString("X").Length==6)
                        {
                            sumaKontrolna = myDataTable.Rows[0]["iZewnetrzny"].ToString();
                            if (sumaKontrolna.Length == 32)//iloœc znaków sumy kontrolnej
                            {
                                czyPowodzenie = true;
                            }
                        }
                    }
                    if (czyPowodzenie)
                    {
                        czyPowodzenie = false;
                        // The first two hex characters are the expected checksum, e.g. "1A" gives
                        // 26. A zero value, "00", is rejected by the next check.
                        if (Int32.TryParse(sumaKontrolna.Substring(0, 2), System.Globalization.NumberStyles.HexNumber, null, out checksum))
                        {
                            if (checksum > 0)
                            {
                                // Characters 2 to 31 are each parsed as one hex digit, giving 30
                                // bytes from 0 to 15. Together with the two checksum characters
                                // they use all 32.
                                byte[] byteAppend = new byte[2 * 15];
                                for (int i = 0; i < byteAppend.Length; i++)
                                {
                                    byteAppend[i] = byte.Parse(sumaKontrolna.Substring(i + 2, 1), System.Globalization.NumberStyles.HexNumber);
                                }
                                if (checksum == Qaction.Utils.MatmaU.Checksum(byteAppend))
                                {
                                    czyPowodzenie = true;
                                }
                            }
                        }
                    }
                    if (czyPowodzenie)
                    {
                        // Fetches the NIP stored for the current address so the file can be tied
                        // to one client.
                        String qqqwww = "Select " + ColumnNames.eadr.adr_NIP + " from " + RecordKind.adr__Ewid + " with(nolock) where adr_Ident = (Select adr_Ident from cdn.adresy where adr_Id=" + ColumnNames.eadr.adr_Id + ")";
                        // Dashes and spaces are stripped from both sides, so 123-456-78-90 and
                        // 1234567890 compare equal.
                        String aaa = Qaction.Utils.MsSqlU.ExeComToString(qqqwww).Trim().Replace("-", String.Empty).Replace(" ", String.Empty);
                        String bbb = myDataTable.Rows[0]["adr_Nip"].ToString().Trim().Replace("-", String.Empty).Replace(" ", String.Empty);
                        if (bbb != aaa)
                        {
                            // Thrown rather than flagged, so the catch block shows this message
                            // and the generic warning below is skipped.
                            throw new Exception("Autoryzacja wi¹zana z innym klientem. Kod nie jest poprawny.");
                        }
                    }
                    if (czyPowodzenie)
                    {
                        czyPowodzenie = false;
                        // Deletes every existing row first, so the table holds only the latest
                        // activation. Kod stores the code in decimal form, not hex, passed through
                        // ZaKoduj; the file's rokLicen goes into Wplyw.
                        String command = "DELETE FROM QTB_MitevexKody " +
                                     "INSERT INTO QTB_mitevexKody (" +
                                     "Kod, " +
                                     "Wplyw, " +
                                     "LicUzytk, " +
                                     "Dost, " +
                                     "adr_NrDomu, " +
                                     "adr_Wojwodztwo, " +
                                     "adr_Kraj, " +
                                     "adr_MIASTO, " +
                                     "adr_Nip, " +
                                     "adr_KOD, " +
                                     "adr_Ulica, " +
                                     "iZewnetrzny) Values " +
                                     "('" + SqlText(Qaction.Utils.SzyfrHaslaU.ZaKoduj(sposobKoercji.ToString())) + "', " +
                                     "'" + SqlText(myDataTable.Rows[0]["rokLicen"]) + "', " +
                                     "'" + SqlText(myDataTable.Rows[0]["LicUzytk"]) + "', " +
                                     "'" + SqlText(myDataTable.Rows[0]["Dost"]) + "', " +
                                     "'" + SqlText(myDataTable.Rows[0]["adr_NrDomu"]) + "', " +
                                     "'" + SqlText(myDataTable.Rows[0]["adr_Wojwodztwo"]) + "', " +
                                     "'" + SqlText(myDataTable.Rows[0]["adr_Kraj"]) + "', " +
                                     "'" + SqlText(myDataTable.Rows[0]["adr_MIASTO"]) + "', " +
                                     "'" + SqlText(myDataTable.Rows[0]["adr_Nip"]) + "', " +
                                     "'" + SqlText(myDataTable.Rows[0]["adr_KOD"]) + "', " +
                                     "'" + SqlText(myDataTable.Rows[0]["adr_Ulica"]) + "', " +
                                     "'" + SqlText(myDataTable.Rows[0]["iZewnetrzny"]) + "')";
                        // Success is set only when ExeCom reports the batch ran. The confirmation
                        // text is passed through OdKoduj before display.
                        if (Qaction.Utils.MsSqlU.ExeCom(command))
                        {
                            Qaction.Utils.MsgU.InfoStandart(Qaction.Utils.SzyfrHaslaU.OdKoduj("Autoryzacja pomyœlna!\n" +
                                                                                             "Kontakt w przypadku dodatkowych licencji lub zmiany danych klienta:\n\n" +
                                                                                             "!!!  Vendor Soft  !!!\n\n" +
                                                                                             "00-000 Miasto\n" +
                                                                                             "ul. Przykladowa 1\n" +
                                                                                             "tel: +48 00 000 00 00\n" +
                                                                                             "kom: +48 000 00 00 00\n" +
                                                                                             "email: biuro@vendor.example\n" +
                                                                                             "NIP: 000-000-00-00\n\n" +
                                                                                             "IDEA KSEGOWOŒCI PO WROC£AWSKU!"));
                            czyPowodzenie = true;
                        }
                    }
                }
                xmlr.Close();
                // Any failed check, including an empty file or a failed insert, shows one generic
                // warning instead of saying which step failed.
                if (!czyPowodzenie)
                {
                    Qaction.Utils.MsgU.UwagaStandart(Qaction.Utils.SzyfrHaslaU.OdKoduj("Problem z autoryzacj¹!"));
                    process = false;
                }
            }
            else
            {
                // Cancelling the file picker returns false without a message, so the dialog stays
                // open.
                process = false;
            }
        }
        catch (Exception ex)
        {
            Qaction.Utils.MsgU.ErrorStandart(ex.Message);
            process = false;
        }
        return process;
    }
}
