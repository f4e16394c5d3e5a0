/*
 * Pairs a connection string with the DbType it targets; both stay settable after construction.
 */
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Models.Bridge;

public class DbConnectionInfo
{
    public DbConnectionInfo(string connectionString, DbType dbType)
    {
        ConnectionString = connectionString;
        DbType = dbType;
    }

    public string ConnectionString { get; set; }
    public DbType DbType { get; set; }
}
