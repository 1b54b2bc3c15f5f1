// Stand-in for the company's REST backend (EndPoint.Api, and the static file host EndPoint.Out), which can't be had.
// It serves only the routes the app calls (belleno/_belleno/Common/EndPoint.cs), with the request and
// response shapes the app's Service* classes write and read with Newtonsoft.Json, keeps its data in memory per company
// and computes lists, totals, numbers and files from what the app sent. Billing is not rebuilt: a subscription payment
// answers unpaid, and only an in-process call (BackendStore.MarkPaid) marks a company paid.
// Start in-process: using var backend = BackendHost.Start("http://127.0.0.1:0", seedPath);  backend.BaseAddress, backend.Store.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace Backend;

public static class BackendHost
{
    /// <summary>Starts the backend on <paramref name="url"/> (port 0 = a free port); <paramref name="seedPath"/> (or,
    /// when null, the environment variable BELLENO_SEED) names a seed file of accounts (see seed.json).</summary>
    public static BackendHandle Start(string url, string seedPath = null, bool log = false)
    {
        var store = new BackendStore();
        seedPath ??= Environment.GetEnvironmentVariable("BELLENO_SEED");
        if (!string.IsNullOrEmpty(seedPath))
        {
            // dotnet run starts in the project folder; a path given from the repository root falls back to the copy beside the program.
            if (!File.Exists(seedPath)) seedPath = Path.Combine(AppContext.BaseDirectory, Path.GetFileName(seedPath));
            store.LoadSeed(File.ReadAllText(seedPath));
        }
        var builder = WebApplication.CreateSlimBuilder();
        if (!log) builder.Logging.ClearProviders();
        // A second, https endpoint of this machine serves the stored photos (the app takes only an https photo address
        // as remote), with a certificate made at the start for 127.0.0.1.
        builder.WebHost.UseUrls(url, "https://127.0.0.1:0");
        builder.WebHost.UseKestrelHttpsConfiguration().ConfigureKestrel(k => k.ConfigureHttpsDefaults(h => h.ServerCertificate = Certificate()));
        var app = builder.Build();
        var routes = new Routes(app, store);
        Accounts.Map(routes);
        Commercial.Map(routes);
        Financial.Map(routes);
        Fiscal.Map(routes);
        Reports.Map(routes);
        app.MapFallback((HttpContext h) => Routes.Envelope(404, false, new[] { $"Rota não encontrada: {h.Request.Method} {h.Request.Path}" }, null));
        app.StartAsync().GetAwaiter().GetResult();
        var addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses;
        store.PhotoBase = addresses.First(a => a.StartsWith("https:"));
        var address = addresses.First(a => a.StartsWith("http:"));
        return new BackendHandle(app, store, new Uri(address.Replace("0.0.0.0", "127.0.0.1").Replace("[::]", "127.0.0.1")));
    }

    private static X509Certificate2 Certificate()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddIpAddress(System.Net.IPAddress.Loopback);
        request.CertificateExtensions.Add(names.Build());
        using var made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
    }
}

public sealed class BackendHandle : IDisposable
{
    private readonly WebApplication _app;
    internal BackendHandle(WebApplication app, BackendStore store, Uri baseAddress) { _app = app; Store = store; BaseAddress = baseAddress; }
    /// <summary>http://127.0.0.1:port, for BELLENO_API and BELLENO_OUT.</summary>
    public Uri BaseAddress { get; }
    public BackendStore Store { get; }
    public void WaitForShutdown() => _app.WaitForShutdownAsync().GetAwaiter().GetResult();
    public void Dispose() { _app.StopAsync().GetAwaiter().GetResult(); ((IDisposable)_app).Dispose(); }
}

/// <summary>A failed request: its message goes into the envelope's errors with this status.</summary>
public sealed class ApiError(string message, int status = 400) : Exception(message) { public int Status { get; } = status; }

/// <summary>One request: the store, the signed-in user and company, query, body and the public base address.</summary>
public sealed class Ctx(BackendStore store, HttpContext http, JsonNode body, IFormCollection form)
{
    public BackendStore S { get; } = store;
    public HttpContext Http { get; } = http;
    public JsonNode Body { get; } = body;
    public IFormCollection Form { get; } = form;
    public CompanyData Co { get; set; }
    public JsonObject User { get; set; }
    public Guid UserId => J.G(User, "ApplicationUserId");
    public string Base => $"{Http.Request.Scheme}://{Http.Request.Host}";
    public string Q(string key) { var v = Http.Request.Query[key].ToString(); return string.IsNullOrWhiteSpace(v) ? null : v.Trim(); }
    public Guid? QG(string key) => Guid.TryParse(Q(key), out var g) && g != Guid.Empty ? g : null;
    public DateTime? QD(string key) => DateTime.TryParse(Q(key), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d) ? d : null;
    public int QI(string key, int otherwise) => int.TryParse(Q(key), out var i) ? i : otherwise;
    public bool QB(string key) => bool.TryParse(Q(key), out var b) && b;
    public JsonObject BodyObj => Body as JsonObject ?? throw new ApiError("Corpo da requisição inválido");
    /// <summary>A body that is one object or an array of objects.</summary>
    public IEnumerable<JsonObject> BodyList => Body is JsonArray a ? a.OfType<JsonObject>() : Body is JsonObject o ? new[] { o } : throw new ApiError("Corpo da requisição inválido");
    /// <summary>The delta-sync instant the app appends (LastSyncSincWeb): "?lastSync=..." or a last path segment.</summary>
    public DateTime? Since => QD("lastSync") ?? QD("since") ?? (DateTime.TryParse(Uri.UnescapeDataString(Http.Request.RouteValues["since"]?.ToString() ?? ""), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d) ? d : null);
}

