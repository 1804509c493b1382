// Stand-in for the school's mobile API server (not reachable here): answers the routes the app calls from data.json.
using SchoolServer;

var url = SchoolApi.Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
Console.WriteLine("School server: " + url);
Thread.Sleep(Timeout.Infinite); // Ctrl+C / SIGTERM end the process (no host lifetime hooks the signals)
