// Replaces the store's PHP backend (the scripts under StoreDirectory.PhpPath) and its file host
// (the files under StoreDirectory.WebAssetsPath) with a small working server: an HttpListener on
// 127.0.0.1 that keeps its tables as JSON files in a data folder, filled from seed/ when empty.
// Requests, JSON types and texts: as the client's calls in src/ send and read them (README.md).
//   dotnet run --project stubs/StoreServer -- --port 8080 --data DIR
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StoreServer;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = 0;
        string data = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port" && int.TryParse(args[i + 1], out var p)) port = p;
            else if (args[i] == "--data") data = args[i + 1];
            else { data = null; break; }
        }
        if (port <= 0 || data == null || args.Length % 2 != 0)
        {
            Console.Error.WriteLine("usage: StoreServer --port PORT --data DIR");
            return 2;
        }
        using var server = new Server(data);
        server.Start(port);
        Console.WriteLine($"Store server at {server.BaseUrl} with data in {server.DataDir} (Ctrl+C stops it)");
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
        AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Set();
        stop.Wait();
        return 0;
    }
}

// ---- table rows: field names and JSON types exactly as the client reads them ----
public class User { public int id; public string name, pass, phone, email, address, city, country; public int own; public int status; }
public class StoreRow { public string id, version, name, address, phone, logo, type, status; }
/// <summary>One store's layout and item list, kept as the JSON texts that were posted.</summary>
public class StoreTables { public string boards = "[]"; public string items = "[]"; }
public class ItemInfo { public string code, nam, brand, w, h, d, weight, type, category, subcategory, subsubcategory, desc, note; }
public class BasketRow { public int user_id; public string store_id; public JArray basket = new(); public string favorite; }
public class Address
{
    public int id, user_id; public string country; public int city_id, area_id, street_id;
    public string building, floor, note, location, status;
}
public class Order
{
    public int id, user_id; public string order_items, status, created_at, updated_at;
    public double price, discount, tax, deliv_cost, total; public string address, note;
}

/// <summary>Answered as HTTP 400 with its message.</summary>
public class BadRequest(string message) : Exception(message);

public sealed class Reply
{
    public int Status = 200;
    public string Type = "text/plain; charset=utf-8";
    public byte[] Body = Array.Empty<byte>();
    public static Reply Text(string text, int status = 200) => new() { Status = status, Body = Encoding.UTF8.GetBytes(text) };
    public static Reply Json(object value, int status = 200) => RawJson(JsonConvert.SerializeObject(value, Formatting.None), status);
    public static Reply RawJson(string json, int status = 200) =>
        new() { Status = status, Type = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(json) };
    public static Reply NotFound(string what = "not found") => Text(what, 404);
}

public sealed class Request
{
    public string Method, Path, RawUrl, ContentType;
    public System.Collections.Specialized.NameValueCollection Query;
    public byte[] Body;

    public string Q(string name) => Query[name] ?? throw new BadRequest($"missing query parameter {name}");
    public int QInt(string name) => Server.ToInt(Q(name), name);

    public JObject Json()
    {
        try { return JObject.Parse(Encoding.UTF8.GetString(Body)); }
        catch (JsonException e) { throw new BadRequest("unreadable JSON body: " + e.Message); }
    }
    public T Json<T>()
    {
        try { return Json().ToObject<T>(); }
        catch (Exception e) when (e is JsonException or FormatException or ArgumentException or InvalidCastException)
        { throw new BadRequest("unreadable JSON body: " + e.Message); }
    }

    Dictionary<string, FormPart> _form;
    public Dictionary<string, FormPart> Form()
    {
        try { return _form ??= FormReader.Read(Body, ContentType); }
        catch (FormatException e) { throw new BadRequest(e.Message); }
    }
    public string F(string name) => Form().TryGetValue(name, out var p) ? p.Text : throw new BadRequest($"missing form field {name}");
    public string FOr(string name, string fallback) => Form().TryGetValue(name, out var p) ? p.Text : fallback;
    public int FInt(string name) => Server.ToInt(F(name), name);
    public FormPart File(string name) =>
        Form().TryGetValue(name, out var p) && p.FileName != null ? p : throw new BadRequest($"missing file field {name}");
}

