using System;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace Qaction.Utils
{
    /// <summary>
    /// Plain ADO.NET on the database that the program's config file names: the connection string
    /// "Qaction", whose providerName picks the provider through DbProviderFactories.
    /// </summary>
    public static class MsSqlU
    {
        public const string NazwaPolaczenia = "Qaction";

        /// <summary>Runs the command; true when it ran, else the error is shown and the answer is false.</summary>
        public static bool ExeCom(string sql)
        {
            try
            {
                Wykonaj(sql, new object[0], polecenie => polecenie.ExecuteNonQuery());
                return true;
            }
            catch (Exception ex)
            {
                MsgU.ErrorStandart(ex.Message);
                return false;
            }
        }

        public static string ExeComToString(string sql)
        {
            return Convert.ToString(Wykonaj(sql, new object[0], polecenie => polecenie.ExecuteScalar()));
        }

        public static int ExeComToInt(string sql)
        {
            return Convert.ToInt32(Wykonaj(sql, new object[0], polecenie => polecenie.ExecuteScalar()));
        }

        /// <summary>The rows of a query; its values, where given, are the parameters @p0, @p1, ...</summary>
        public static DataTable ExeComToDataTable(string sql, params object[] wartosci)
        {
            return Wykonaj(sql, wartosci, polecenie =>
            {
                var tabela = new DataTable();
                using (DbDataReader czytnik = polecenie.ExecuteReader())
                {
                    tabela.Load(czytnik);
                }
                return tabela;
            });
        }

        public static DataRow ExeComToDataRow(string sql)
        {
            DataTable tabela = ExeComToDataTable(sql);
            return tabela.Rows.Count > 0 ? tabela.Rows[0] : null;
        }

        private static T Wykonaj<T>(string sql, object[] wartosci, Func<DbCommand, T> praca)
        {
            ConnectionStringSettings ustawienia = ConfigurationManager.ConnectionStrings[NazwaPolaczenia];
            using (DbConnection polaczenie = DbProviderFactories.GetFactory(ustawienia.ProviderName).CreateConnection())
            {
                polaczenie.ConnectionString = ustawienia.ConnectionString;
                polaczenie.Open();
                using (DbCommand polecenie = polaczenie.CreateCommand())
                {
                    polecenie.CommandText = sql;
                    for (int i = 0; i < wartosci.Length; i++)
                    {
                        DbParameter parametr = polecenie.CreateParameter();
                        parametr.ParameterName = "@p" + i;
                        parametr.Value = wartosci[i] ?? DBNull.Value;
                        polecenie.Parameters.Add(parametr);
                    }
                    return praca(polecenie);
                }
            }
        }
    }
}
