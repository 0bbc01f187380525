// Starts the stand-in of the MiveNo online service (see ServiceStandIn.cs) on 127.0.0.1.
using System;
using System.IO;
using System.Threading;

namespace MiveNoService
{
  public static class Program
  {
    /// <summary>
    /// MiveNoService.exe &lt;port&gt; [seed.json]; without a seed file, seed.json beside the program.
    /// </summary>
    public static void Main(string[] args)
    {
      int port = int.Parse(args[0]);
      string seed = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
      new ServiceStandIn(port, File.ReadAllText(seed)).Start();
      Console.WriteLine($"MiveNo service stand-in on http://127.0.0.1:{port}");
      Console.WriteLine($"  ServiceUrl = http://127.0.0.1:{port}/api");
      Console.WriteLine($"  AuthUrl    = http://127.0.0.1:{port}/auth");
      Thread.Sleep(Timeout.Infinite);
    }
  }
}
