// Stand-in for the DevExpress editors (not served by any registry here): small WinForms-based
// replacements written from this project's callers, with only the members that it calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Far }

    public enum DefaultBoolean { Default, False }

    public sealed class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
    }

    public sealed class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
    }

    public sealed class AppearanceObject
    {
        public Color BackColor { get; set; }
        public Font Font { get; set; }
        public TextOptions TextOptions { get; } = new TextOptions();
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, RegEx }

    public sealed class MaskProperties
    {
        public string EditMask { get; set; }
        public MaskType MaskType { get; set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder }

    public enum ButtonPredefines { Combo }

    public sealed class EditorButton
    {
        public EditorButton(ButtonPredefines kind) { }
    }

    public sealed class ImageComboBoxItem
    {
        /// <summary>
        /// The image index is dropped in this stub, whereas the DevExpress item keeps it in its
        /// ImageIndex property.
        /// </summary>
        public ImageComboBoxItem(string description, object value, int imageIndex)
        {
            Description = description;
            Value = value;
        }

        public string Description { get; }
        public object Value { get; }
        public override string ToString() { return Description; }
    }

    public sealed class OpenLinkEventArgs : EventArgs
    {
    }

    public delegate void OpenLinkEventHandler(object sender, OpenLinkEventArgs e);
}

namespace DevExpress.XtraEditors.Repository
{
    // The settings behind an editor's Properties; the designer code brackets them with BeginInit/EndInit.
    public class RepositoryItem : ISupportInitialize
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public BorderStyles BorderStyle { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public sealed class RepositoryItemTextEdit : RepositoryItem
    {
        private readonly TextBox _owner;
        internal RepositoryItemTextEdit(TextBox owner) { _owner = owner; }
        public MaskProperties Mask { get; } = new MaskProperties();
        public int MaxLength { get { return _owner.MaxLength; } set { _owner.MaxLength = value; } }
    }

    public sealed class RepositoryItemHyperLinkEdit : RepositoryItem
    {
    }

    // Used by the combo editor and by grid columns that offer a list of values.
    public sealed class RepositoryItemImageComboBox : RepositoryItem
    {
        public BindingList<ImageComboBoxItem> Items { get; } = new BindingList<ImageComboBoxItem>();
        public DefaultBoolean AllowNullInput { get; set; }
        public System.Collections.Generic.List<EditorButton> Buttons { get; } = new System.Collections.Generic.List<EditorButton>();
        public int DropDownRows { get; set; }
        public string NullText { get; set; }
        public bool Sorted { get; set; }
    }
}

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None }

    public enum SplitFixedPanel { None, Panel1, Panel2 }

    public class TextEdit : TextBox
    {
        public TextEdit() { Properties = new RepositoryItemTextEdit(this); }

        public RepositoryItemTextEdit Properties { get; }

        // A RegEx mask keeps what is typed to the mask: a key that would leave no match is refused.
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled || char.IsControl(e.KeyChar) || Properties.Mask.MaskType != MaskType.RegEx) return;
            string proposed = Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, e.KeyChar.ToString());
            // The whole text must match the mask here, so a mask such as \d{3} refuses the first
            // digit typed; DevExpress RegEx masks accept incomplete input while it is typed.
            e.Handled = !Regex.IsMatch(proposed, "^(?:" + Properties.Mask.EditMask + ")$");
        }
    }

    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; }

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public LabelAutoSizeMode AutoSizeMode
        {
            get { return AutoSize ? LabelAutoSizeMode.Default : LabelAutoSizeMode.None; }
            set { AutoSize = value != LabelAutoSizeMode.None; }
        }
    }

    public class HyperLinkEdit : LinkLabel
    {
        private object _editValue;

        public RepositoryItemHyperLinkEdit Properties { get; } = new RepositoryItemHyperLinkEdit();

        public object EditValue
        {
            get { return _editValue; }
            set { _editValue = value; Text = Convert.ToString(value); }
        }

        public event OpenLinkEventHandler OpenLink;

        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);
            // The arguments carry no EditValue or Handled in this stub, and nothing is opened;
            // DevExpress passes the value and starts the link unless a handler sets Handled.
            OpenLink?.Invoke(this, new OpenLinkEventArgs());
        }
    }

    public class ImageComboBoxEdit : ComboBox
    {
        public ImageComboBoxEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Properties.Items.ListChanged += (sender, e) =>
            {
                Items.Clear();
                Sorted = Properties.Sorted;
                Items.AddRange(Properties.Items.ToArray());
            };
        }

        public RepositoryItemImageComboBox Properties { get; } = new RepositoryItemImageComboBox();

        // The chosen item's value; setting it chooses the item that has that value.
        public object EditValue
        {
            get { return (SelectedItem as ImageComboBoxItem)?.Value; }
            // A value that no item has leaves no item chosen and reads back as null in this stub,
            // while DevExpress keeps any value assigned to EditValue.
            set { SelectedItem = Properties.Items.FirstOrDefault(item => Equals(item.Value, value)); }
        }
    }

    public class SplitContainerControl : SplitContainer, ISupportInitialize
    {
        // DevExpress's Horizontal puts the panels side by side; false stacks them.
        public bool Horizontal
        {
            get { return Orientation == Orientation.Vertical; }
            set { Orientation = value ? Orientation.Vertical : Orientation.Horizontal; }
        }

        public int SplitterPosition { get { return SplitterDistance; } set { SplitterDistance = value; } }

        public new SplitFixedPanel FixedPanel
        {
            get { return (SplitFixedPanel)base.FixedPanel; }
            set { base.FixedPanel = (FixedPanel)value; }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public abstract class ValidationRule
    {
        public string ErrorText { get; set; }
        public abstract bool Validate(Control control, object value);
    }

    public class DXValidationProvider : Component, ISupportInitialize
    {
        private readonly System.Collections.Generic.Dictionary<Control, ValidationRule> _rules =
            new System.Collections.Generic.Dictionary<Control, ValidationRule>();
        private readonly ErrorProvider _errors = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };

        public DXValidationProvider(IContainer container) { container.Add(this); }

        public void SetValidationRule(Control control, ValidationRule rule) { _rules[control] = rule; }

        // Runs every rule on its control's edit value, shows the error text at each control that fails.
        public bool Validate()
        {
            bool valid = true;
            foreach (var pair in _rules)
            {
                object value = pair.Key is ImageComboBoxEdit combo ? combo.EditValue : pair.Key.Text;
                bool passed = pair.Value.Validate(pair.Key, value);
                _errors.SetError(pair.Key, passed ? string.Empty : pair.Value.ErrorText);
                valid &= passed;
            }
            return valid;
        }

        public System.Collections.Generic.IList<Control> GetInvalidControls()
        {
            // Failure is read back from the shown error text, so a failing rule with an empty
            // ErrorText is left out here, unlike DevExpress, which lists every control that
            // failed.
            return _rules.Keys.Where(control => _errors.GetError(control).Length > 0).ToList();
        }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _errors.Dispose();
            base.Dispose(disposing);
        }
    }
}
