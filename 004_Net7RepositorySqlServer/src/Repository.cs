/*
 * Base class whose CreateCommand runs stored procedures on a connection set by the subclass, with
 * a fixed 3000-second timeout.
 */
namespace Net7.Repository.SqlServer;

public abstract class Repository
{
    protected System.Data.SqlClient.SqlConnection _context = null;

    protected System.Data.SqlClient.SqlCommand CreateCommand(string query)
    {
        return new System.Data.SqlClient.SqlCommand(query, _context) { CommandType = System.Data.CommandType.StoredProcedure, CommandTimeout = 3000 };
    }

}
