/*
 * Adds to DataConnection a queue of pending SQL parameters, which the command builders fill and
 * the run step empties, plus a stored-procedure call that takes its arguments as text. Command
 * fills m_Parameters, and AddParameters moves the whole queue onto one SqlCommand and then clears
 * it. SqlProcedureQuery builds its own parameters and never touches the queue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;

namespace PelriTro.Data
{
    public partial class DataConnection
    {
        #region Constants

        internal static readonly string PadraoServidorXmlArquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Servidor.xml");
        private const string DATE_FORMAT_COMMAND = "SET DATEFORMAT ymd";
        private const string CONTEXT_COMMAND = "SET CONTEXT_INFO ";
        private const string StatusChequePending = "0x01";
        /// <summary>
        /// Date and time run together, in the same layouts QueryInsertCaixa writes to CXDATA and
        /// CXHORA.
        /// </summary>
        public const string DATE_TIME_FORMAT = "yyyyMMddHH:mm:ss";

        #endregion

        private readonly List<SqlParameter> m_Parameters = new List<SqlParameter>();
        private string m_TransactionName = "";

        #region Parameter methods

        public SqlParameter AddParameterString(string pName, string pValue)
        {
            SqlParameter parameter = new SqlParameter(pName, SqlDbType.NVarChar);
            // A null value becomes DBNull. The parameter is only returned, not queued.
            parameter.Value = (object)pValue ?? DBNull.Value;
            return parameter;
        }

        /// <summary>
        /// Leaves the values for the next command that SqlExecute or SqlQueryReader runs, as @p0,
        /// @p1 ... of pQuery; a missing or null value, or the text "null", is DBNull.
        /// </summary>
        public string Command(string pQuery, params object[] pValues)
        {
            int count = 0;
            // The count is one more than the highest @pN, so "@p0 ... @p3" queues four parameters
            // even when fewer values are passed, and the missing ones become DBNull. A repeated
            // placeholder is queued once.
            foreach (Match match in Regex.Matches(pQuery, @"@p(\d+)"))
                count = Math.Max(count, int.Parse(match.Groups[1].Value) + 1);
            for (int i = 0; i < count; i++)
            {
                object value = i < pValues.Length ? pValues[i] : null;
                m_Parameters.Add(new SqlParameter("@p" + i, value == null || "null".Equals(value) ? DBNull.Value : value));
            }
            return pQuery;
        }

        private void AddParameters(SqlCommand pCommand)
        {
            pCommand.Parameters.AddRange(m_Parameters.ToArray());
            // Clearing right after the move binds each queued set to one command only.
            ClearParameters();
        }

        public void ClearParameters()
        {
            m_Parameters.Clear();
        }

        #endregion

        public string TransactionName
        {
            // Returns empty while no transaction is open, whatever name was stored.
            get { return sqlTransaction == null ? "" : m_TransactionName; }
        }

        public int SqlProcedureQuery(string pProcedureName, string pArgs)
        {
            SqlCommand command = new SqlCommand(pProcedureName, Connection, sqlTransaction);
            command.CommandType = CommandType.StoredProcedure;
            foreach (string arg in pArgs.Split('|'))
            {
                // Each '|' piece splits at its first '=', so "@K7_NUM=12|@K7_ITEM=3" gives two
                // NVarChar parameters and a value may itself contain '='. Pieces with no name
                // before '=' are dropped, and an empty value binds as empty text, not DBNull.
                int pos = arg.IndexOf('=');
                if (pos > 0)
                    command.Parameters.Add(AddParameterString(arg.Substring(0, pos), arg.Substring(pos + 1)));
            }
            return command.ExecuteNonQuery();
        }
    }
}
