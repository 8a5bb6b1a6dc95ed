/*
 * Gives each caller SQL Server command objects on one connection that all instances share. The
 * constructor counts the instance in ActiveInstances, opens the shared connection if it is not
 * already open, and points both commands at it with no time limit.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

public sealed partial class DatabaseAccess
{
	public static int ActiveInstances = 0;
	private static string connectionString = DatabaseAccess.BuildConnectionString();

	/// <summary>
	/// Opened by the first constructor call and left open, so commands from every later instance
	/// run over this same connection.
	/// </summary>
	private static SqlConnection sharedConnection = new SqlConnection(DatabaseAccess.connectionString);

	public SqlConnection Connection = new SqlConnection(DatabaseAccess.connectionString);

	public SqlCommand ReadCommand = new SqlCommand();

	public SqlCommand WriteCommand = new SqlCommand();

	public SqlDataReader CurrentReader;

	public SqlParameter Parameter = new SqlParameter();

	public SqlDataAdapter Adapter = new SqlDataAdapter();

	public DatabaseAccess()
	{
		Interlocked.Increment(ref DatabaseAccess.ActiveInstances);
		this.Initialize();
		this.ReadCommand.Connection = DatabaseAccess.sharedConnection;
		this.WriteCommand.Connection = DatabaseAccess.sharedConnection;
		// A timeout of zero means no limit, so a long statement such as a backup is not cut off.
		this.ReadCommand.CommandTimeout = 0;
		this.WriteCommand.CommandTimeout = 0;
	}

	/// <summary>
	/// The server named in the service's settings, database master, Windows login: the service
	/// runs as LocalSystem.
	/// </summary>
	private static string BuildConnectionString()
	{
		return "Data Source= " + ConfigurationManager.AppSettings["ServerName"] + " ;Initial Catalog=master;Integrated Security=true;";
	}

	private void Initialize()
	{
		if (DatabaseAccess.sharedConnection.State != ConnectionState.Open)
		{
			DatabaseAccess.sharedConnection.Open();
		}
	}

	~DatabaseAccess()
	{
		// Runs only when the garbage collector finalizes an instance, so the count can stay higher
		// than the number of instances still in use.
		Interlocked.Decrement(ref DatabaseAccess.ActiveInstances);
	}
}
