// The backend stand-in's memory: accounts, tokens and, per company, its entities kept as the JSON the app sent
// (JsonObject keyed by "<Type>Id"), plus the reference data of data.json, generated files and sent mails.
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Backend;

public sealed class CompanyData
{
    public Guid CompanyId { get; init; }
    public JsonObject Company { get; set; }
    /// <summary>Entities per type ("Client", "Product", "Sale", ...), each keyed by its id.</summary>
    public Dictionary<string, Dictionary<string, JsonObject>> Sets { get; } = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>When each entity ("Type/id") last changed, for the delta-sync routes.</summary>
    public Dictionary<string, DateTime> Stamps { get; } = new(StringComparer.OrdinalIgnoreCase);
    public bool Paid { get; set; }
    public int SaleNumber, OurNumber, FiscalInvoiceNumber, NFSeNumber;
    /// <summary>The subscription as the last plans-signature call left it (PlansSignatureView).</summary>
    public JsonObject Signature { get; set; }

    public Dictionary<string, JsonObject> Set(string type) => Sets.TryGetValue(type, out var s) ? s : Sets[type] = new(StringComparer.OrdinalIgnoreCase);
    public IEnumerable<JsonObject> All(string type) => Set(type).Values;
    public JsonObject Find(string type, object id) => id != null && Set(type).TryGetValue(id.ToString(), out var o) ? o : null;
    public JsonObject Find(string type, Guid? id) => id.HasValue ? Find(type, (object)id.Value) : null;

    /// <summary>Stores (or merges into) the entity with the id the object carries in "<Type>Id", or a new one.</summary>
    public JsonObject Put(string type, JsonObject obj, bool merge = true)
    {
        var idKey = type + "Id";
        var id = J.S(obj, idKey);
        if (string.IsNullOrEmpty(id) || id == Guid.Empty.ToString()) { id = Guid.NewGuid().ToString(); obj[idKey] = id; }
        var set = Set(type);
        if (merge && set.TryGetValue(id, out var old))
        {
            foreach (var (k, v) in obj.ToList()) old[k] = v?.DeepClone();
            obj = old;
        }
        else set[id] = obj = (JsonObject)J.Clone(obj);
        if (obj["CompanyId"] == null || J.G(obj, "CompanyId") == Guid.Empty) obj["CompanyId"] = CompanyId.ToString();
        if (obj["CreatedAt"] == null) obj["CreatedAt"] = J.Now;
        obj["UpdatedAt"] = J.Now;
        Stamps[type + "/" + id] = DateTime.Now;
        return obj;
    }

    public void Remove(string type, object id) { Set(type).Remove(id.ToString()); Stamps[type + "/" + id] = DateTime.Now; }

    /// <summary>The entities changed after <paramref name="since"/> (all when null).</summary>
    public IEnumerable<JsonObject> Since(string type, DateTime? since) =>
        All(type).Where(o => since == null || !Stamps.TryGetValue(type + "/" + J.S(o, type + "Id"), out var t) || t > since);
}

public sealed class BackendStore
{
    public object Gate { get; } = new();
    public JsonObject Data { get; }
    public Dictionary<Guid, CompanyData> Companies { get; } = new();
    /// <summary>Passwords by user id; users themselves live in their company's "ApplicationUser" set.</summary>
    public Dictionary<Guid, string> Passwords { get; } = new();
    public Dictionary<string, Guid> Tokens { get; } = new();
    public Dictionary<string, (byte[] Content, string Type, string Name)> Files { get; } = new();
    /// <summary>Every e-mail the backend would have sent: To, Subject, Body, Attachment (URL or null).</summary>
    public List<JsonObject> Outbox { get; } = new();
    public int SignatureOurNumber;
    /// <summary>https://127.0.0.1:port, where stored photos are served.</summary>
    public string PhotoBase { get; set; }

    public BackendStore()
    {
        using var s = typeof(BackendStore).Assembly.GetManifestResourceStream("Backend.data.json");
        Data = (JsonObject)JsonNode.Parse(s, J.Options);
    }

    #region Test-only calls (billing and bank settlement happen outside the app)

