// Starts one of the stand-in servers on this machine until the process is ended:
//   mail PORT            the mail-event API (events.example)
//   files PORT [FOLDER]  the download host (assets.example), serving FOLDER or the placeholder files in Downloads/
using System;
using System.IO;
using System.Threading;

namespace Servers
{
    static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[1], out var port) || args[0] != "mail" && args[0] != "files")
            {
                Console.Error.WriteLine("usage: mail PORT | files PORT [FOLDER]");
                return 2;
            }
            LocalServer server = args[0] == "mail" ? new MailEventServer(port)
                : new FileServer(port, args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "Downloads"));
            Console.WriteLine(server.GetType().Name + " listening on " + server.Url);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
