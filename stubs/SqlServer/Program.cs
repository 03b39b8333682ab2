// Stands in for Microsoft SQL Server: a TDS server on 127.0.0.1 for System.Data.SqlClient that runs
// the statements on a private PostgreSQL after turning the T-SQL forms the programs use into
// PostgreSQL (see Dialect.cs). Started and stopped by start.sh / stop.sh beside this file.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 1433;
            int pgPort = 5432;
            string pgHost = "127.0.0.1";
            string pgUser = "postgres";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--pg-port": pgPort = int.Parse(args[i + 1]); break;
                    case "--pg-host": pgHost = args[i + 1]; break;
                    case "--pg-user": pgUser = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("usage: SqlServerStandIn [--port N] [--pg-host H] [--pg-port N] [--pg-user U]");
                        return 2;
                }
            }
            // The programs' SQL logins are accepted as given; every session talks to PostgreSQL as
            // the private cluster's owner, in the database named by the login's Initial Catalog.
            string pgBase = "Host=" + pgHost + ";Port=" + pgPort + ";Username=" + pgUser + ";Pooling=false;Timeout=15;Command Timeout=0";
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SqlServerStandIn listening on 127.0.0.1:" + port + ", PostgreSQL at " + pgHost + ":" + pgPort);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                var session = new TdsSession(client, pgBase);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }
}
