// Stand-in for SQL Server's sqlcmd: runs a T-SQL script file against the stand-in database.
// Usage: mono SqlServerStandIn.exe "<connection string>" script.sql
using System;
using System.IO;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn.exe \"<connection string>\" script.sql");
                return 2;
            }
            using (StandInConnection connection = new StandInConnection { ConnectionString = args[0] })
            {
                connection.Open();
                StandInCommand command = new StandInCommand { Connection = connection, CommandText = File.ReadAllText(args[1]) };
                command.ExecuteNonQuery();
            }
            return 0;
        }
    }
}