public sealed class Server : IDisposable
{
    static readonly string[] Platforms = { "win", "android", "mac", "webgl" };
    static readonly string[] PhpPrefixes = { "/vr_store_res/PHPScripts/", "/vr_store_res/PHPScripts_dev/", "/res/PHPScripts/" };
    const string Res = "/vr_store_res/";
    const string BundleTemplate = "bundle-template.txt";

    readonly object _gate = new();
    readonly Dictionary<string, (string method, Func<Request, Reply> handler)> _php = new();
    HttpListener _listener;
    Thread _thread;

    public string DataDir { get; }
    public string BaseUrl { get; private set; }
    /// <summary>One line per request; Console by default.</summary>
    public Action<string> Log { get; set; } = Console.WriteLine;

    string ResDir => Path.Combine(DataDir, "vr_store_res");

    public Server(string dataDir)
    {
        DataDir = Path.GetFullPath(dataDir);
        Directory.CreateDirectory(DataDir);
        if (!Directory.EnumerateFileSystemEntries(DataDir).Any())
            Seed(Path.Combine(AppContext.BaseDirectory, "seed"));

        // users
        Php("GET", "GetUsersData.php", GetUsersData);
        Php("POST", "AddUser.php", AddUser);
        Php("POST", "update_password.php", UpdatePassword);
        Php("POST", "send_activation_code.php", SendActivationCode);
        Php("POST", "activate_account.php", ActivateAccount);
        // stores
        Php("GET", "GetStores.php", r => Reply.Json(new { rows = Load<List<StoreRow>>("stores.json") }));
        Php("GET", "fetch_store_data.php", FetchStoreData);
        Php("POST", "updateBoards.php", r => UpdateStoreTable(r, "boards_json", boards: true));
        Php("POST", "updateItems.php", r => UpdateStoreTable(r, "items_json", boards: false));
        // catalogue
        Php("GET", "fetch_items.php", r => Reply.Json(Load<List<ItemInfo>>("items_info.json")));
        Php("POST", "add_item.php", AddItem);
        Php("POST", "update_item_info.php", UpdateItem);
        Php("POST", "delete_item.php", DeleteItem);
        Php("POST", "uploadThumb.php", r => Upload(r, "assetthumpsimg"));
        Php("POST", "uploadImage.php", r => Upload(r, "assetbundlesimg"));
        Php("POST", "uploadBundle.php", UploadBundle);
        Php("POST", "deleteThumb.php", DeleteThumb);
        // baskets, addresses, orders
        Php("GET", "get_basket.php", GetBasket);
        Php("POST", "add_or_update_basket.php", AddOrUpdateBasket);
        Php("POST", "get_addresses.php", GetAddresses);
        Php("POST", "insert_address.php", InsertAddress);
        Php("POST", "update_address.php", UpdateAddress);
        Php("POST", "update_address_status.php", UpdateAddressStatus);
        Php("POST", "InsertOrder.php", InsertOrder);
        Php("GET", "get_orders.php", GetOrders);
        Php("POST", "send_order_email.php", SendOrderEmail);
        // avatars
        Php("GET", "Char_Thumbs.php", CharThumbs);
    }

    void Php(string method, string name, Func<Request, Reply> handler) => _php[name] = (method, handler);

    public void Start(int port)
    {
        if (_listener != null) throw new InvalidOperationException("already started");
        BaseUrl = $"http://127.0.0.1:{port}/";
        _listener = new HttpListener();
        _listener.Prefixes.Add(BaseUrl);
        _listener.Start();
        _thread = new Thread(Listen) { IsBackground = true, Name = "StoreServer" };
        _thread.Start();
    }

