/*
 * Thin wrappers over MessageBox.Show that fix the caption and icon for each severity and give a
 * single OK button; each call blocks until the box is closed.
 */
using System.Windows.Forms;

namespace Qaction.Utils
{
    /// <summary>Message boxes: information, warning, error.</summary>
    public static class MsgU
    {
        public static void InfoStandart(string tekst)
        {
            MessageBox.Show(tekst, "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void UwagaStandart(string tekst)
        {
            MessageBox.Show(tekst, "Uwaga", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void ErrorStandart(string tekst)
        {
            MessageBox.Show(tekst, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