public sealed class Routes(WebApplication app, BackendStore store)
{
    public static readonly JsonSerializerOptions Json = new() { PropertyNamingPolicy = null, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping, Converters = { new DateConverter(), new DecimalConverter() } };

    public void Get(string path, Func<Ctx, object> f, bool anonymous = false) => Map(path, "GET", f, anonymous);
    public void Post(string path, Func<Ctx, object> f, bool anonymous = false) => Map(path, "POST", f, anonymous);
    public void Put(string path, Func<Ctx, object> f) => Map(path, "PUT", f, false);
    public void Delete(string path, Func<Ctx, object> f) => Map(path, "DELETE", f, false);
    public void PostPut(string path, Func<Ctx, object> f) { Post(path, f); Put(path, f); }
    /// <summary>A delta-sync GET: the path itself and the path with the last-sync instant appended.</summary>
    public void GetDelta(string path, Func<Ctx, object> f) { Get(path, f); Get(path.TrimEnd('/') + "/{since}", f); }

    private void Map(string path, string method, Func<Ctx, object> f, bool anonymous) =>
        app.MapMethods(path, new[] { method }, (Delegate)(Func<HttpContext, Task<IResult>>)(h => Run(h, f, anonymous)));

    private async Task<IResult> Run(HttpContext h, Func<Ctx, object> f, bool anonymous)
    {
        JsonNode body = null; IFormCollection form = null;
        try
        {
            if (h.Request.HasFormContentType) form = await h.Request.ReadFormAsync();
            else
            {
                var text = await new StreamReader(h.Request.Body, Encoding.UTF8).ReadToEndAsync();
                if (!string.IsNullOrWhiteSpace(text)) body = JsonNode.Parse(text, J.Options);
            }
        }
        catch (Exception e) when (e is JsonException or InvalidDataException) { return Envelope(400, false, new[] { "Corpo da requisição inválido: " + e.Message }, null); }
        lock (store.Gate)
        {
            var c = new Ctx(store, h, body, form);
            var auth = h.Request.Headers.Authorization.ToString();
            if (auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) store.Authenticate(c, auth[7..].Trim());
            if (!anonymous && c.User == null) return Envelope(401, false, new[] { "Sessão expirada. Entre novamente no aplicativo" }, null);
            try
            {
                var r = f(c);
                return r as IResult ?? Envelope(200, true, Array.Empty<string>(), r);
            }
            catch (ApiError e) { return Envelope(e.Status, false, new[] { e.Message }, null); }
            catch (Exception e) { return Envelope(500, false, new[] { "Erro interno do servidor: " + e.Message }, null); }
        }
    }

    /// <summary>The app's SyncView / SyncViewResponse / SyncViewPaging envelope; errors is never null.</summary>
    public static IResult Envelope(int status, bool success, IEnumerable<string> errors, object data) =>
        Results.Json(new { success, errors = errors.ToArray(), data }, Json, statusCode: status);

    /// <summary>Success without data (SyncViewResponse).</summary>
    public static IResult Done() => Envelope(200, true, Array.Empty<string>(), null);

    /// <summary>A page of rows: data { data, rows, totalRows } as SyncViewPaging reads it.</summary>
    public static object Page<T>(Ctx c, IEnumerable<T> rows, int records)
    {
        var all = rows.ToList();
        records = c.QI("records", records); var page = Math.Max(1, c.QI("page", 1));
        var part = all.Skip((page - 1) * records).Take(records).ToList();
        return new { data = part, rows = part.Count, totalRows = all.Count };
    }

    private sealed class DateConverter : System.Text.Json.Serialization.JsonConverter<DateTime>
    {
        public override DateTime Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => DateTime.Parse(r.GetString(), System.Globalization.CultureInfo.InvariantCulture);
        public override void Write(Utf8JsonWriter w, DateTime v, JsonSerializerOptions o) => w.WriteStringValue(v.ToString("yyyy-MM-ddTHH:mm:ss"));
    }

    /// <summary>Writes decimals without trailing zeros, so whole values read as integers too.</summary>
    private sealed class DecimalConverter : System.Text.Json.Serialization.JsonConverter<decimal>
    {
        public override decimal Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => r.GetDecimal();
        public override void Write(Utf8JsonWriter w, decimal v, JsonSerializerOptions o) => w.WriteRawValue(v.ToString("0.############", System.Globalization.CultureInfo.InvariantCulture));
    }
}
