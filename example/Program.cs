/*
 * Makes sure the database has its tables, then turns the arguments into one modal dialog and shows
 * it; the exit code is 0 after the dialog closes and 2 when no dialog matches. The database is
 * prepared before the arguments are checked.
 */
using System;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using Qaction;
using Qaction.Utils;

/// <summary>
/// The start: prepares the database and opens a dialog as the command line says:
/// new | edit ID | copy ID | licence.
/// </summary>
public static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        Application.EnableVisualStyles();
        PrepareDatabase();
        Form form = CreateForm(args);
        if (form == null)
        {
            Console.Error.WriteLine("użycie: Example.exe new | edit ID | copy ID | licence");
            return 2;
        }
        using (form)
            form.ShowDialog();
        return 0;
    }

    /// <summary>Creates the tables from the schema when the database file is new.</summary>
    public static void PrepareDatabase()
    {
        var connection = new DbConnectionStringBuilder
        {
            ConnectionString = ConfigurationManager.ConnectionStrings[MsSqlU.NazwaPolaczenia].ConnectionString
        };
        string folder = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
        // The connection string must have a Data Source key, or the builder's indexer throws; with
        // |DataDirectory| removed, |DataDirectory|data.db becomes data.db inside the folder found
        // above.
        string file = Path.Combine(folder, ((string)connection["Data Source"]).Replace("|DataDirectory|", string.Empty));
        // ExeCom reports a failing schema script in a message box and returns false, which is
        // ignored here, so the dialog still opens.
        if (!File.Exists(file))
            MsSqlU.ExeCom(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));
    }

    public static Form CreateForm(string[] args)
    {
        string command = args.Length > 0 ? args[0] : "new";
        int id = 0;
        bool hasId = args.Length > 1 && int.TryParse(args[1], out id);
        switch (command)
        {
            case "new": return new TemplateEditForm(EditMode.NowyRekord, 0);
            // Without a valid integer second argument, as in edit x, hasId is false, and the null
            // leads to the usage message.
            case "edit": return hasId ? new TemplateEditForm(EditMode.EdycjaRekordu, id) : null;
            case "copy": return hasId ? new TemplateEditForm(EditMode.Kopiowanie, id) : null;
            case "licence": return new LicenseImportDialog("Wskaż plik aktywacyjny (*.kop) otrzymany od dostawcy programu.");
            default: return null;
        }
    }
}