    /// <summary>Marks the company's subscription paid: access runs <paramref name="days"/> more days, the trial ends and
    /// the plan bought (with its form of payment) takes effect.</summary>
    public void MarkPaid(Guid companyId, int days = 30)
    {
        lock (Gate)
        {
            var co = Companies[companyId];
            co.Paid = true;
            var from = J.T(co.Company, "DateExpireIn") is DateTime d && d > DateTime.Now ? d : DateTime.Now;
            co.Company["DateExpireIn"] = J.Str(from.AddDays(days));
            co.Company["Guest"] = false;
            if (co.Signature != null)
            {
                co.Signature["StatusSignature"] = "Assinatura ativa";
                ApplyPlan(co, Plans().First(p => J.G(p, "PlansSignatureId") == J.G(co.Signature, "PlansSignatureId")));
                co.Company["CompanyTypePayment"] = J.I(co.Signature, "CompanyTypePayment");
            }
            co.Company["UpdatedAt"] = J.Now;
        }
    }

    /// <summary>Settles a bank slip as the bank would (paid value and date), so balances and reports see it.</summary>
    public void PayBankSlip(Guid companyId, Guid bankSlipId, decimal? value = null, DateTime? date = null)
    {
        lock (Gate)
        {
            var slip = Companies[companyId].Find("BankSlip", bankSlipId) ?? throw new ArgumentException("bank slip not found");
            slip["ValuePaid"] = value ?? J.M(slip, "Value");
            slip["DatePayment"] = J.Str(date ?? DateTime.Now);
            slip["Paid"] = true;
        }
    }

    public CompanyData CompanyByEmail(string email) => UserByEmail(email) is JsonObject u ? Companies[J.G(u, "CompanyId")] : null;

    #endregion

    public JsonObject UserByEmail(string email) => Companies.Values.SelectMany(c => c.All("ApplicationUser"))
        .FirstOrDefault(u => string.Equals(J.S(u, "Email"), email?.Trim(), StringComparison.OrdinalIgnoreCase));

    public void Authenticate(Ctx c, string token)
    {
        if (!Tokens.TryGetValue(token, out var userId)) return;
        foreach (var co in Companies.Values)
            if (co.Find("ApplicationUser", userId) is JsonObject u) { c.Co = co; c.User = u; return; }
    }

    public string NewToken(Guid userId)
    {
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        Tokens[token] = userId;
        return token;
    }

