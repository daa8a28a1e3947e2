/*
 * Reads an optional --seed, starts a Host, prints the command list, map legend and first view,
 * then feeds each standard-input line to Execute until input ends or a quit line arrives.
 */
using System;

/// <summary>
/// The start: `dotnet run --project example [-- --seed N]`, then one command a line on standard input.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // A seed from the tick count varies between runs; printing it lets a run be repeated.
        int seed = Environment.TickCount;
        // The bound stops one short, so a --seed with nothing after it is ignored; a later --seed
        // overrides an earlier one.
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--seed" && !int.TryParse(args[i + 1], out seed))
            {
                Console.Error.WriteLine("--seed needs a number");
                return 2;
            }
        }
        Host host = Host.Start(seed);
        // Echoing redirected input puts each command beside its output.
        bool echo = Console.IsInputRedirected;
        Console.WriteLine("seed " + seed + ". Commands: wait N, key W|A|S|D|Space N, swipe up|down|left|right, tap, hold N, click NAME, show, quit");
        Console.WriteLine("map: # wall  + destructible wall  $ coin wall  . floor  P player  @ player on a bomb  b bomb");
        Console.WriteLine("     B blocker  K kicker  T turret  Z zombie  c coin  s shield  v speed  x super size (top row first)");
        Console.Write(host.Show());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (echo)
                Console.WriteLine("> " + line);
            string output = host.Execute(line);
            if (output.Length > 0)
                Console.Write(output.EndsWith("\n") ? output : output + "\n");
            // Quit is checked after Execute has run the line.
            if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                break;
        }
        return 0;
    }
}
