// Stands in for the school's REST server (one API under the roots School_API, Quasarex_API, Portal_API and
// Sample_API), its portal files (School_portal, Quasarex_portal) and the online payment gateway, on one address.
// Run: dotnet run --project stubs/SchoolApi -- --urls http://127.0.0.1:5080
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

var at = Array.IndexOf(args, "--urls");
SchoolServer.Start(at >= 0 && at + 1 < args.Length ? args[at + 1] : "http://127.0.0.1:5080").WaitForShutdown();

public static class SchoolServer
{
    public static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = null, IncludeFields = true, PropertyNameCaseInsensitive = true,
        NumberHandling = JsonNumberHandling.AllowReadingFromString, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    // Builds the server on its seed (the seed.json beside this program unless a path is given), starts it on
    // the url and returns it: the caller stops it with StopAsync.
    public static WebApplication Start(string url, string seed = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        app.Urls.Add(url);
        var api = new Api(app, Db.Load(seed ?? Path.Combine(Path.GetDirectoryName(typeof(SchoolServer).Assembly.Location), "seed.json")));
        Login.Map(api);
        Attendance.Map(api);
        Fees.Map(api);
        Events.Map(api);
        Notices.Map(api);
        Chats.Map(api);
        Masters.Map(api);
        Homeworks.Map(api);
        Polls.Map(api);
        Portal.Map(app, api.Db);
        Gateway.Map(app, api.Db);
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }
}

// Registers one route under every API root; the answer is serialized with the app's own property names.
// One request at a time works on the data.
public class Api
{
    static readonly string[] Roots = { "/School_API", "/Quasarex_API", "/Portal_API", "/Sample_API" };
    readonly WebApplication app;
    public readonly Db Db;

    public Api(WebApplication app, Db db) { this.app = app; Db = db; }

    public void Get(string pattern, Func<HttpRequest, object> answer)
    {
        foreach (var root in Roots) app.MapGet(root + "/api/" + pattern, (HttpContext c) => Answer(() => answer(c.Request)));
    }

    public void Post(string pattern, Func<HttpRequest, JsonNode, object> answer)
    {
        foreach (var root in Roots)
            app.MapPost(root + "/api/" + pattern, async (HttpContext c) =>
            {
                JsonNode body = null;
                try { body = JsonNode.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync()); } catch (JsonException) { }
                return Answer(() => answer(c.Request, body));
            });
    }

    IResult Answer(Func<object> answer)
    {
        object o;
        lock (Db) o = answer();
        return o as IResult ?? Results.Json(o, SchoolServer.Json);
    }
}

public static class Ask
{
    // A query value, "" when missing.
    public static string Q(this HttpRequest r, string key) => r.Query[key].ToString().Trim();

    // A posted value as text, "" when missing or null.
    public static string S(this JsonNode n, string key) =>
        n?[key] is JsonValue v ? (v.TryGetValue<string>(out var s) ? s ?? "" : v.ToString()) : "";

    public static bool B(this JsonNode n, string key) =>
        n?[key] is JsonValue v && (v.TryGetValue<bool>(out var b) ? b : v.ToString().ToLower() == "true");

    public static IEnumerable<JsonNode> A(this JsonNode n, string key) => (n?[key] as JsonArray)?.Where(x => x != null) ?? Enumerable.Empty<JsonNode>();

    public static byte[] Bytes(this JsonNode n, string key)
    {
        var s = n.S(key);
        return s == "" ? null : Convert.FromBase64String(s);
    }

    public static List<string> Ids(string list) => list.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

    public const string Success = "success", Error = "error", NoData = "No Data";
}
