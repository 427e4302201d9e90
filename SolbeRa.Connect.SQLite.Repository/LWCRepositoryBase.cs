/*
 * Supplies the LWC database file name and init script name that RepositoryBase needs.
 */
using Microsoft.Data.Sqlite;

namespace SolbeRa.Connect.SQLite.Repository
{
    public class LWCRepositoryBase : RepositoryBase
    {
        protected override string DATABASE_NAME => "LWC.db";
        protected override string INIT_DATABASE_SCRIPT => "initLWCDatabase.sql";

    }
}
