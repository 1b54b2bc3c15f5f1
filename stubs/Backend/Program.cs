// Runs the backend stand-in: dotnet run --project stubs/Backend --urls http://127.0.0.1:5080
// (BELLENO_SEED may name a seed file of accounts, e.g. stubs/Backend/seed.json).
var i = Array.IndexOf(args, "--urls");
var url = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("ASPNETCORE_URLS") ?? "http://127.0.0.1:5080";
using var backend = Backend.BackendHost.Start(url.Split(';')[0], log: true);
Console.WriteLine($"Backend stand-in listening on {backend.BaseAddress}");
backend.WaitForShutdown();
