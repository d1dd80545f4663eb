// Stand-in for the app's web API (the maker's server), as a program:
//   dotnet run --project stubs/EvnonorServer -- --port 0 --version 1 --must-update 1
using System;

namespace EvnonorServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int Arg(string name, int fallback)
            {
                int i = Array.IndexOf(args, name);
                return i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : fallback;
            }
            using (var server = ApiServer.Start(Arg("--port", 0), Arg("--version", 1), Arg("--must-update", 1), Console.Out))
            {
                Console.WriteLine("Listening on " + server.BaseUrl + " (API " + server.ApiUrl + "); Ctrl+C stops");
                server.WaitForShutdown();
            }
        }
    }
}
