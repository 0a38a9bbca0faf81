// SQL Server stand-in: the program. Listens on 127.0.0.1 at the given port, keeps one SQLite file
// per catalog in the data folder and, given --load, fills an empty data folder from *.sql files
// (a sub-folder of the load folder gives one more catalog).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        const string Usage = "usage: SqlServer --port <port> --data <folder> --sa-password <password> [--catalog <name>] [--load <folder>] [--verbose]";

        static int Main(string[] args)
        {
            int port = 0;
            string data = null, sa = null, catalog = "ngmodel", load = null;
            bool verbose = false;
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                string Next() { if (i + 1 >= args.Length) throw new ArgumentException(a + " needs a value"); return args[++i]; }
                switch (a)
                {
                    case "--port": port = int.Parse(Next()); break;
                    case "--data": data = Next(); break;
                    case "--sa-password": sa = Next(); break;
                    case "--catalog": catalog = Next(); break;
                    case "--load": load = Next(); break;
                    case "--verbose": verbose = true; break;
                    default: Console.Error.WriteLine(Usage); return 2;
                }
            }
            if (port <= 0 || data == null || sa == null)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            var server = new Server(data, catalog, sa) { Verbose = verbose };
            if (!server.CatalogExists(catalog))
            {
                server.CreateCatalog(catalog);
                if (load != null && !Load(server, catalog, load)) return 1;
                // each sub-folder of the load folder is one more catalog, named as the folder: the load
                // folder's files, then the sub-folder's own
                foreach (string sub in load == null ? new string[0] : Directory.GetDirectories(load).OrderBy(d => d, StringComparer.Ordinal).ToArray())
                {
                    server.CreateCatalog(Path.GetFileName(sub));
                    if (!Load(server, Path.GetFileName(sub), load) || !Load(server, Path.GetFileName(sub), sub)) return 1;
                }
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            server.Log("SQL Server stand-in listening on 127.0.0.1:" + port + ", data in " + server.DataDir);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                var session = new TdsSession(server, client);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }

        // runs the *.sql files of a folder in name order into the catalog, batches split on GO lines
        static bool Load(Server server, string catalog, string folder)
        {
            var ctx = new Ctx { Cat = server.GetCatalog(catalog), Login = "sa" };
            var go = new Regex(@"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            foreach (string file in Directory.GetFiles(folder, "*.sql").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal))
            {
                foreach (string batch in go.Split(File.ReadAllText(file)))
                {
                    if (batch.Trim() == "") continue;
                    var outs = Engine.ExecuteBatch(server, ctx, batch);
                    var err = outs.FirstOrDefault(o => o.Error != null);
                    if (err != null)
                    {
                        Console.Error.WriteLine("loading " + Path.GetFileName(file) + " failed: error " + err.Error.Number + ": " + err.Error.Message);
                        server.Log("loading " + Path.GetFileName(file) + " failed; the data folder is left empty");
                        server.DropAll();
                        return false;
                    }
                }
                server.Log("loaded " + Path.GetFileName(file));
            }
            return true;
        }
    }
}
