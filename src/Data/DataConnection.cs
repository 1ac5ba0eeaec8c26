/*
 * Holds the settings for one SQL Server database, builds a connection string from them, and wraps
 * a single shared SqlConnection with an optional transaction. Open closes any earlier connection
 * and reloads the settings from the server XML file when that file exists. It then opens the
 * connection and runs two setup commands on it. On failure it writes the message to the HTTP
 * response and returns false. The query and execute methods build commands on that Connection,
 * enlist them in the current transaction when there is one, and pass them through AddParameters
 * before running them. BeginTransaction needs an open Connection; CommitTransaction and
 * RollBackTransaction clear the transaction so later commands run outside it.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Security;

using PelriTro.Common;
using PelriTro.Data;
using System.Data.SqlTypes;

namespace PelriTro.Data
{
    public partial class DataConnection
    {
        #region Conection string creator methods
        
        /// <summary>
        /// These fields back the public properties and are read each time ConnectionString is
        /// built. They start empty and are filled by the setters or by SetProperties.
        /// </summary>
        private string m_UserID = "";
        private string m_UserPassword = "";
        private string m_DataSource = "";
        private string m_InitialCatalog = "";
        private string m_WorkStationID = "";

        /// <summary>
        /// Set only between BeginTransaction and CommitTransaction or RollBackTransaction.
        /// SqlExecute and SqlQueryReader check it to decide whether a command joins the
        /// transaction.
        /// </summary>
        private SqlTransaction sqlTransaction = null;
        /// <summary>
        /// Public so callers can attach their own SqlCommand objects to it. Each Open replaces it
        /// with a new SqlConnection.
        /// </summary>
        public SqlConnection Connection = null;

        /// <summary>
        /// Initializes a new instance of the DataConnection class
        /// </summary>
        public DataConnection(
            )
        {
        }

        /// <summary>
        /// Returns the database connection string
        /// </summary>
        public string ConnectionString
        {
            get
            {
                // The string is rebuilt on every read, so a property change affects only
                // connections created afterwards, never one that is already open.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = m_DataSource;
                builder.InitialCatalog = m_InitialCatalog;
                builder.UserID = m_UserID;
                builder.Password = m_UserPassword;
                builder.WorkstationID = m_WorkStationID;
                return builder.ConnectionString;
            }
        }

        /// <summary>
        /// Get or sets current work station identification
        /// </summary>
        public string WorkStationID
        {
            get { return m_WorkStationID; }
            set { m_WorkStationID = value; }
        }

        /// <summary>
        /// Get or sets database server/data source
        /// </summary>
        public string DataSource
        {
            get { return m_DataSource; }
            set { m_DataSource = value; }
        }

        /// <summary>
        /// Get or sets the database name
        /// </summary>
        public string InitialCatalog
        {
            get { return m_InitialCatalog; }
            set { m_InitialCatalog = value; }
        }

        /// <summary>
        /// Gets the user password (credential) for requesting the database
        /// </summary>
        public string UserPassword
        {
            get { return m_UserPassword; }
            set { m_UserPassword = value; }
        }

        /// <summary>
        /// Gets the user id (credential) for requesting the database
        /// </summary>
        public string UserID
        {
            get { return m_UserID; }
            set { m_UserID = value; }
        }

        /// <summary>
        /// Gets the current transaction
        /// </summary>
        public SqlTransaction Transaction
        {
            get { return sqlTransaction; }
        }

        #endregion

        #region Connection methods

        private void SetProperties()
        {
            // If the file is missing, the method returns quietly and keeps the values set through
            // the properties. WorkStationID is only read here, so it must be set before Open.
            if (!File.Exists(PadraoServidorXmlArquivo)) return;
            PelriTro.Servers.ServerXML sx = new PelriTro.Servers.ServerXML(m_WorkStationID);
            this.DataSource = sx.DataSource;
            this.InitialCatalog = sx.InitialCatalog;
            this.UserID = sx.UserId;
            this.UserPassword = sx.UserPassword;
        }
        
        /// <summary>
        /// Validity is tested by actually opening a connection, so a true result leaves the
        /// connection open.
        /// </summary>
        public virtual bool IsValid()
        {
           
           return this.Open();
        }
        
        public virtual bool Open()
        {
            // Closing first means that repeated Open calls do not leave an earlier connection open
            // before Connection is replaced.
            Close();
            try
            {
                // The settings must be loaded before ConnectionString is read on the next line.
                this.SetProperties();
                Connection = new SqlConnection(ConnectionString);
                Connection.Open();

                // Both setup commands run before any caller query, so whatever session state they
                // set applies to every later command on this connection.
                SqlCommand dateCmd = new SqlCommand(DATE_FORMAT_COMMAND, Connection);
                dateCmd.CommandType = CommandType.Text;
                dateCmd.ExecuteNonQuery();

                SqlCommand cmdContext = new SqlCommand(CONTEXT_COMMAND + StatusChequePending, Connection);
                cmdContext.CommandType = CommandType.Text;
                cmdContext.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                // Every exception is reported through the response of the current HTTP request
                // rather than rethrown, and the caller only sees false.
                HttpContext.Current.Response.Write(err.Message);
                Close();
                return false;
            }

            return true;
        }

        public virtual bool Close()
        {
            // Returns true for a connection that was never opened or is already closed, so Close
            // can be called any number of times.
            if (Connection == null || Connection.State == ConnectionState.Closed) return true;
            Connection.Close();
            return (Connection.State == ConnectionState.Closed);
        }

        public virtual int SqlExecute(
            string pQuery
            )
        {

            try
            {

                SqlCommand command;
                int rc;

                // SqlClient refuses to run a command that lacks the transaction while a local
                // transaction is pending on its connection, so the command must carry
                // sqlTransaction whenever it is set.
                if (sqlTransaction != null)
                {

                    command = new SqlCommand(pQuery, Connection, sqlTransaction);

                }
                else
                {

                    command = new SqlCommand(pQuery, Connection);

                }

                this.AddParameters(command);
                // Returns the row count that SQL Server reports for the statement.
                rc = command.ExecuteNonQuery();
                return rc;
            }
            catch (Exception err)
            {
                err.ToString();
                // The bare throw keeps the original stack trace, and callers such as
                // Caixa.OpenCaixa rely on the exception to roll back.
                throw;
            }
        }

        /// <summary>
        /// The caller owns the returned reader and must dispose it. Until it does, the connection
        /// stays busy and cannot run other commands.
        /// </summary>
        public virtual SqlDataReader SqlQueryReader(
            string pQuery)
        {
            SqlDataReader reader;
            if (sqlTransaction != null)
            {
                SqlCommand command = new SqlCommand(pQuery, Connection, sqlTransaction);
                this.AddParameters(command);
                reader = command.ExecuteReader(CommandBehavior.Default);
            }
            else
            {
                SqlCommand command = new SqlCommand(pQuery, Connection);
                this.AddParameters(command);
                reader = command.ExecuteReader(CommandBehavior.Default);
            }
            return reader;
        }


        /// <summary>
        /// Returns the first column of the first row as text, or "" when there are no rows. A
        /// DBNull value also becomes "". The using block disposes the reader on every return path.
        /// </summary>
        public virtual string SqlQueryUniq(
            string pQuery)
        {
            string result = "";
            using (SqlDataReader reader = SqlQueryReader(pQuery))
            {
                if (!reader.HasRows)
                    return result;
                // The body returns on the first row, so at most one row is ever read.
                while (reader.Read())
                    return reader[0].ToString();
            }
            return result;
        }
        

        public virtual DataTable SqlQuery(
            string pQuery)
        {
            SqlDataReader reader;

            reader = SqlQueryReader(pQuery);

            if (reader == null)
                return null;

            // DataTable.Load reads the whole reader and takes its columns from the result set.
            DataTable table = new DataTable();
            using (reader)
                table.Load(reader);
            return table;

        }

        /// <summary>
        /// All rows are loaded first and then paged in memory. With 30 rows, Start 10 and Count 5
        /// give rows 10 to 14. Start 0 and Count -1 skip paging. Count 0 gives an empty table.
        /// Start -3 and Count 5 start at row 0 but stop before index 2.
        /// </summary>
        public virtual DataTable SqlQuery(
            string pQuery,
            int Start,
            int Count,
            string TableName
            )
        {
            SqlDataReader reader;
            DataTable table;

            reader = SqlQueryReader(pQuery);
            if (reader == null)
                return null;
            table = new DataTable(TableName);
            using (reader)
                table.Load(reader);
            if (Start > 0 || Count >= 0)
            {
                // Clone copies the schema and table name but no rows, so ImportRow fills an empty
                // copy.
                DataTable page = table.Clone();
                for (int i = Math.Max(Start, 0); i < table.Rows.Count && (Count < 0 || i < Start + Count); i++)
                    page.ImportRow(table.Rows[i]);
                table = page;
            }
            return table;
        }

        public virtual DataTable SqlQuery(
            string pQuery,
            string TableName
            )
        {
            // Start 0 with Count -1 makes the condition in the paging overload false, so the full
            // named table is returned.
            return SqlQuery(pQuery, 0, -1, TableName);
        }

        #endregion

        #region "Transaction methods"

        /// <summary>
        /// Needs an open Connection. SqlConnection does not allow parallel transactions, so a
        /// second call while one is pending throws before sqlTransaction is replaced.
        /// </summary>
        public void BeginTransaction(
            string TransactionName)
        {

            sqlTransaction = Connection.BeginTransaction(TransactionName);
            m_TransactionName = TransactionName;
        }

        public void CommitTransaction()
        {

            try
            {

                // When no transaction is pending, the method only clears the field.
                if (sqlTransaction != null)
                    sqlTransaction.Commit();

            }
            catch (Exception e)
            {

                e.ToString();
                // On a failed commit the exception propagates, and the reset below is skipped, so
                // sqlTransaction stays set.
                throw;

            }

            sqlTransaction = null;

        }

        public void RollBackTransaction()
        {

            if (sqlTransaction != null)
                sqlTransaction.Rollback();

            // Cleared in every case, so the commands that follow run without a transaction.
            sqlTransaction = null;

        }

        #endregion
    }
}
