// Replacement for the server the app talks to (app/2.0/...), which cannot be had here: seed data from seed.json, sessions, uploads and changes in memory.
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SkiaSharp;
using TellaNia.App.Phone.Models;
using Act = TellaNia.App.Phone.Models.Action;

var dir = AppContext.BaseDirectory;
var db = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(Path.Combine(dir, "seed.json")));
var today = DateTime.Today;
string Day(int offset) => today.AddDays(offset).ToString("dd.MM.yyyy");
foreach (var d in db.Documents)
{
    d.When = today.AddDays(d.Day);
    d.Datum = Day(d.Day);
    d.Data = File.ReadAllBytes(Path.Combine(dir, "files", d.File));
}
foreach (var e in db.Events)
{
    e.When = today.AddDays(e.Day);
    e.Datum = Day(e.Day);
}
foreach (var w in db.Workflows)
    w.Datum = Day(w.Day);
foreach (var h in db.History)
    h.Datum = DateTime.Now.AddDays(h.Day).ToString("dd.MM.yyyy HH:mm");

var tokens = new Dictionary<string, Usr>();
var devices = new HashSet<string>();
var opened = new List<DateTime>();
var uploaded = new List<DateTime>();
var thumbs = new Dictionary<int, byte[]>();
var output = new JsonSerializerSettings { ContractResolver = new ModelOnly() };

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
app.Use(async (c, next) =>
{
    await next();
    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {c.Request.Method} {c.Request.Path}{c.Request.QueryString} -> {c.Response.StatusCode}");
});

IResult Json(object o, int status = 200) => Results.Content(JsonConvert.SerializeObject(o, output), "application/json; charset=utf-8", Encoding.UTF8, status);
IResult Fault(int status, int code, string message) => Json(new Error { Code = code, Message = message }, status);

void Api(string method, string route, Func<Req, object> handler, bool open = false) =>
    app.MapMethods("/app/2.0/" + route, new[] { method }, async (HttpContext c) =>
    {
        try
        {
            var r = await Req.Read(c.Request);
            lock (db)
            {
                if (!open)
                {
                    if (!tokens.TryGetValue(r.Header("Token"), out r.User))
                        return Fault(401, 207, "Token unknown or expired, please log in again");
                    if (r.Header("ApiKey") != db.Tenant.ApiKey || r.Header("TenantId") != db.Tenant.TenantId)
                        return Fault(401, 201, "Unknown tenant or wrong API key");
                }
                var result = handler(r);
                return result as IResult ?? Json(result);
            }
        }
        catch (Fail f)
        {
            return Fault(f.Status, f.Code, f.Message);
        }
        catch (Exception x)
        {
            return Fault(400, 210, "Bad request: " + x.Message);
        }
    });

T Find<T>(IEnumerable<T> items, Func<T, bool> match, string what) => items.FirstOrDefault(match) ?? throw new Fail(404, 211, what + " not found");
Doc FindDoc(int id) => Find(db.Documents, d => d.Id == id, "Document");
byte[] Thumb(Doc d) => thumbs.TryGetValue(d.Id, out var t) ? t : thumbs[d.Id] = Render(d);
Node Leaf(Doc d) => new Node { Dokument = d };
Node Tree(Folder f) => new Node
{
    Group = f.Bezeichnung,
    Nodes = db.Folders.Where(c => c.ParentId == f.Id).Select(Tree)
        .Concat(db.Documents.Where(d => d.Folders.Contains(f.Id)).OrderByDescending(d => d.When).Select(Leaf)).ToList()
};
HashSet<int> Subtree(int id)
{
    var ids = new HashSet<int> { id };
    while (db.Folders.Where(f => ids.Contains(f.ParentId) && ids.Add(f.Id)).ToList().Count > 0) { }
    return ids;
}
List<int> Week(List<DateTime> times)
{
    var monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
    return Enumerable.Range(0, 7).Select(i => times.Count(t => t.Date == monday.AddDays(i))).ToList();
}
Wf Fill(Wf w)
{
    w.Statustext = db.WorkflowStates.FirstOrDefault(s => s.Id == w.Status)?.Bezeichnung ?? "";
    w.User = db.Users.FirstOrDefault(u => u.Userid == w.Userid);
    var doc = db.Documents.FirstOrDefault(d => d.Id == w.DocumentId);
    w.Dokument = doc;
    w.Thumbnail = doc == null ? null : Thumb(doc);
    w.Container = db.Containers.FirstOrDefault(c => c.Id == w.ContainerId);
    w.Actions = db.WorkflowActions.Where(a => a.FromStateId == w.Status).Select(a => new Act { Id = a.Id, WorkflowId = w.Id, Bezeichnung = a.Bezeichnung }).ToList();
    return w;
}
Container CheckContainer(Container c)
{
    c.Organisation ??= new Organisation();
    c.Person ??= new Person();
    return string.IsNullOrWhiteSpace(c.Organisation.Bezeichnung) ? throw new Fail(400, 212, "The organisation needs a name") : c;
}
T CheckFolder<T>(T f) where T : Mappe => string.IsNullOrWhiteSpace(f.Bezeichnung) ? throw new Fail(400, 212, "The folder needs a name") : f;

