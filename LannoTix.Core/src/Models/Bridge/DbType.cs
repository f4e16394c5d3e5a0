/*
 * Database connection kinds; Odbc is 0 and therefore the default value.
 */
namespace LannoTix.Core.Models.Bridge
{
    public enum DbType
    {
        Odbc,
        OleDb,
    }
}