    public void Dispose()
    {
        var listener = _listener;
        if (listener == null) return;
        try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        _thread?.Join(2000);
    }

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    void Listen()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try { ctx = _listener.GetContext(); }
            catch (Exception e) when (e is HttpListenerException or ObjectDisposedException or InvalidOperationException) { return; }
            ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
        }
    }

    void Serve(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        Reply reply;
        try
        {
            using var body = new MemoryStream();
            req.InputStream.CopyTo(body);
            string raw = req.RawUrl ?? "/";
            int q = raw.IndexOf('?');
            var request = new Request
            {
                Method = req.HttpMethod,
                RawUrl = raw,
                Path = Uri.UnescapeDataString(Regex.Replace(q < 0 ? raw : raw[..q], "/{2,}", "/")),
                Query = System.Web.HttpUtility.ParseQueryString(q < 0 ? "" : raw[(q + 1)..]),
                ContentType = req.ContentType,
                Body = body.ToArray(),
            };
            lock (_gate) reply = Route(request);
        }
        catch (BadRequest e) { reply = Reply.Text(e.Message, 400); }
        catch (Exception e) { reply = Reply.Text("server error: " + e.Message, 500); Log?.Invoke(e.ToString()); }
        try
        {
            ctx.Response.StatusCode = reply.Status;
            ctx.Response.ContentType = reply.Type;
            ctx.Response.ContentLength64 = req.HttpMethod == "HEAD" ? 0 : reply.Body.Length;
            if (req.HttpMethod != "HEAD") ctx.Response.OutputStream.Write(reply.Body);
            ctx.Response.Close();
        }
        catch (Exception e) when (e is HttpListenerException or IOException or ObjectDisposedException) { }
        Log?.Invoke($"{req.HttpMethod} {req.RawUrl} {reply.Status}");
    }

    Reply Route(Request r)
    {
        if (r.Path == "/api/store")
            return r.Method == "POST" ? ApiStore(r) : Reply.Text("method not allowed", 405);
        foreach (var prefix in PhpPrefixes)
        {
            if (!r.Path.StartsWith(prefix, StringComparison.Ordinal)) continue;
            if (!_php.TryGetValue(r.Path[prefix.Length..], out var php)) return Reply.NotFound();
            return r.Method == php.method ? php.handler(r) : Reply.Text("method not allowed", 405);
        }
        if (r.Path.StartsWith(Res, StringComparison.Ordinal))
            return r.Method is "GET" or "HEAD" ? StaticFile(r.Path[Res.Length..]) : Reply.Text("method not allowed", 405);
        return Reply.NotFound();
    }

    // ---- files ----

    Reply StaticFile(string relative)
    {
        var path = Inside(ResDir, relative);
        if (path == null || !System.IO.File.Exists(path)) return Reply.NotFound();
        string type = Path.GetExtension(path).ToLowerInvariant() switch
        {
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            ".json" => "application/json; charset=utf-8",
            ".txt" => "text/plain; charset=utf-8",
            _ => "application/octet-stream",
        };
        return new Reply { Type = type, Body = System.IO.File.ReadAllBytes(path) };
    }

    /// <summary>The full path of relative under root, or null if it would leave root.</summary>
    static string Inside(string root, string relative)
    {
        if (relative.Split('/', '\\').Any(s => s == "..")) return null;
        var full = Path.GetFullPath(Path.Combine(root, relative));
        return full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? full : null;
    }

    /// <summary>A plain file name (no folders), else 400.</summary>
    static string PlainName(string name)
    {
        name = name?.Trim();
        if (string.IsNullOrEmpty(name) || name != Path.GetFileName(name) || name is "." or ".." || name.Contains('\\'))
            throw new BadRequest("bad file name: " + name);
        return name;
    }

    void SaveFile(string folder, string fileName, byte[] data)
    {
        var dir = Path.Combine(DataDir, folder);
        Directory.CreateDirectory(dir);
        System.IO.File.WriteAllBytes(Path.Combine(dir, PlainName(fileName)), data);
    }

    Reply Upload(Request r, string folder)
    {
        var file = r.File("file");
        SaveFile(Path.Combine("vr_store_res", folder), file.FileName, file.Data);
        return Reply.Text($"uploaded {folder}/{PlainName(file.FileName)}");
    }

    Reply UploadBundle(Request r)
    {
        var file = r.File("file");
        var path = r.F("path").Trim().Trim('/');
        if (!Platforms.Any(p => path == "assetbundles/" + p)) throw new BadRequest("bad path: " + path);
        SaveFile(Path.Combine("vr_store_res", path), file.FileName, file.Data);
        return Reply.Text($"uploaded {path}/{PlainName(file.FileName)}");
    }

    Reply DeleteThumb(Request r)
    {
        var name = PlainName(r.F("filename"));
        bool deleted = false;
        foreach (var folder in new[] { "assetthumpsimg", "assetbundlesimg" })
        {
            var path = Path.Combine(ResDir, folder, name);
            if (System.IO.File.Exists(path)) { System.IO.File.Delete(path); deleted = true; }
        }
        return deleted ? Reply.Text("deleted " + name) : Reply.NotFound("no such file " + name);
    }

    Reply ApiStore(Request r)
    {
        var file = r.File("storeFile");
        SaveFile(Path.Combine("api", "store"), file.FileName, file.Data);
        return Reply.Text("stored " + PlainName(file.FileName));
    }

    Reply CharThumbs(Request r)
    {
        var dir = Path.Combine(ResDir, "characters", "thumbs");
        var images = Directory.Exists(dir)
            ? Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToList()
            : new List<string>();
        return Reply.Json(new { images });
    }

    // ---- users ----

    Reply GetUsersData(Request r) => Reply.Json(new { rows = Load<List<User>>("users.json") });

    Reply AddUser(Request r)
    {
        var j = r.Json();
        var name = Str(j, "name") ?? throw new BadRequest("missing name");
        var pass = Str(j, "pass") ?? throw new BadRequest("missing pass");
        if (name.Trim() == "") throw new BadRequest("empty name");
        var users = Load<List<User>>("users.json");
        if (users.Any(u => string.Equals(u.name?.Trim(), name.Trim(), StringComparison.OrdinalIgnoreCase)))
            return Reply.Text("user exists", 409);
        var user = new User
        {
            id = users.Select(u => u.id).DefaultIfEmpty(0).Max() + 1,
            name = name, pass = pass,
            phone = Str(j, "phone") ?? "", email = Str(j, "email") ?? "",
            address = Str(j, "address"), city = Str(j, "city"), country = Str(j, "country"),
            own = Str(j, "own") is { } own ? ToInt(own, "own") : 0,
            status = Str(j, "status") is { } status ? ToInt(status, "status") : 1,
        };
        users.Add(user);
        Save("users.json", users);
        return Reply.Text(user.id.ToString(CultureInfo.InvariantCulture));
    }

    Reply UpdatePassword(Request r)
    {
        int id = r.FInt("id");
        var pass = r.F("pass");
        var users = Load<List<User>>("users.json");
        var user = users.Find(u => u.id == id);
        if (user == null) return Reply.NotFound("unknown user " + id);
        user.pass = pass;
        Save("users.json", users);
        return Reply.Text("password updated");
    }

    Reply SendActivationCode(Request r)
    {
        int id = ToInt(Str(r.Json(), "Identifier") ?? throw new BadRequest("missing Identifier"), "Identifier");
        var user = Load<List<User>>("users.json").Find(u => u.id == id);
        if (user == null) return Reply.NotFound("unknown user " + id);
        var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6", CultureInfo.InvariantCulture);
        var codes = Load<Dictionary<string, string>>("codes.json");
        codes[id.ToString(CultureInfo.InvariantCulture)] = code;
        Save("codes.json", codes);
        Mail(user.email, "Your activation code", $"Hello {user.name},\n\nyour activation code is {code}.");
        return Reply.Text("sent");
    }

    Reply ActivateAccount(Request r)
    {
        int id = r.FInt("id");
        var users = Load<List<User>>("users.json");
        var user = users.Find(u => u.id == id);
        if (user == null) return Reply.NotFound("unknown user " + id);
        var codes = Load<Dictionary<string, string>>("codes.json");
        var key = id.ToString(CultureInfo.InvariantCulture);
        var code = r.FOr("code", "").Trim();
        if (code == "" || !codes.TryGetValue(key, out var expected) || expected != code) return Reply.Text("wrong code", 403);
        user.status = 0;
        codes.Remove(key);
        Save("users.json", users);
        Save("codes.json", codes);
        return Reply.Text("activated");
    }

    // ---- stores ----

    Reply FetchStoreData(Request r)
    {
        int id = r.QInt("store_id");
        if (!StoreExists(id))
            return Reply.Json(new { status = "error", message = $"store {id} not found", items = "[]", boards = "[]" });
        var t = LoadStoreTables(id);
        return Reply.Json(new { status = "success", message = "", items = t.items, boards = t.boards });
    }

    Reply UpdateStoreTable(Request r, string field, bool boards)
    {
        int id = r.FInt("store_id");
        var text = r.F(field);
        JArray array;
        try { array = JArray.Parse(text); }
        catch (JsonException e) { throw new BadRequest($"{field} is not a JSON array: {e.Message}"); }
        if (!boards && array.Any(e => e is not JObject o || o["id"] == null || o["code"] == null))
            throw new BadRequest("every item needs id and code");
        if (!StoreExists(id)) return Reply.NotFound($"store {id} not found");
        var t = LoadStoreTables(id);
        if (boards) t.boards = text; else t.items = text;
        Save(StoreTablesFile(id), t);
        return Reply.Text((boards ? "boards" : "items") + " updated");
    }

    bool StoreExists(int id) => Load<List<StoreRow>>("stores.json").Any(s => s.id == id.ToString(CultureInfo.InvariantCulture));
    static string StoreTablesFile(int id) => Path.Combine("store_data", id.ToString(CultureInfo.InvariantCulture) + ".json");
    StoreTables LoadStoreTables(int id) => Load<StoreTables>(StoreTablesFile(id));

    // ---- catalogue ----

    ItemInfo PostedItem(Request r)
    {
        var item = r.Json<ItemInfo>();
        if (string.IsNullOrWhiteSpace(item?.code)) throw new BadRequest("missing code");
        return item;
    }

    Reply AddItem(Request r)
    {
        var item = PostedItem(r);
        var items = Load<List<ItemInfo>>("items_info.json");
        if (items.Any(i => i.code == item.code)) return Reply.Text("item exists: " + item.code, 409);
        items.Add(item);   // new items come last, as the editor expects
        Save("items_info.json", items);
        return Reply.Text("item added: " + item.code);
    }

    Reply UpdateItem(Request r)
    {
        var item = PostedItem(r);
        var items = Load<List<ItemInfo>>("items_info.json");
        int at = items.FindIndex(i => i.code == item.code);
        if (at < 0) return Reply.NotFound("unknown item " + item.code);
        items[at] = item;
        Save("items_info.json", items);
        return Reply.Text("item updated: " + item.code);
    }

    Reply DeleteItem(Request r)
    {
        var item = PostedItem(r);
        var items = Load<List<ItemInfo>>("items_info.json");
        if (items.RemoveAll(i => i.code == item.code) == 0) return Reply.NotFound("unknown item " + item.code);
        Save("items_info.json", items);
        return Reply.Text("item deleted: " + item.code);
    }

    // ---- baskets ----

    Reply GetBasket(Request r)
    {
        int user = r.QInt("user_id");
        var store = r.Query["store_id"];
        string storeId = store == null ? null : ToInt(store, "store_id").ToString(CultureInfo.InvariantCulture);
        var row = Load<List<BasketRow>>("baskets.json").Find(b => b.user_id == user && (storeId == null || b.store_id == storeId));
        if (row == null) return Reply.RawJson("[]");
        return Reply.Json(new[] { new { row.store_id, row.basket, row.favorite } });
    }

    Reply AddOrUpdateBasket(Request r)
    {
        int user = r.FInt("user_id");
        string store = r.FInt("store_id").ToString(CultureInfo.InvariantCulture);
        JArray basket;
        try { basket = JArray.Parse(r.F("basket")); }
        catch (JsonException e) { throw new BadRequest("basket is not a JSON array: " + e.Message); }
        var baskets = Load<List<BasketRow>>("baskets.json");
        var row = baskets.Find(b => b.user_id == user && b.store_id == store);
        if (row == null) baskets.Add(row = new BasketRow { user_id = user, store_id = store });
        row.basket = basket;
        row.favorite = r.FOr("favorite", "no");
        Save("baskets.json", baskets);
        return Reply.Text("basket saved");
    }

    // ---- addresses ----

    Reply GetAddresses(Request r)
    {
        int user = ToInt(Str(r.Json(), "user_id") ?? throw new BadRequest("missing user_id"), "user_id");
        return Reply.Json(Load<List<Address>>("addresses.json").Where(a => a.user_id == user && a.status != "2").ToList());
    }

    Reply InsertAddress(Request r)
    {
        var address = r.Json<Address>() ?? throw new BadRequest("empty body");
        if (!Load<List<User>>("users.json").Any(u => u.id == address.user_id))
            return Reply.Json(new { success = false, id = 0, error = $"unknown user {address.user_id}" });
        var addresses = Load<List<Address>>("addresses.json");
        address.id = addresses.Select(a => a.id).DefaultIfEmpty(0).Max() + 1;
        address.status ??= "0";
        addresses.Add(address);
        Save("addresses.json", addresses);
        return Reply.Json(new { success = true, id = address.id, error = "" });
    }

    Reply UpdateAddress(Request r)
    {
        var posted = r.Json<Address>() ?? throw new BadRequest("empty body");
        var addresses = Load<List<Address>>("addresses.json");
        int at = addresses.FindIndex(a => a.id == posted.id);
        if (at < 0) return Reply.NotFound("unknown address " + posted.id);
        posted.status ??= addresses[at].status;
        addresses[at] = posted;
        Save("addresses.json", addresses);
        return Reply.Text("address updated");
    }

    Reply UpdateAddressStatus(Request r)
    {
        var j = r.Json();
        int id = ToInt(Str(j, "id") ?? throw new BadRequest("missing id"), "id");
        var status = Str(j, "status") ?? throw new BadRequest("missing status");
        var addresses = Load<List<Address>>("addresses.json");
        var address = addresses.Find(a => a.id == id);
        if (address == null) return Reply.NotFound("unknown address " + id);
        address.status = status;
        Save("addresses.json", addresses);
        return Reply.Text("address status updated");
    }

    // ---- orders ----

    Reply InsertOrder(Request r)
    {
        var items = r.F("order_items");
        try { JArray.Parse(items); }
        catch (JsonException e) { throw new BadRequest("order_items is not a JSON array: " + e.Message); }
        var orders = Load<List<Order>>("orders.json");
        var now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        var order = new Order
        {
            id = orders.Select(o => o.id).DefaultIfEmpty(0).Max() + 1,
            user_id = r.FInt("user_id"),
            order_items = items,
            status = "0",
            created_at = now,
            updated_at = now,
            price = Number(r, "price"), discount = Number(r, "discount"), tax = Number(r, "tax"),
            deliv_cost = Number(r, "deliv_cost"), total = Number(r, "total"),
            address = r.FOr("address", "0"),
            note = r.FOr("note", ""),
        };
        r.FInt("store_id");   // required, as in the client's form; orders do not keep it
        orders.Add(order);
        Save("orders.json", orders);
        return Reply.Text(order.id.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>A number posted as float.ToString() in the client's culture: "12.5" or "12,5"; missing means 0.</summary>
    static double Number(Request r, string field)
    {
        var text = r.FOr(field, "").Trim();
        if (text == "") return 0;
        if (!text.Contains('.')) text = text.Replace(',', '.');
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var v)
            ? v : throw new BadRequest($"{field} is not a number: {text}");
    }

    Reply GetOrders(Request r)
    {
        int user = r.QInt("user_id");
        return Reply.Json(Load<List<Order>>("orders.json").Where(o => o.user_id == user).OrderBy(o => o.id).ToList());
    }

    Reply SendOrderEmail(Request r)
    {
        int id = ToInt(Str(r.Json(), "orderID") ?? throw new BadRequest("missing orderID"), "orderID");
        var order = Load<List<Order>>("orders.json").Find(o => o.id == id);
        if (order == null) return Reply.NotFound("unknown order " + id);
        var user = Load<List<User>>("users.json").Find(u => u.id == order.user_id);
        if (user == null) return Reply.NotFound("unknown user " + order.user_id);
        var text = new StringBuilder($"Hello {user.name},\n\nthank you for your order {order.id}.\n\n");
        foreach (var line in JArray.Parse(order.order_items).OfType<JObject>())
            text.Append($"{line["quantity"]} x {line["ItemName"]} at {Fmt((double?)line["price"] ?? 0)}\n");
        text.Append($"\nTotal: {Fmt(order.total)}");
        Mail(user.email, $"Your order {order.id}", text.ToString());
        return Reply.Text("sent");
    }

    static string Fmt(double v) => v.ToString("0.00", CultureInfo.InvariantCulture);

    /// <summary>Mail is a service not rebuilt here: each mail is appended to outbox.txt.</summary>
    void Mail(string to, string subject, string text) =>
        System.IO.File.AppendAllText(Path.Combine(DataDir, "outbox.txt"), $"To: {to}\nSubject: {subject}\n\n{text}\n----\n");

    // ---- tables and seed ----

    T Load<T>(string name) where T : new()
    {
        var path = Path.Combine(DataDir, name);
        return System.IO.File.Exists(path) ? JsonConvert.DeserializeObject<T>(System.IO.File.ReadAllText(path)) ?? new T() : new T();
    }

    void Save(string name, object value)
    {
        var path = Path.Combine(DataDir, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        System.IO.File.WriteAllText(path + ".tmp", JsonConvert.SerializeObject(value, Formatting.Indented));
        System.IO.File.Move(path + ".tmp", path, overwrite: true);
    }

    /// <summary>Copies seed/ into the data folder; the placeholder bundles (3D items of type "0" and the
    /// avatars named by characters/thumbs/*.png, in every platform folder) are written from seed/bundle-template.txt.</summary>
    void Seed(string seed)
    {
        if (!Directory.Exists(seed)) throw new DirectoryNotFoundException("seed folder not found: " + seed);
        foreach (var file in Directory.GetFiles(seed, "*", SearchOption.AllDirectories))
        {
            var relative = Path.GetRelativePath(seed, file);
            if (relative == BundleTemplate) continue;
            var target = Path.Combine(DataDir, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            System.IO.File.Copy(file, target);
        }
        var template = System.IO.File.ReadAllText(Path.Combine(seed, BundleTemplate));
        var bundles = Load<List<ItemInfo>>("items_info.json").Where(i => i.type == "0")
            .Select(i => (folder: "assetbundles", file: i.code + ".bundle", asset: i.code));
        var thumbs = Path.Combine(ResDir, "characters", "thumbs");
        var avatars = Directory.Exists(thumbs)
            ? Directory.GetFiles(thumbs, "*.png").Select(f => Path.GetFileNameWithoutExtension(f)).Select(n => (folder: "characters", file: n, asset: n))
            : Enumerable.Empty<(string folder, string file, string asset)>();
        foreach (var (folder, file, asset) in bundles.Concat(avatars))
            foreach (var platform in Platforms)
            {
                var dir = Path.Combine(ResDir, folder, platform);
                Directory.CreateDirectory(dir);
                System.IO.File.WriteAllText(Path.Combine(dir, file), template.Replace("{name}", asset));
            }
    }

    // ---- value helpers ----

    /// <summary>A JSON value as text (numbers, strings, booleans), or null when missing or null.</summary>
    static string Str(JObject j, string key) =>
        j[key] is { Type: not JTokenType.Null } t ? (t is JValue v ? Convert.ToString(v.Value, CultureInfo.InvariantCulture) : throw new BadRequest($"{key} must be a value")) : null;

    internal static int ToInt(string text, string what) =>
        int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : throw new BadRequest($"{what} is not an integer: {text}");
}