Api("GET", "version", r => db.Version, open: true);
Api("POST", "login", r =>
{
    var cr = r.Json<Credentials>();
    var m = cr.Mandanten?.FirstOrDefault();
    if (m == null || m.TenantId != db.Tenant.TenantId || m.ApiKey != db.Tenant.ApiKey)
        throw new Fail(401, 201, "Unknown tenant or wrong API key");
    var u = db.Users.FirstOrDefault(x => x.AppKey == cr.AppKey) ?? throw new Fail(401, 202, "Unknown app key");
    var device = u.Userid + "|" + cr.DeviceInfo;
    switch (cr.Type)
    {
        case Credentials.LOGIN_APP_ID_PWD:
            if (!u.Userid.Equals(cr.Userid, StringComparison.OrdinalIgnoreCase) || !Sha1(u.Password).Equals(cr.Password, StringComparison.OrdinalIgnoreCase))
                throw new Fail(401, 203, "Wrong user id or password");
            break;
        case Credentials.LOGIN_APP_PIN:
            if (cr.Pin != u.Pin)
                throw new Fail(401, 204, "Wrong PIN");
            devices.Add(device);
            break;
        case >= Credentials.LOGIN_APP_QRCODE and <= Credentials.LOGIN_APP_FACE:
            break;
        default:
            throw new Fail(400, 206, "Unknown login type " + cr.Type);
    }
    if (!devices.Contains(device))
        throw new Fail(401, 205, "PIN necessary: this device is not registered yet");
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
    tokens[token] = u;
    var user = JsonConvert.DeserializeObject<User>(JsonConvert.SerializeObject(u, output));
    user.Token = token;
    return user;
}, open: true);
Api("POST", "logout", r => tokens.Remove(r.Header("Token")), open: true);
Api("GET", "permissions/get", r => new Permissions { Rights = r.User.Rights, WebClassified = r.User.WebClassified });
Api("GET", "info/get", r => new Info { documentsWeekley = Week(opened), uploadsWeekley = Week(uploaded) });

Api("GET", "container/get", r => Find(db.Containers, c => c.Id == r.Int("ContainerId"), "Container"));
Api("GET", "container/search", r => db.Containers
    .Where(c => Has(r.Text("SearchText"), c.Organisation.Bezeichnung, c.Organisation.Nachname, c.Person.Vorname, c.Person.Nachname))
    .OrderBy(c => c.Organisation.Bezeichnung).ToList());
Api("PUT", "container/put", r =>
{
    var n = CheckContainer(r.Json<Container>());
    var old = Find(db.Containers, c => c.Id == n.Id, "Container");
    n.Organisation.Id = old.Organisation.Id;
    n.Person.Id = old.Person.Id;
    db.Containers[db.Containers.IndexOf(old)] = n;
    return n;
});
Api("POST", "container/post", r =>
{
    var n = CheckContainer(r.Json<Container>());
    n.Id = n.Organisation.Id = Next(db.Containers.Select(c => c.Id));
    n.Person.Id = Next(db.Containers.Select(c => c.Person.Id));
    db.Containers.Add(n);
    return n;
});

