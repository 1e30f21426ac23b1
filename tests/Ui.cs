using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the user: shows a form modally and answers the forms that open, one step at a time. Each step
/// waits until the newest open form is the one it expects, then acts on it.
/// </summary>
internal static class Ui
{
    internal sealed class Step
    {
        public Func<Form, bool> When;
        public Action<Form> Act;
    }

    /// <summary>A fresh database for the start, in a folder of its own.</summary>
    public static void FreshDatabase()
    {
        string folder = Path.Combine(Path.GetTempPath(), "szablony-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        AppDomain.CurrentDomain.SetData("DataDirectory", folder);
        Program.PrepareDatabase();
    }

    public static void Run(Form form, params Step[] steps)
    {
        var queue = new Queue<Step>(steps);
        var clock = Stopwatch.StartNew();
        Exception failure = null;
        Action<Exception> fail = ex =>
        {
            failure = failure ?? ex;
            queue.Clear();
            foreach (Form open in Application.OpenForms.Cast<Form>().Reverse().ToArray())
                open.Close();
        };
        using (var timer = new Timer { Interval = 50 })
        {
            // A step acts outside the timer's tick, so that the dialogs it opens still see ticks.
            timer.Tick += (sender, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault();
                if (clock.Elapsed > TimeSpan.FromSeconds(30))
                    fail(new TimeoutException("the steps did not end with the forms closed"));
                else if (queue.Count > 0 && top != null && queue.Peek().When(top))
                {
                    Step step = queue.Dequeue();
                    top.BeginInvoke((Action)(() =>
                    {
                        try { step.Act(top); }
                        catch (Exception ex) { fail(ex); }
                    }));
                }
            };
            timer.Start();
            form.ShowDialog();
        }
        if (failure != null) throw new Exception("step failed", failure);
        Assert.Empty(queue);
    }

    public static Step On<T>(Action<T> act) where T : Form
    {
        return new Step { When = form => form is T, Act = form => act((T)form) };
    }

    /// <summary>Answers a message box, handing its caption to the test.</summary>
    public static Step MessageBox(Action<string> caption)
    {
        return new Step { When = form => form.GetType().Name == "MessageBoxForm", Act = form => { caption(form.Text); form.Close(); } };
    }

    /// <summary>Answers the file dialog with a file, or cancels it when there is none.</summary>
    public static Step FileDialog(string file)
    {
        return new Step
        {
            When = form => form.GetType().Name == "DialogForm",
            Act = form =>
            {
                if (file != null)
                    form.Controls.OfType<ComboBox>().Single(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                Press(form, file != null ? "Open" : "Cancel");
            }
        };
    }

    public static void Press(Control form, string text)
    {
        form.Controls.OfType<Button>().Single(button => button.Text == text).PerformClick();
    }

    public static T Find<T>(Control form, string name) where T : Control
    {
        return (T)form.Controls.Find(name, true).Single();
    }

    /// <summary>Chooses the item with that caption, as from the drop-down.</summary>
    public static void Choose(ComboBox combo, string caption)
    {
        combo.SelectedIndex = combo.FindStringExact(caption);
        Assert.NotEqual(-1, combo.SelectedIndex);
    }

    /// <summary>Clicks the link with that text beside a grid.</summary>
    public static void Link(Control form, string grid, string text)
    {
        HyperLinkEdit link = Find<Control>(form, grid).Parent.Controls.OfType<HyperLinkEdit>().Single(l => l.Text == text);
        typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
    }

    public static DataGridView Cells(Control form, string grid)
    {
        return Find<Control>(form, grid).Controls.OfType<DataGridView>().Single();
    }

    /// <summary>Edits a cell as a user would: focuses it, types or chooses the text, leaves it.</summary>
    public static void Type(DataGridView cells, int row, string field, string text)
    {
        cells.CurrentCell = cells.Rows[row].Cells.Cast<DataGridViewCell>().Single(c => c.OwningColumn.DataPropertyName == field);
        Assert.True(cells.BeginEdit(true));
        if (cells.EditingControl is ComboBox combo)
            Choose(combo, text);
        else
            cells.EditingControl.Text = text;
        Assert.True(cells.EndEdit());
    }
}
