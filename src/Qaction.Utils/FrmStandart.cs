using System.Drawing;
using System.Windows.Forms;

namespace Qaction.Utils
{
    /// <summary>
    /// The dialogs' base form: an OK and a cancel button, in place before the derived form's designer
    /// code moves and relabels them.
    /// </summary>
    public class FrmStandart : Form
    {
        protected Button btnOk;
        protected Button btnCancel;

        public FrmStandart()
        {
            btnOk = new Button { Name = "btnOk", Text = "OK", DialogResult = DialogResult.OK, Size = new Size(75, 23) };
            btnCancel = new Button { Name = "btnCancel", Text = "Anuluj", DialogResult = DialogResult.Cancel, Size = new Size(75, 23) };
            btnOk.Anchor = btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