Api("GET", "mappe/get", r => Find(db.Folders, f => f.Id == r.Int("MappeId"), "Folder"));
Api("GET", "mappe/search", r => db.Folders
    .Where(f => (r.Int("ParentId", -1) < 0 || f.ParentId == r.Int("ParentId")) && Has(r.Text("SearchText"), f.Bezeichnung, f.Beschreibung))
    .OrderBy(f => f.Bezeichnung).ToList());
Api("PUT", "mappe/put", r =>
{
    var n = CheckFolder(r.Json<Mappe>());
    var f = Find(db.Folders, x => x.Id == n.Id, "Folder");
    f.Bezeichnung = n.Bezeichnung;
    f.Beschreibung = n.Beschreibung ?? "";
    return f;
});
Api("POST", "mappe/post", r =>
{
    var n = CheckFolder(r.Json<Folder>());
    n.Id = Next(db.Folders.Select(f => f.Id));
    db.Folders.Add(n);
    return n;
});

Api("GET", "document/get", r => FindDoc(r.Int("DocumentId")));
Api("GET", "document/file/get", r =>
{
    var d = FindDoc(r.Int("DocumentId"));
    opened.Add(DateTime.Now);
    return r.Bool("Original") && d.Orig != null ? Results.Bytes(d.Orig, Mime(d.OrigExt)) : Results.Bytes(d.Data, Mime(d.Extension));
});
Api("GET", "document/thumbnail/get", r => Thumb(FindDoc(r.Int("DocumentId"))));
Api("GET", "document/search", r =>
{
    bool dates = r.Bool("DateToggle");
    var von = dates ? r.Date("Von", "yyyyMMdd") : null;
    var bis = dates ? r.Date("Bis", "yyyyMMdd") : null;
    var folders = r.Int("MappeId") == 0 ? null : Subtree(r.Int("MappeId"));
    var hits = db.Documents
        .Where(d => (r.Int("ContainerId") == 0 || d.ContainerId == r.Int("ContainerId")) && (folders == null || d.Folders.Any(folders.Contains)))
        .Where(d => Has(r.Text("SearchText"), d.Bezeichnung, string.Join(" ", d.Topics)) && !(d.When.Date < von) && !(d.When.Date > bis))
        .OrderByDescending(d => d.When).ThenByDescending(d => d.Id)
        .Skip(Math.Max(0, r.Int("Offset"))).Take(r.Int("Count") > 0 ? r.Int("Count") : int.MaxValue).ToList();
    return new Node
    {
        Nodes = r.Bool("GroupDateToggle")
            ? hits.GroupBy(d => d.Datum).Select(g => new Node { Group = g.Key, Nodes = g.Select(Leaf).ToList() }).ToList()
            : hits.Select(Leaf).ToList()
    };
});
Api("GET", "document/mappe/get", r => Tree(Find(db.Folders, f => f.Id == r.Int("MappeId"), "Folder")));
Api("PUT", "document/put", r =>
{
    var a = r.Json<Archiv>();
    if (!r.User.Rights.Any(x => x.Type == "D"))
        throw new Fail(403, 214, "No right to archive documents");
    Find(db.Containers, c => c.Id == a.ContainerId, "Container");
    var folders = (a.Folders ?? new List<int>()).Where(id => id != 0).Distinct().ToList();
    foreach (var id in folders)
        Find(db.Folders, f => f.Id == id, "Folder");
    if (r.Files.Count == 0)
        throw new Fail(400, 215, "No file was sent");
    var parts = r.Files.Select(f => (Ext: Ext(f.Name, a.Extension), f.Data)).ToList();
    var first = parts[0];
    // Merged pages of images become one PDF document, as a PDF conversion does.
    bool converted = (a.ConvertToPdf || a.MergeFiles && parts.Count > 1) && parts.All(p => IsImage(p.Ext));
    if (converted)
        parts = new() { ("pdf", Pdf(parts.Select(p => p.Data))) };
    var name = string.IsNullOrWhiteSpace(a.Dateiname) ? "Upload " + DateTime.Now.ToString("dd.MM.yyyy HH:mm") : a.Dateiname;
    Doc made = null;
    for (int i = 0; i < parts.Count; i++)
    {
        var d = new Doc
        {
            Id = Next(db.Documents.Select(x => x.Id)),
            Bezeichnung = parts.Count > 1 ? $"{name} ({i + 1})" : name,
            Extension = parts[i].Ext,
            When = DateTime.Now,
            Datum = DateTime.Now.ToString("dd.MM.yyyy"),
            ContainerId = a.ContainerId,
            Folders = folders,
            Topics = (a.Topics ?? new List<string>()).Where(t => !string.IsNullOrWhiteSpace(t)).ToList(),
            Data = parts[i].Data,
            Orig = converted ? first.Data : null,
            OrigExt = first.Ext
        };
        db.Documents.Add(d);
        uploaded.Add(DateTime.Now);
        made ??= d;
    }
    return made;
});
Api("GET", "document/stempel/get", r => r.Int("DocumentId") > 0 ? FindDoc(r.Int("DocumentId")).Stamps : db.Stamps);
Api("PUT", "document/stempel/put", r =>
{
    var stamps = r.Json<List<Stempel>>();
    if (stamps.Count == 0)
        throw new Fail(400, 217, "No stamps were sent");
    foreach (var s in stamps)
    {
        var d = FindDoc(s.DocumentId);
        var kind = Find(db.Stamps, k => k.Id == s.Id, "Stamp");
        s.Text = kind.Text;
        s.Path = kind.Path;
        s.Thumbnail = kind.Thumbnail;
        s.HasFreeText = kind.HasFreeText;
        s.FreeText = kind.HasFreeText ? s.FreeText ?? "" : "";
        s.FullText = string.Join(" ", new[] { kind.Text, s.FreeText, DateTime.Now.ToString("dd.MM.yyyy"), r.User.Vorname, r.User.Nachname }.Where(x => x != ""));
        d.Stamps.RemoveAll(x => x.Position == s.Position);
        d.Stamps.Add(s);
    }
    return FindDoc(stamps[0].DocumentId);
});

