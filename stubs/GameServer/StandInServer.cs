// Stand-in for the game server: answers POST /remote/<service>[?sid=...] in JSON-RPC 1.0 with results
// read from data/<service>.json ({"method": result}). In the data, {"$byArgN"|"$bySid": {"value": R, "*": R}}
// picks a result by the N-th param or the session id, {"$error": "text"} answers an error,
// "$now+ms" is the current time in ms, "$argN" the N-th param and "$ref:name" is the entry of common.json of that name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public sealed class StandInServer : IDisposable
{
    private readonly HttpListener mListener = new HttpListener();

    public readonly List<(string service, string method, string args, string sid)> Calls = new List<(string, string, string, string)>();
    public int Port { get; private set; }
    public string[] DataDirs { get; private set; }

    public static string DefaultDataDir
    {
        get
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "data");
            return Directory.Exists(dir) ? dir : Path.GetFullPath(Path.Combine("stubs", "GameServer", "data"));
        }
    }

    // dataDir: a folder whose files and methods come before the default data folder's (a variant).
    public static StandInServer Start(string dataDir = null, int port = 3321)
    {
        StandInServer server = new StandInServer();
        server.Port = port;
        server.DataDirs = new[] { dataDir, DefaultDataDir }.Where(d => d != null).Select(Path.GetFullPath).Distinct().ToArray();
        server.mListener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        foreach (string host in new[] { "localhost", "game-server.example" })
            if (Loopback(host)) server.mListener.Prefixes.Add(string.Format("http://{0}:{1}/", host, port));
        server.mListener.Start();
        Task.Run(server.Loop);
        return server;
    }

    // The client names the host game-server.example (an /etc/hosts entry): served only while it is this machine.
    private static bool Loopback(string host)
    {
        try { IPAddress[] addrs = Dns.GetHostAddresses(host); return addrs.Length > 0 && addrs.All(IPAddress.IsLoopback); }
        catch (Exception) { return false; }
    }

    public List<(string service, string method, string args, string sid)> CallsOf(string service)
    {
        lock (Calls) return Calls.Where(c => c.service == service).ToList();
    }

    public void Dispose()
    {
        if (mListener.IsListening) mListener.Close();
    }

    private async Task Loop()
    {
        while (mListener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await mListener.GetContextAsync(); }
            catch (Exception) { return; }
            try { Handle(ctx); }
            catch (Exception e) { Console.WriteLine("[server] " + e); ctx.Response.StatusCode = 500; ctx.Response.Close(); }
        }
    }

    private void Handle(HttpListenerContext ctx)
    {
        string path = ctx.Request.Url.AbsolutePath;
        if (ctx.Request.HttpMethod != "POST" || !path.StartsWith("/remote/"))
        {
            ctx.Response.StatusCode = 404;
            ctx.Response.Close();
            return;
        }
        string service = path.Substring("/remote/".Length);
        JsonNode body;
        using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = JsonNode.Parse(reader.ReadToEnd());
        string method = (string)body["method"];
        JsonArray args = body["params"] as JsonArray ?? new JsonArray();
        string argsJson = args.ToJsonString();
        string sid = ctx.Request.QueryString["sid"];
        lock (Calls) Calls.Add((service, method, argsJson, sid));
        Console.WriteLine("[call] {0}.{1} {2}{3}", service, method, argsJson, sid == null ? "" : " sid=" + sid);

        JsonObject reply = new JsonObject { ["id"] = body["id"]?.DeepClone(), ["result"] = null, ["error"] = null };
        JsonNode result = Pick(Find(service, method), args, sid);
        if (result is JsonObject err && err.ContainsKey("$error"))
            reply["error"] = new JsonObject { ["code"] = 1, ["message"] = err["$error"].DeepClone() };
        else if (result == null && !Has(service, method))
            reply["error"] = new JsonObject { ["code"] = -32601, ["message"] = "no such method: " + service + "." + method };
        else
            reply["result"] = Expand(result, args);
        byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
        ctx.Response.ContentType = "application/json; charset=utf-8";
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }

    private JsonObject Load(string dir, string name)
    {
        string file = Path.Combine(dir, name + ".json");
        return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) as JsonObject : null;
    }

    private bool Has(string service, string method)
    {
        return DataDirs.Any(d => Load(d, service)?.ContainsKey(method) == true);
    }

    private JsonNode Find(string file, string name)
    {
        foreach (string dir in DataDirs)
        {
            JsonObject obj = Load(dir, file);
            if (obj != null && obj.ContainsKey(name)) return obj[name];
        }
        return null;
    }

    private static JsonNode Pick(JsonNode node, JsonArray args, string sid)
    {
        while (node is JsonObject obj && obj.Count == 1 && obj.First().Key.StartsWith("$by"))
        {
            string key = obj.First().Key;
            JsonNode by = key == "$bySid" ? JsonValue.Create(sid) : args.ElementAtOrDefault(int.Parse(key.Substring(6)));
            JsonObject cases = (JsonObject)obj.First().Value;
            string value = by is JsonValue v ? v.ToString() : by?.ToJsonString() ?? "";
            node = cases.ContainsKey(value) ? cases[value] : cases["*"];
        }
        return node;
    }

    private JsonNode Expand(JsonNode node, JsonArray args)
    {
        if (node is JsonObject obj)
            return new JsonObject(obj.Select(p => new KeyValuePair<string, JsonNode>(p.Key, Expand(p.Value, args))));
        if (node is JsonArray arr)
            return new JsonArray(arr.Select(n => Expand(n, args)).ToArray());
        string text = node is JsonValue val && val.TryGetValue(out string s) ? s : null;
        if (text == null || !text.StartsWith("$")) return node?.DeepClone();
        if (text.StartsWith("$ref:")) return Expand(Find("common", text.Substring(5)) ?? throw new KeyNotFoundException(text), args);
        if (text.StartsWith("$now")) return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + (text.Length > 4 ? long.Parse(text.Substring(4)) : 0);
        if (text.StartsWith("$arg")) return args.ElementAtOrDefault(int.Parse(text.Substring(4)))?.DeepClone();
        return node.DeepClone();
    }
}
