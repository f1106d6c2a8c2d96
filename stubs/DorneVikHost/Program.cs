// Stand-in for the Android host: runs the app here and reads the user's commands from standard
// input, so a script can pipe them. DORNEVIK_HOST_DATA names the folder that keeps Preferences and
// SecureStorage between runs.
using DorneVikHost;

var packageFolder = Path.Combine(AppContext.BaseDirectory, "Raw");
var dataFolder = Environment.GetEnvironmentVariable("DORNEVIK_HOST_DATA") ?? Path.Combine(AppContext.BaseDirectory, "device");
using var host = new AppHost(packageFolder, dataFolder, Console.Out);
host.Start();
Console.WriteLine(host.Show());
while (Console.ReadLine() is { } line)
{
    if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase)) break;
    Console.WriteLine($"> {line}");
    Console.WriteLine(host.Execute(line));
}