foreach (var kind in new[] { "reminder", "event", "deadline" })
    Api("GET", kind + "/search", r =>
    {
        var von = r.Date("Von", "yyyy-MM-dd");
        var bis = r.Date("Bis", "yyyy-MM-dd");
        return db.Events.Where(e => e.Kind == kind && (r.Int("ContainerId") == 0 || e.ContainerId == r.Int("ContainerId")) && !(e.When < von) && !(e.When > bis))
            .OrderBy(e => e.When).ThenBy(e => e.Id).ToList();
    });

Api("GET", "workflow/search", r => db.Workflows
    .Where(w => (r.Int("ContainerId") == 0 || w.ContainerId == r.Int("ContainerId"))
        && (r.Int("WorkflowDescriptionId") == 0 || w.DescriptionId == r.Int("WorkflowDescriptionId"))
        && (r.Int("WorkflowGroupId") == 0 || w.GroupId == r.Int("WorkflowGroupId"))
        && (r.Int("WorkflowStateId") == 0 || w.Status == r.Int("WorkflowStateId"))
        && (!r.Bool("WorkflowLocked") || w.Locked) && (!r.Bool("WorkflowReminder") || w.Reminder))
    .Select(Fill).ToList());
Api("GET", "workflow/type/search", r => db.WorkflowTypes);
Api("GET", "workflow/description/search", r => db.WorkflowDescriptions);
Api("GET", "workflow/group/search", r => db.WorkflowGroups);
Api("GET", "workflow/state/search", r => db.WorkflowStates.Where(s => r.Int("DescriptionId") == 0 || s.DescriptionId == r.Int("DescriptionId")).ToList());
Api("GET", "workflow/get", r => Fill(Find(db.Workflows, w => w.Id == r.Int("WorkflowId"), "Workflow")));
Api("POST", "workflow/action/post", r =>
{
    var a = r.Json<Act>();
    var w = Fill(Find(db.Workflows, x => x.Id == a.WorkflowId, "Workflow"));
    var step = db.WorkflowActions.FirstOrDefault(s => s.Id == a.Id && s.FromStateId == w.Status)
        ?? throw new Fail(409, 218, $"Action {a.Id} is not possible in state '{w.Statustext}'");
    w.Status = step.NextStateId;
    Fill(w);
    db.History.Add(new Hist
    {
        Id = Next(db.History.Select(h => h.Id)),
        WorkflowId = w.Id,
        Datum = DateTime.Now.ToString("dd.MM.yyyy HH:mm"),
        Bezeichnung = step.Bezeichnung,
        Statustext = w.Statustext,
        Kommentar = a.Kommentar ?? ""
    });
    return true;
});
Api("GET", "workflow/history/search", r => db.History.Where(h => h.WorkflowId == r.Int("WorkflowId")).OrderBy(h => h.Id).ToList());

