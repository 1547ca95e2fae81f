using UpdateCatalog;

if (args.Length == 0 || !Directory.Exists(args[0]))
{
    Console.Error.WriteLine("Usage: UpdateCatalog <folder with manifest.json and the installer> [port]");
    return 1;
}

using UpdateCatalogServer server = new(args[0], args.Length > 1 ? int.Parse(args[1]) : 0);
Console.WriteLine($"Serving {Path.GetFullPath(args[0])}. For SysDiag set SYSDIAG_UPDATE_CATALOG={server.Address}manifest.json");
Console.WriteLine("Press Ctrl+C to stop.");
Thread.Sleep(Timeout.Infinite);
return 0;