    /// <summary>Creates a company with its owner (an administrator), the plan's features, the trial and the defaults
    /// every new company gets (form payments, sale types, units, bank account, slip defaults) from data.json.</summary>
    public (CompanyData Co, JsonObject User) CreateAccount(JsonObject company, string name, string email, string phone, string password, Guid? planId, bool guest, int trialDays)
    {
        if (UserByEmail(email) != null) throw new ApiError("E-mail já cadastrado. Entre com sua senha ou recupere-a");
        var plan = Plans().FirstOrDefault(p => J.G(p, "PlansSignatureId") == planId) ?? Plans().First();
        var co = new CompanyData { CompanyId = Guid.NewGuid() };
        var c = J.Obj(new
        {
            co.CompanyId, CreatedAt = DateTime.Now, UpdatedAt = DateTime.Now, Active = true, Name = name, NameFantasy = name, Email = email,
            CellPhone = phone, Guest = guest, DateExpireIn = DateTime.Now.AddDays(trialDays), ShowWelcome = guest, TaxRegime = 12, NatureTax = 1,
            CompanyTypePayment = 0, MaxValueBankSlip = J.M(Data, "MaxValueBankSlip"), Photo = (string)null, PhotoOrigin = (string)null
        });
        foreach (var (k, v) in company ?? new JsonObject()) c[k] = v?.DeepClone();
        co.Company = c;
        ApplyPlan(co, plan);
        Companies[co.CompanyId] = co;
        foreach (var type in new[] { "FormPayment", "TypeSale", "TypeUnit", "PaymentCondition", "TypeExpense", "BankSlipDefaultInstructions" })
            foreach (var o in Data[type]?.AsArray().OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
                co.Put(type, (JsonObject)J.Clone(o), false);
        foreach (var type in new[] { "AccountBank", "BankSlipDefaultInterestFineDiscount", "BankSlipDefaultPaymentNotification", "ParametersFiscalInvoiceFlexDocs" })
            co.Put(type, (JsonObject)J.Clone(Data[type]), false);
        var parts = (name ?? "").Trim().Split(' ', 2);
        var user = co.Put("ApplicationUser", J.Obj(new
        {
            ApplicationUserId = Guid.NewGuid(), Email = email, UserName = email, FirstName = parts[0], LastName = parts.Length > 1 ? parts[1] : "",
            NickName = parts[0], PhoneNumber = phone, IsActive = true, IsAdmin = true, IsSalesman = false, Profile = 0, FiscalInvoiceSerie = "1"
        }));
        Accounts.Permissions(user, true);
        Passwords[J.G(user, "ApplicationUserId")] = password ?? Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
        return (co, user);
    }

    public IEnumerable<JsonObject> Plans() => Data["Plans"].AsArray().OfType<JsonObject>();

    public void ApplyPlan(CompanyData co, JsonObject plan)
    {
        var c = co.Company;
        c["PlansSignatureId"] = J.S(plan, "PlansSignatureId");
        c["PlanName"] = J.S(plan, "NameDetail");
        c["PlaneDescription"] = J.S(plan, "Description");
        c["ValuePlanDetail"] = J.S(plan, "ValuePlanDetail");
        foreach (var k in new[] { "LooseBankSlip", "LooseFiscalInvoice", "EnableBankSlip", "EnableFiscalInvoice", "EnableNFSe", "EnablePaymentNotification" })
            c[k] = J.B(plan, k);
    }

    /// <summary>Reads a seed file: { "Accounts": [ { Email, Password, Name, Phone, PlansSignatureId?, Guest?, TrialDays?,
    /// Company: {...}, Users: [ { Email, Password, FirstName, ..., Profile } ], Data: { "Client": [...], ... } } ],
    /// "PostalCodes": {...}, "CNPJ": {...} } (the last two add to data.json's tables).</summary>
    public void LoadSeed(string json)
    {
        var seed = JsonNode.Parse(json, J.Options).AsObject();
        foreach (var table in new[] { "PostalCodes", "CNPJ" })
            foreach (var (k, v) in seed[table]?.AsObject() ?? new JsonObject()) Data[table][k] = v?.DeepClone();
        foreach (var a in seed["Accounts"]?.AsArray().OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
        {
            var (co, _) = CreateAccount(a["Company"] as JsonObject, J.S(a, "Name"), J.S(a, "Email"), J.S(a, "Phone"), J.S(a, "Password"),
                J.GN(a, "PlansSignatureId"), J.B(a, "Guest"), a["TrialDays"] != null ? J.I(a, "TrialDays") : J.I(Data, "TrialDays"));
            foreach (var u in a["Users"]?.AsArray().OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
            {
                var user = co.Put("ApplicationUser", (JsonObject)J.Clone(u));
                user.Remove("Password");
                user["UserName"] = J.S(user, "Email"); user["IsActive"] ??= true;
                var admin = J.I(user, "Profile") == 0; user["IsAdmin"] = admin; user["IsSalesman"] = !admin;
                Accounts.Permissions(user, admin);
                Passwords[J.G(user, "ApplicationUserId")] = J.S(u, "Password");
            }
            foreach (var (type, rows) in a["Data"]?.AsObject() ?? new JsonObject())
                foreach (var row in rows.AsArray().OfType<JsonObject>())
                {
                    var o = co.Put(type, (JsonObject)J.Clone(row));
                    if (type == "Product" && J.GN(o, "TypeUnitId") == null)
                        o["TypeUnitId"] = J.S(co.All("TypeUnit").First(t => J.S(t, "Initials") == (J.S(o, "TypeUnit") ?? "UN")), "TypeUnitId");
                }
        }
    }

    /// <summary>Keeps a generated file and answers its public URL (opened without a token; a photo's under https).</summary>
    public string AddFile(Ctx c, string name, byte[] content, string type = "application/pdf", bool photo = false)
    {
        var id = Guid.NewGuid().ToString("N");
        Files[id] = (content, type, name);
        return $"{(photo ? PhotoBase : c.Base)}/files/{id}/{Uri.EscapeDataString(name)}";
    }

    public void Mail(string to, string subject, string body, string attachment = null) =>
        Outbox.Add(J.Obj(new { To = to, Subject = subject, Body = body, Attachment = attachment, SentAt = DateTime.Now }));
}

/// <summary>Reading and writing JsonObject values as the app sends them (names matched case-insensitively).</summary>
public static class J
{
    public static readonly JsonNodeOptions Options = new() { PropertyNameCaseInsensitive = true };
    public static readonly NumberFormatInfo PtBR = new() { NumberDecimalSeparator = ",", NumberGroupSeparator = ".", CurrencyDecimalSeparator = ",", CurrencyGroupSeparator = "." };
    public static readonly string[] Months = { "janeiro", "fevereiro", "março", "abril", "maio", "junho", "julho", "agosto", "setembro", "outubro", "novembro", "dezembro" };
    public static string Now => Str(DateTime.Now);
    public static string Str(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss");
    public static JsonNode Clone(JsonNode n) => n == null ? null : JsonNode.Parse(n.ToJsonString(), Options);
    public static JsonObject Obj(object o) => (JsonObject)JsonNode.Parse(JsonSerializer.Serialize(o, Routes.Json), Options);

    public static string S(JsonNode o, string k)
    {
        var v = o?[k];
        return v == null ? null : v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.GetValueKind() is JsonValueKind.Object or JsonValueKind.Array ? null : v.ToJsonString();
    }
    public static decimal M(JsonNode o, string k) => decimal.TryParse(S(o, k), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
    public static int I(JsonNode o, string k) => (int)M(o, k);
    public static bool B(JsonNode o, string k) => string.Equals(S(o, k), "true", StringComparison.OrdinalIgnoreCase) || S(o, k) == "1";
    public static Guid G(JsonNode o, string k) => Guid.TryParse(S(o, k), out var g) ? g : Guid.Empty;
    public static Guid? GN(JsonNode o, string k) => G(o, k) is var g && g != Guid.Empty ? g : null;
    public static DateTime? T(JsonNode o, string k) => DateTime.TryParse(S(o, k), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
    public static DateTime D(JsonNode o, string k) => T(o, k) ?? DateTime.MinValue;
    public static IEnumerable<JsonObject> List(JsonNode o, string k) => (o?[k] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>();
    public static string Digits(string s) => new((s ?? "").Where(char.IsDigit).ToArray());
    public static string Brl(decimal v) => "R$ " + v.ToString("N2", PtBR);
    public static bool In(DateTime d, DateTime? start, DateTime? end) => (start == null || d.Date >= start.Value.Date) && (end == null || d.Date <= end.Value.Date);
    public static bool Has(string text, string filter) => string.IsNullOrWhiteSpace(filter) || (text ?? "").Contains(filter.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>Orders rows by the field the app names (order=..., direction=ASC|DESC).</summary>
    public static IEnumerable<JsonObject> Order(IEnumerable<JsonObject> rows, string field, string direction, string otherwise)
    {
        field = string.IsNullOrWhiteSpace(field) ? otherwise : field;
        if (rows.FirstOrDefault() is JsonObject first && first[field] == null) field = otherwise;
        IComparable Key(JsonObject o) => o[field]?.GetValueKind() == JsonValueKind.Number ? M(o, field) : (S(o, field) ?? "");
        return string.Equals(direction, "DESC", StringComparison.OrdinalIgnoreCase) ? rows.OrderByDescending(Key) : rows.OrderBy(Key);
    }
}

/// <summary>FEBRABAN bank slip numbers: barcode (44 digits, modulo-11 general check digit) and digitable line
/// (47 digits, modulo-10 field digits), free field in the carteira/agência/conta layout of bank 237.</summary>
public static class Febraban
{
    public static int Modulo10(string digits)
    {
        int sum = 0, weight = 2;
        for (var i = digits.Length - 1; i >= 0; i--, weight = weight == 2 ? 1 : 2)
        {
            var p = (digits[i] - '0') * weight;
            sum += p > 9 ? p - 9 : p;
        }
        return (10 - sum % 10) % 10;
    }

    public static int Modulo11General(string digits)
    {
        int sum = 0, weight = 2;
        for (var i = digits.Length - 1; i >= 0; i--, weight = weight == 9 ? 2 : weight + 1) sum += (digits[i] - '0') * weight;
        var dv = 11 - sum % 11;
        return dv is 0 or 1 or 10 or 11 ? 1 : dv;
    }

    /// <summary>Our-number check digit: modulo 11, weights 2..7 over wallet + our number; rest 1 gives "P".</summary>
    public static string OurNumberDigit(string wallet, string ourNumber)
    {
        string digits = wallet + ourNumber; int sum = 0, weight = 2;
        for (var i = digits.Length - 1; i >= 0; i--, weight = weight == 7 ? 2 : weight + 1) sum += (digits[i] - '0') * weight;
        var rest = sum % 11;
        return rest == 0 ? "0" : rest == 1 ? "P" : (11 - rest).ToString();
    }

    /// <summary>Due-date factor: days since 1997-10-07, restarting at 1000 after 9999 (2025-02-22).</summary>
    public static int DueFactor(DateTime due)
    {
        var days = (int)(due.Date - new DateTime(1997, 10, 7)).TotalDays;
        return days > 9999 ? (days - 1000) % 9000 + 1000 : days;
    }

    public static (string Barcode, string DigitableLine) Make(string bank, string agency, string wallet, string ourNumber, string account, DateTime due, decimal value)
    {
        var free = agency.PadLeft(4, '0')[^4..] + wallet.PadLeft(2, '0')[^2..] + ourNumber.PadLeft(11, '0')[^11..] + account.PadLeft(7, '0')[^7..] + "0";
        var tail = DueFactor(due).ToString("0000") + ((long)Math.Round(value * 100)).ToString("0000000000") + free;
        var head = bank.PadLeft(3, '0')[^3..] + "9";
        var dv = Modulo11General(head + tail);
        var barcode = head + dv + tail;
        string Field(string d) => d + Modulo10(d);
        var f1 = Field(head + free[..5]); var f2 = Field(free[5..15]); var f3 = Field(free[15..25]);
        var line = $"{f1[..5]}.{f1[5..]} {f2[..5]}.{f2[5..]} {f3[..5]}.{f3[5..]} {dv} {barcode[5..19]}";
        return (barcode, line);
    }
}

/// <summary>Small real files: a one-page-per-40-lines PDF of text lines, and an XLSX of rows.</summary>
public static class Docs
{
    public static byte[] Pdf(string title, IEnumerable<string> lines)
    {
        var all = new[] { title, "" }.Concat(lines).Select(l => l.Normalize(NormalizationForm.FormD))
            .Select(l => new string(l.Where(ch => ch < 128).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).ToList();
        var pages = all.Chunk(40).ToList();
        var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
        var kids = new List<int>();
        foreach (var page in pages)
        {
            var text = new StringBuilder("BT /F1 10 Tf 40 800 Td 14 TL\n");
            foreach (var l in page) text.Append('(').Append(l).Append(") Tj T*\n");
            text.Append("ET");
            objects.Add($"<< /Length {text.Length} >>\nstream\n{text}\nendstream");
            objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count} 0 R >>");
            kids.Add(objects.Count);
        }
        objects[1] = $"<< /Type /Pages /Kids [{string.Join(" ", kids.Select(k => k + " 0 R"))}] /Count {kids.Count} >>";
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Count; i++) { offsets.Add(pdf.Length); pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n"); }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
        foreach (var o in offsets) pdf.Append($"{o:0000000000} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }

    public static byte[] Xlsx(IReadOnlyList<string> header, IEnumerable<IEnumerable<string>> rows)
    {
        static string Esc(string s) => System.Security.SecurityElement.Escape(s ?? "");
        static string Row(int n, IEnumerable<string> cells) => $"<row r=\"{n}\">" + string.Concat(cells.Select(v => $"<c t=\"inlineStr\"><is><t>{Esc(v)}</t></is></c>")) + "</row>";
        var sheet = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>"
            + Row(1, header) + string.Concat(rows.Select((r, i) => Row(i + 2, r))) + "</sheetData></worksheet>";
        var parts = new Dictionary<string, string>
        {
            ["[Content_Types].xml"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
            ["_rels/.rels"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
            ["xl/workbook.xml"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Relatorio\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
            ["xl/_rels/workbook.xml.rels"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
            ["xl/worksheets/sheet1.xml"] = sheet
        };
        using var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
            foreach (var (name, xml) in parts)
                using (var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) w.Write(xml);
        return ms.ToArray();
    }
}