app.MapFallback(() => Fault(404, 211, "Unknown route"));
app.Run();

static bool Has(string text, params string[] fields) =>
    (text ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).All(w => fields.Any(f => f != null && f.Contains(w, StringComparison.CurrentCultureIgnoreCase)));
static int Next(IEnumerable<int> ids) => ids.DefaultIfEmpty(0).Max() + 1;
static string Sha1(string s) => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(s)));
static string Ext(string name, string fallback) => Path.GetExtension(name).TrimStart('.').ToLowerInvariant() is var e && e != "" ? e : (fallback ?? "").TrimStart('.').ToLowerInvariant();
static bool IsImage(string ext) => ext is "png" or "jpg" or "jpeg" or "bmp" or "gif" or "webp";
static string Mime(string ext) => ext switch
{
    "pdf" => "application/pdf", "png" => "image/png", "jpg" or "jpeg" => "image/jpeg", "txt" => "text/plain", "html" => "text/html",
    _ => "application/octet-stream"
};

static byte[] Pdf(IEnumerable<byte[]> images)
{
    using var ms = new MemoryStream();
    using (var pdf = SKDocument.CreatePdf(ms))
    {
        foreach (var data in images)
        {
            using var bmp = SKBitmap.Decode(data) ?? throw new Fail(400, 216, "An image could not be read");
            var scale = Math.Min(595f / bmp.Width, 842f / bmp.Height);
            pdf.BeginPage(595, 842).DrawBitmap(bmp, SKRect.Create(0, 0, bmp.Width * scale, bmp.Height * scale));
            pdf.EndPage();
        }
        pdf.Close();
    }
    return ms.ToArray();
}

// A picture is scaled down; other files become a page with one grey bar per line of their text.
static byte[] Render(Doc d)
{
    var (ext, data) = d.Orig != null && IsImage(d.OrigExt) ? (d.OrigExt, d.Orig) : (d.Extension, d.Data);
    using var bmp = IsImage(ext) ? SKBitmap.Decode(data) : null;
    var text = Encoding.UTF8.GetString(data);
    var box = Regex.Match(text, @"/MediaBox\s*\[\s*([\d.]+)\s+([\d.]+)\s+([\d.]+)\s+([\d.]+)\s*\]");
    float N(int i) => float.Parse(box.Groups[i].Value, CultureInfo.InvariantCulture);
    float aspect = bmp != null ? (float)bmp.Height / bmp.Width : box.Success ? (N(4) - N(2)) / (N(3) - N(1)) : 842f / 595f;
    const int W = 150;
    int h = (int)Math.Clamp(W * aspect, 20, 600);
    using var surface = SKSurface.Create(new SKImageInfo(W, h));
    var canvas = surface.Canvas;
    canvas.Clear(SKColors.White);
    if (bmp != null)
        canvas.DrawBitmap(bmp, new SKRect(0, 0, W, h));
    else
    {
        var lines = ext == "pdf"
            ? Regex.Matches(text, @"\((.*?)\)\s*Tj").Select(m => m.Groups[1].Value)
            : (ext == "html" ? Regex.Replace(Regex.Replace(text, "(?s)<head.*?</head>", ""), "<[^>]+>", "\n") : text).Split('\n');
        using var ink = new SKPaint { Color = new SKColor(140, 140, 140) };
        float y = 12;
        foreach (var line in lines.Select(l => l.Trim()).Where(l => l != "").TakeWhile(_ => y < h - 10))
        {
            canvas.DrawRect(10, y, Math.Min(W - 20, 4 + line.Length * 2.5f), 4, ink);
            y += 9;
        }
        using var edge = new SKPaint { Color = SKColors.Gray, IsStroke = true };
        canvas.DrawRect(0, 0, W - 1, h - 1, edge);
    }
    using var image = surface.Snapshot();
    using var png = image.Encode(SKEncodedImageFormat.Png, 100);
    return png.ToArray();
}

