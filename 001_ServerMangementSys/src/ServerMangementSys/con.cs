/*
 * Builds one SQL Server connection string for the master database and shares it, along with a
 * static connection cnS, across every instance of con. Each instance opens cnS in its constructor,
 * points its two commands at it and reopens it whenever it closes; its own cn is kept separate and
 * only closed here. Passing a server name to the constructor rebuilds the string and swaps cnS for
 * all later users. The pa_ methods reset pa to a fresh parameter of one SQL type.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Timers;


namespace ServerMangementSys
{
    
    public class con
    {
        public static string serverip = "";
        /// <summary>
        /// Rises in each constructor and falls in the finalizer, so it counts instances not yet
        /// finalized rather than open connections.
        /// </summary>
        public static int connections = 0;
        /// <summary>
        /// Static initializers run in text order, so constr is still null when GetConnectionString
        /// is called here and a full string is built.
        /// </summary>
        private static  string constr = GetConnectionString();

        /// <summary>
        /// Takes constr as it is before the constructor body runs; a server passed to that
        /// constructor points cn at that server.
        /// </summary>
        public SqlConnection cn = new SqlConnection(constr);
        private static SqlConnection cnS = new SqlConnection(constr);

        public SqlDataReader rd;
        public SqlCommand cmd1 = new SqlCommand();
        public SqlCommand cmd2 = new SqlCommand();

        public SqlParameter pa = new SqlParameter();
        public SqlDataAdapter da = new SqlDataAdapter();

        public con(params string[]  serverip) 
        {
            if (serverip.Length != 0)
            {
                // A given server replaces the shared string and cnS for every instance created
                // afterwards; the old cnS is closed once replaced, so its handlers reopen the new one.
                constr = GetConnectionString(serverip[0]);
                closecon();
                cn = new SqlConnection(constr);
                SqlConnection oldcnS = cnS;
                cnS = new SqlConnection(constr);
                oldcnS.Close();
            }
            // The handler is attached to whichever cnS is current at this moment, and each new
            // instance adds another subscriber.
            cnS.StateChange += cnS_StateChange;
            System.Threading.Interlocked.Increment(ref connections);
            opencon();
            cmd1.Connection = cnS;
            cmd2.Connection = cnS;
            // A timeout of zero lets these commands wait without limit.
            cmd1.CommandTimeout = 0;
            cmd2.CommandTimeout = 0; 
        }


        private void cnS_StateChange(object sender, System.Data.StateChangeEventArgs e)
        {
            // opencon can throw from inside this handler if the server cannot be reached.
            if (cnS.State == System.Data.ConnectionState.Closed) opencon();

        }

        ~con() {
            System.Threading.Interlocked.Decrement(ref connections);

        
        }

         private static string GetConnectionString(params string[]serverip)
         {
             // Calls without a server reuse the cached string, so a second con() gets the same
             // string, while con("x") always rebuilds it.
             if (constr != null && serverip.Length == 0) { return constr; }
             string Server;
             string Database = "master";
             string sqluser = "YOUR_SQL_USER";
             string sqlpasswd = "YOUR_SQL_PASSWORD";

             // The default server name comes from a MainForm created and disposed just to read
             // ServerName.
             MainForm form = new MainForm();
             Server = form.ServerName;
             form.Dispose();

             string security = "";

             // With Server_activated false the Windows login is used; otherwise the SQL user and
             // password are appended.
             if (!ServerMangementSys.MainForm.Server_activated)
             {
                 security = "Integrated Security=true;";

             }
             else
             {
                 security = "Integrated Security=false;User ID="
                                   + sqluser + ";Password=" + sqlpasswd;

             }
              if(serverip.Length!=0)Server=serverip[0];
             // Records the server actually chosen in the static field, which all instances see.
             con.serverip=Server;

             return "Data Source= " + Server + " ;Initial Catalog=" + Database + ";"
                                 + security;
        }

        public void closecon()
        {
            // Only cn is closed here; cnS is left to its handlers, and errors from closing are
            // ignored.
            if (cn.State == System.Data.ConnectionState.Open)
            {
                try
                {
                    cn.Close();
                }
                catch { }
            }
        }


        public void opencon()
        {
            // Open failures are rethrown to the caller, such as the constructor.
            if (cnS.State != System.Data.ConnectionState.Open)
            {
                try
                {
                    cnS.Open();
                }
                catch 
                {
                    throw;
                }
            }
        }

        public void pa_Varchar()
        {
            // Each pa_ method replaces pa instead of changing it, so a parameter already handed to
            // a command is not altered.
            pa = new SqlParameter();
            pa.SqlDbType = SqlDbType.VarChar;
        }

        public void pa_VarBinary()
        {
            pa = new SqlParameter();
            pa.SqlDbType = SqlDbType.VarBinary;

        }

        public void pa_bool()
        {
            pa = new SqlParameter();
            pa.SqlDbType = SqlDbType.Bit;
        }

        public void pa_int()
        {
            pa = new SqlParameter();
            pa.SqlDbType = SqlDbType.Int;
        }

        public void pa_date()
        {
            pa = new SqlParameter();
            pa.SqlDbType = SqlDbType.DateTime;
        }

        public void pa_float()
        {
            pa = new SqlParameter();
            pa.SqlDbType = SqlDbType.Float;
        }

    }
}
