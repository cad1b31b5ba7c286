// Console start of the PLC stand-in (outside hardware that cannot be had here):
// dotnet run --project stubs/PlcStandIn -- <loopback address> [--root <dir>]
using System;
using System.IO;
using System.Net;
using System.Threading;
using Zallevia.Stubs;

if ((args.Length != 1 && !(args.Length == 3 && args[1] == "--root")) || !IPAddress.TryParse(args[0], out IPAddress address))
{
    Console.Error.WriteLine("usage: PlcStandIn <loopback address> [--root <dir>]");
    return 2;
}

string root = args.Length == 3 ? args[2] : Path.Combine(Path.GetTempPath(), "plc-standin-" + Guid.NewGuid().ToString("N"));
var plc = new PlcStandIn();
try
{
    plc.Start(address, root);
}
catch (ArgumentException e)
{
    Console.Error.WriteLine(e.Message);
    return 2;
}
Console.WriteLine($"PLC stand-in on {address}: UDP 4445 (scan), TCP 4444 (cyclic), 23 (telnet), 21 (FTP, root {root}). Ctrl+C ends it.");
Thread.Sleep(Timeout.Infinite);
return 0;