class Req
{
    static readonly Encoding Utf8 = new UTF8Encoding(false, true);
    public Dictionary<string, string> Query = new(StringComparer.OrdinalIgnoreCase);
    public IHeaderDictionary Headers;
    public string Body = "";
    public List<(string Name, byte[] Data)> Files = new();
    public Usr User;

    // Query values may come URL-encoded as UTF-8 or (the app's RestSharp encoding) ISO-8859-1.
    public static async Task<Req> Read(HttpRequest h)
    {
        var r = new Req { Headers = h.Headers };
        foreach (var pair in (h.QueryString.Value ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var kv = pair.Split('=', 2);
            r.Query[Decode(kv[0])] = kv.Length > 1 ? Decode(kv[1]) : "";
        }
        if (h.HasFormContentType)
        {
            var form = await h.ReadFormAsync();
            r.Body = form.Select(kv => kv.Value.ToString()).FirstOrDefault(v => v.TrimStart().StartsWith('{')) ?? "";
            foreach (var f in form.Files)
            {
                using var ms = new MemoryStream();
                await f.CopyToAsync(ms);
                r.Files.Add((f.FileName, ms.ToArray()));
            }
        }
        else
        {
            using var reader = new StreamReader(h.Body, h.GetTypedHeaders().ContentType?.Encoding ?? Encoding.UTF8);
            r.Body = await reader.ReadToEndAsync();
        }
        return r;
    }

    static string Decode(string s)
    {
        var bytes = HttpUtility.UrlDecodeToBytes(s);
        try { return Utf8.GetString(bytes); } catch (DecoderFallbackException) { return Encoding.Latin1.GetString(bytes); }
    }

    public string Header(string name) => Headers[name].ToString();
    public string Text(string name) => Query.GetValueOrDefault(name, "");
    public int Int(string name, int empty = 0) => int.TryParse(Text(name), out var v) ? v : empty;
    public bool Bool(string name) => bool.TryParse(Text(name), out var v) && v;
    public DateTime? Date(string name, string format) => Text(name) == "" ? null
        : DateTime.TryParseExact(Text(name), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d
        : throw new Fail(400, 213, $"{name} must be given as {format}");
    public T Json<T>() => JsonConvert.DeserializeObject<T>(Body) ?? throw new Fail(400, 210, "The request body is missing");
}

// Answers carry only the members of the client's models, never the server's own fields.
class ModelOnly : DefaultContractResolver
{
    protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization serialization)
    {
        var p = base.CreateProperty(member, serialization);
        p.ShouldSerialize = _ => member.DeclaringType.Namespace == typeof(Node).Namespace;
        return p;
    }
}

class Fail(int status, int code, string message) : Exception(message)
{
    public int Status = status, Code = code;
}

class Seed
{
    public string Version;
    public Mandant Tenant;
    public List<Usr> Users;
    public List<Container> Containers;
    public List<Folder> Folders;
    public List<Doc> Documents;
    public List<Stempel> Stamps;
    public List<Ev> Events;
    public List<WorkflowTyp> WorkflowTypes;
    public List<WorkflowDesc> WorkflowDescriptions;
    public List<WorkflowGroup> WorkflowGroups;
    public List<State> WorkflowStates;
    public List<Step> WorkflowActions;
    public List<Wf> Workflows;
    public List<Hist> History;
}

class Usr : User { public string Password, Pin, AppKey; public bool WebClassified; public List<Right> Rights = new(); }
class Folder : Mappe { public int ParentId; }
class Doc : Dokument
{
    public string File, OrigExt;
    public int Day, ContainerId;
    public DateTime When;
    public List<int> Folders = new();
    public List<string> Topics = new();
    public byte[] Data, Orig;
    public List<Stempel> Stamps = new();
}
class Ev : Event { public string Kind; public int Day, ContainerId; public DateTime When; }
class State : WorkflowState { public int DescriptionId; }
class Step : Act { public int FromStateId, NextStateId; }
class Wf : Workflow { public string Userid; public int Day, DescriptionId, GroupId, DocumentId, ContainerId; public bool Locked, Reminder; }
class Hist : History { public int Day; }
