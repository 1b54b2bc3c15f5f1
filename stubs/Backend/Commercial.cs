// Commercial: registers (brand, category, payment condition, PIX key, types, units, form payments), clients, products
// with photos, sales (online and uploaded by the sync) with stock and receivables, sale history, agenda and stock.
using System.Text.Json.Nodes;

namespace Backend;

public static class Commercial
{
    public static void Map(Routes r)
    {
        Register(r, "/brand/v2", "Brand", "Name", "Informe o nome da marca", "Já existe uma marca com esse nome");
        Register(r, "/category/v2", "Category", "Name", "Informe o nome da categoria", "Já existe uma categoria com esse nome");
        Register(r, "/payment-condition/v2", "PaymentCondition", "Name", "Informe o nome da condição de pagamento", "Já existe uma condição de pagamento com esse nome");
        Register(r, "/key-pix/v2", "KeyPIX", "Key", "Informe a chave PIX", "Essa chave PIX já está cadastrada");
        Register(r, "/type-expense/v3", "TypeExpense", "Name", "Informe o nome do tipo de despesa", "Já existe um tipo de despesa com esse nome");
        r.GetDelta("/type-sale/v3", c => c.Co.Since("TypeSale", c.Since).ToList());
        r.GetDelta("/type-unit/v3", c => c.Co.Since("TypeUnit", c.Since).ToList());
        r.GetDelta("/form-payment/v2", c => c.Co.Since("FormPayment", c.Since).ToList());
        r.Get("/bank/v2", c => c.S.Data["Banks"]);

        #region Clients

        r.GetDelta("/client/v6", c =>
        {
            bool Mine(JsonObject o) => Accounts.IsAdmin(c) || J.GN(o, "ApplicationUserId") is not Guid g || g == c.UserId;
            // A pendency comes and goes with receipts and with time (an installment falls past due), so a client whose
            // pendency differs from the one last answered has changed: it goes out again to phones synced before. Every
            // stored pendency is then current, so the clients go out as stored.
            foreach (var o in c.Co.All("Client").Where(o => J.B(o, "HasPendency") != Financial.Overdue(c.Co, J.G(o, "ClientId"))).ToList())
            {
                o["HasPendency"] = !J.B(o, "HasPendency");
                c.Co.Put("Client", o);
            }
            return new
            {
                Clients = c.Co.Since("Client", c.Since).Where(Mine).Select(o => ClientView(o)).ToList(),
                ClientsId = c.Co.All("Client").Where(o => !Mine(o)).Select(o => J.G(o, "ClientId")).ToList()
            };
        });
        r.PostPut("/client/v6/bo", c =>
        {
            var b = c.BodyObj;
            if (string.IsNullOrWhiteSpace(J.S(b, "Name"))) throw new ApiError("Informe o nome do cliente");
            var doc = J.Digits(J.S(b, "CPFCNPJ"));
            if (doc.Length > 0 && c.Co.All("Client").Any(o => J.Digits(J.S(o, "CPFCNPJ")) == doc && J.G(o, "ClientId") != J.G(b, "ClientId")))
                throw new ApiError("Já existe um cliente com esse CPF/CNPJ");
            c.Co.Put("Client", b);
            return Routes.Done();
        });
        r.PostPut("/client/v6", c => { foreach (var b in c.BodyList) c.Co.Put("Client", b); return Routes.Done(); });

        #endregion

        #region Products

        r.GetDelta("/product/v5", c => c.Co.Since("Product", c.Since).Select(p => ProductView(c.Co, p)).ToList());
        // The stock of a product the server knows moves with the sales it receives, not with the device's copy.
        r.PostPut("/product/v5", c => { foreach (var b in c.BodyList) { if (c.Co.Find("Product", J.GN(b, "ProductId")) != null) b.Remove("QuantityStock"); SaveProduct(c, b); } return Routes.Done(); });
        r.PostPut("/product/v5/bo", c =>
        {
            var json = c.Form?["Product"].ToString();
            var b = string.IsNullOrEmpty(json) ? c.BodyObj : JsonNode.Parse(json, J.Options).AsObject();
            if (string.IsNullOrWhiteSpace(J.S(b, "Name"))) throw new ApiError("Informe o nome do produto");
            if (J.M(b, "Price") < 0) throw new ApiError("O preço não pode ser negativo");
            var code = J.S(b, "Code");
            if (!string.IsNullOrWhiteSpace(code) && c.Co.All("Product").Any(p => J.S(p, "Code") == code && J.G(p, "ProductId") != J.G(b, "ProductId")))
                throw new ApiError("Já existe um produto com esse código");
            var product = SaveProduct(c, b);
            for (var n = 1; n <= 3; n++)
            {
                if (J.B(b, "DeletePhoto" + n)) { product["Photo" + n] = null; product["PhotoThumbnail" + n] = null; }
                if (c.Form?.Files.GetFile("Photo" + n) is IFormFile f)
                {
                    using var ms = new MemoryStream(); f.CopyTo(ms);
                    var url = c.S.AddFile(c, f.FileName ?? $"foto{n}.jpg", ms.ToArray(), f.ContentType ?? "image/jpeg", true);
                    product["Photo" + n] = url; product["PhotoThumbnail" + n] = url;
                }
            }
            return ProductView(c.Co, product);
        });
        r.Get("/product/v5/catalog", c =>
        {
            var lines = c.Co.All("Product").Where(p => p["Active"] == null || J.B(p, "Active")).OrderBy(p => J.S(p, "Name"))
                .Select(p => $"{J.S(p, "Code")}  {J.S(p, "Name")}  {J.Brl(J.M(p, "Price"))}");
            return c.S.AddFile(c, "catalogo.pdf", Docs.Pdf($"Catalogo - {J.S(c.Co.Company, "NameFantasy")}", lines));
        });
        r.GetDelta("/stock/v5", c => c.Co.Since("Product", c.Since).Select(p => new { ProductId = J.G(p, "ProductId"), Name = J.S(p, "Name"), QuantityStock = J.M(p, "QuantityStock") }).ToList());
        r.Get("/stock/v2/report-detail", c =>
        {
            var id = c.QG("productId");
            return Invoiced(c.Co, true).SelectMany(s => J.List(s, "SaleItem").Where(i => id == null || J.G(i, "ProductId") == id).Select(i => new
            {
                ProductId = J.G(i, "ProductId"), Product = J.S(c.Co.Find("Product", J.GN(i, "ProductId")), "Name"), SaleId = J.G(s, "SaleId"), Number = J.I(s, "Number"),
                CreatedAt = J.D(s, "CreatedAt"), Client = J.S(c.Co.Find("Client", J.GN(s, "ClientId")), "Name"),
                Quantity = TypeOf(c.Co, s, "InventoryEntry") ? J.M(i, "Quantity") : -J.M(i, "Quantity")
            })).OrderByDescending(m => m.CreatedAt).ToList();
        });

        #endregion

        #region Sales

        r.PostPut("/sale/v7/bo", c => SaleView(c.Co, SaveSale(c, c.BodyObj, true)));
        r.PostPut("/sale/v7", c => { foreach (var b in c.BodyList) SaveSale(c, b, false); return Routes.Done(); });
        foreach (var (path, key) in new[] { ("/sale-payment-condition/v1", "SalePaymentCondition"), ("/sale-form-payment/v1", "SaleFormPayment") })
            r.PostPut(path, c =>
            {
                foreach (var b in c.BodyList)
                {
                    var sale = c.Co.Find("Sale", J.GN(b, "SaleId")) ?? throw new ApiError("Venda não encontrada", 404);
                    var list = sale[key] as JsonArray ?? (JsonArray)(sale[key] = new JsonArray());
                    foreach (var old in list.OfType<JsonObject>().Where(o => J.S(o, key + "Id") == J.S(b, key + "Id")).ToList()) list.Remove(old);
                    list.Add(J.Clone(b));
                }
                return Routes.Done();
            });
        r.Delete("/sale/v7/bo", c =>
        {
            var sale = c.Co.Find("Sale", c.QG("saleId")) ?? throw new ApiError("Venda não encontrada", 404);
            if (!J.B(c.User, "AllowDeleteSale")) throw new ApiError("Usuário sem permissão para excluir vendas", 403);
            if (c.Co.All("FiscalInvoice").Any(f => J.G(f, "SaleId") == J.G(sale, "SaleId") && J.I(f, "FiscalInvoiceStatus") == 100))
                throw new ApiError("Venda com NF-e autorizada. Cancele a NF-e antes de excluir");
            if (!J.B(sale, "IsDeleted")) Stock(c.Co, sale, +1);
            sale["IsDeleted"] = true; c.Co.Put("Sale", sale);
            foreach (var a in Financial.Installments(c.Co, J.G(sale, "SaleId"))) a["StatusAccountPayableReceivable"] = 6;
            return Routes.Done();
        });
        r.Get("/sale/v7/bo", c =>
        {
            var (start, end, filter, client, type) = (c.QD("dateStart"), c.QD("dateEnd"), c.Q("filter"), c.QG("clientId"), c.QG("typeSaleId"));
            var rows = c.Co.All("Sale").Where(s => !J.B(s, "IsDeleted") && (Accounts.IsAdmin(c) || J.G(s, "ApplicationUserId") == c.UserId)
                    && J.In(J.D(s, "CreatedAt"), start, end) && (client == null || J.G(s, "ClientId") == client) && (type == null || J.G(s, "TypeSaleId") == type))
                .Select(s => SaleView(c.Co, s)).Where(s => J.Has(J.S(s["Client"], "Name") + " " + J.S(s, "Number"), filter));
            return Routes.Page(c, J.Order(rows, c.Q("order"), c.Q("direction") ?? "DESC", "CreatedAt"), 15);
        });
        r.Get("/sale/v7/bo/detail", c =>
        {
            if (c.QG("saleId") is Guid id) return SaleView(c.Co, c.Co.Find("Sale", id) is JsonObject s && !J.B(s, "IsDeleted") ? s : throw new ApiError("Venda não encontrada", 404));
            var last = c.Co.All("Sale").Where(s => !J.B(s, "IsDeleted") && J.G(s, "ClientId") == c.QG("clientId")).OrderByDescending(s => J.D(s, "CreatedAt")).FirstOrDefault();
            return last != null ? SaleView(c.Co, last) : throw new ApiError("Nenhuma venda encontrada para esse cliente", 404);
        });

        #endregion

        #region Agenda

        r.Get("/scheduled/v2", c =>
        {
            var (start, end, status, salesman, filter) = (c.QD("dateStart") ?? DateTime.Today, c.QD("dateEnd") ?? DateTime.Today, c.Q("statusScheduled"), c.QG("applicationUserIdSalesman"), c.Q("filter"));
            var rows = c.Co.All("Scheduled").Where(s => J.In(J.D(s, "DateScheduled"), start, end) && (status == null || J.S(s, "StatusScheduled") == status)
                    && (salesman == null || J.G(s, "ApplicationUserId") == salesman) && (Accounts.IsAdmin(c) || J.G(s, "ApplicationUserId") == c.UserId))
                .Select(s => ScheduledView(c.Co, s)).Where(s => J.Has(J.S(s, "Client"), filter));
            return Routes.Page(c, J.Order(rows, c.Q("order"), c.Q("direction") ?? "ASC", "DateScheduled"), 100);
        });
        r.Get("/scheduled/v2/bo/client", c => c.Co.All("Scheduled").Where(s => J.G(s, "ClientId") == c.QG("clientid"))
            .OrderBy(s => J.D(s, "DateScheduled")).Select(s => ScheduledView(c.Co, s)).ToList());
        r.PostPut("/scheduled/v2/bo", c => { SaveScheduled(c, c.BodyObj); return Routes.Done(); });
        r.Post("/scheduled/v2/bo/visited", c =>
        {
            var b = c.BodyObj;
            var s = c.Co.Find("Scheduled", J.GN(b, "ScheduledId")) ?? throw new ApiError("Agendamento não encontrado", 404);
            s["StatusScheduled"] = J.I(b, "StatusScheduled"); s["Observation"] = J.S(b, "Observation"); s["DateVisited"] = J.S(b, "DateVisited") ?? J.Now;
            c.Co.Put("Scheduled", s);
            return Routes.Done();
        });
        r.Delete("/scheduled/v2/bo", c => DeleteScheduled(c, false));
        r.Delete("/scheduled/v2/bo/all-series", c => DeleteScheduled(c, true));

        #endregion
    }

    /// <summary>A register: delta list, the online save (/bo, validated) and the sync upload.</summary>
    private static void Register(Routes r, string path, string type, string unique, string required, string duplicate)
    {
        r.GetDelta(path, c => c.Co.Since(type, c.Since).ToList());
        r.PostPut(path + "/bo", c =>
        {
            var b = c.BodyObj;
            var value = J.S(b, unique)?.Trim();
            if (string.IsNullOrEmpty(value)) throw new ApiError(required);
            if (c.Co.All(type).Any(o => string.Equals(J.S(o, unique)?.Trim(), value, StringComparison.OrdinalIgnoreCase) && J.S(o, type + "Id") != J.S(b, type + "Id")))
                throw new ApiError(duplicate);
            if (type == "PaymentCondition" && !(J.S(b, "IntervalDays") ?? "").Split(',').All(p => int.TryParse(p.Trim(), out var n) && n >= 0))
                throw new ApiError("Informe os dias ou o número de parcelas, separados por vírgula");
            b["Active"] ??= true;
            c.Co.Put(type, b);
            return Routes.Done();
        });
        r.PostPut(path, c => { foreach (var b in c.BodyList) c.Co.Put(type, b); return Routes.Done(); });
    }

    /// <summary>The client as the app reads it: the document also as CPF or CNPJ; with the company, HasPendency (receivables past due).</summary>
    public static JsonObject ClientView(JsonObject client, CompanyData co = null)
    {
        var v = (JsonObject)J.Clone(client);
        var doc = J.S(client, "CPFCNPJ");
        if (doc != null) { v["Document"] ??= doc; v[J.I(client, "ClientType") == 2 ? "CPF" : "CNPJ"] ??= doc; }
        if (co != null)
            v["HasPendency"] = Financial.Overdue(co, J.G(client, "ClientId"));
        return v;
    }

    public static JsonObject ProductView(CompanyData co, JsonObject p)
    {
        var v = (JsonObject)J.Clone(p);
        v["Brand"] = J.S(co.Find("Brand", J.GN(p, "BrandId")), "Name");
        v["Category"] = J.S(co.Find("Category", J.GN(p, "CategoryId")), "Name");
        var unit = co.Find("TypeUnit", J.GN(p, "TypeUnitId"));
        v["TypeUnit"] = J.S(unit, "Initials"); v["IsFractioned"] = J.B(unit, "IsFractioned");
        return v;
    }

    private static JsonObject SaveProduct(Ctx c, JsonObject b)
    {
        foreach (var (key, type) in new[] { ("BrandNew", "Brand"), ("CategoryNew", "Category") })
            if (b[key] is JsonObject created && !string.IsNullOrWhiteSpace(J.S(created, "Name")))
            {
                var existing = c.Co.All(type).FirstOrDefault(o => string.Equals(J.S(o, "Name"), J.S(created, "Name"), StringComparison.OrdinalIgnoreCase));
                b[type + "Id"] = J.S(existing ?? c.Co.Put(type, J.Obj(new { Name = J.S(created, "Name"), Active = true })), type + "Id");
            }
        b.Remove("BrandNew"); b.Remove("CategoryNew");
        // The app's model carries screen copies (PriceEntry, QuantityStockEntry, ...) of its columns; they are not stored.
        foreach (var key in b.Select(p => p.Key).Where(k => k.EndsWith("Entry")).ToList()) b.Remove(key);
        return c.Co.Put("Product", b);
    }

    private static bool TypeOf(CompanyData co, JsonObject sale, string flag) => J.B(co.Find("TypeSale", J.GN(sale, "TypeSaleId")), flag);

    /// <summary>Sales that count as invoicing (not deleted, not budgets, not stock entries); with stock, entries too.</summary>
    public static IEnumerable<JsonObject> Invoiced(CompanyData co, bool withEntries = false) => co.All("Sale")
        .Where(s => !J.B(s, "IsDeleted") && !TypeOf(co, s, "IsBudget") && (withEntries || !TypeOf(co, s, "InventoryEntry")));

    /// <summary>Moves stock for a sale: sign -1 takes the items out (or puts them in for a stock entry), +1 undoes it.</summary>
    private static void Stock(CompanyData co, JsonObject sale, int sign)
    {
        if (TypeOf(co, sale, "IsBudget")) return;
        var direction = TypeOf(co, sale, "InventoryEntry") ? -sign : sign;
        foreach (var i in J.List(sale, "SaleItem"))
            if (co.Find("Product", J.GN(i, "ProductId")) is JsonObject p && J.I(p, "TypeProduct") == 0)
            {
                p["QuantityStock"] = J.M(p, "QuantityStock") + direction * J.M(i, "Quantity");
                co.Put("Product", p);
            }
    }

    private static JsonObject SaveSale(Ctx c, JsonObject b, bool online)
    {
        if (c.Co.Find("Client", J.GN(b, "ClientId")) == null) throw new ApiError("Cliente da venda não encontrado. Sincronize e tente novamente");
        var items = J.List(b, "SaleItem").ToList();
        if (!items.Any()) throw new ApiError("A venda não possui itens");
        if (items.FirstOrDefault(i => c.Co.Find("Product", J.GN(i, "ProductId")) == null) is JsonObject missing)
            throw new ApiError("Produto da venda não encontrado. Sincronize e tente novamente");
        var old = c.Co.Find("Sale", J.GN(b, "SaleId"));
        if (old != null && online && !J.B(c.User, "AllowAlterSaleAfterSended") && !Accounts.IsAdmin(c)) throw new ApiError("Usuário sem permissão para alterar venda já enviada", 403);
        if (old != null && !J.B(old, "IsDeleted")) Stock(c.Co, old, +1);
        if (J.I(b, "Number") <= 0) b["Number"] = old != null && J.I(old, "Number") > 0 ? J.I(old, "Number") : ++c.Co.SaleNumber;
        c.Co.SaleNumber = Math.Max(c.Co.SaleNumber, J.I(b, "Number"));
        if (J.GN(b, "ApplicationUserId") == null) b["ApplicationUserId"] = c.UserId.ToString();
        var slips = b["BankSlip"] as JsonArray; var invoice = b["FiscalInvoice"] as JsonObject;
        b.Remove("BankSlip"); b.Remove("FiscalInvoice"); b.Remove("Client");
        var sale = c.Co.Put("Sale", b, false);
        if (!J.B(sale, "IsDeleted")) Stock(c.Co, sale, -1);
        var id = J.G(sale, "SaleId");
        var releases = J.List(b, "AccountsReceivableRelease").ToList();
        if (!releases.Any() && !TypeOf(c.Co, sale, "IsBudget")) releases = Planned(c.Co, sale);
        if (releases.Any() && !Financial.Installments(c.Co, id).Any(a => J.M(a, "ValueReceived") > 0))
        {
            foreach (var a in Financial.Installments(c.Co, id).ToList()) c.Co.Remove("AccountsReceivableRelease", J.S(a, "AccountsReceivableReleaseId"));
            foreach (var a in releases)
                c.Co.Put("AccountsReceivableRelease", J.Obj(new
                {
                    AccountsReceivableReleaseId = Guid.NewGuid(), SaleId = id, ClientId = J.G(sale, "ClientId"), InstallmentsNumber = J.I(a, "InstallmentsNumber"),
                    Installments = releases.Count, DateScheduled = J.D(a, "DateScheduled"), Value = J.M(a, "Value"), ValueReceived = 0m,
                    StatusAccountPayableReceivable = 3, NumberDocument = $"{J.I(sale, "Number")}/{J.I(a, "InstallmentsNumber")}"
                }), false);
        }
        if (slips != null && slips.Count > 0) Financial.SaveSlips(c, slips.OfType<JsonObject>(), sale);
        if (invoice != null) { invoice["SaleId"] = id.ToString(); c.Co.Put("FiscalInvoice", invoice); }
        Fiscal.IssueOnSale(c, sale);
        return sale;
    }

    /// <summary>The installments of a sale sent without any (the app leaves them to the backend unless the user edited the
    /// due dates): for a form of payment with a condition, built from the payment condition as PopUpEditDueDate builds
    /// them, one per day offset from the sale's date or one a month for a count, each an equal part of the value less
    /// the down payment.</summary>
    private static List<JsonObject> Planned(CompanyData co, JsonObject sale)
    {
        var form = co.Find("FormPayment", J.List(sale, "SaleFormPayment").Select(f => J.GN(f, "FormPaymentId")).FirstOrDefault());
        var condition = co.Find("PaymentCondition", J.List(sale, "SalePaymentCondition").Select(f => J.GN(f, "PaymentConditionId")).FirstOrDefault());
        if (!J.B(form, "HasCondition") || condition == null) return new();
        var created = J.D(sale, "CreatedAt");
        var numbers = (J.S(condition, "IntervalDays") ?? "").Replace('.', ',').Split(',').Select(n => int.TryParse(n.Trim(), out var i) ? i : (int?)null).OfType<int>().ToList();
        var dates = J.I(condition, "TypePaymentCondition") == 0 ? numbers.Select(n => created.AddDays(n)).ToList()
            : Enumerable.Range(1, Math.Max(0, numbers.FirstOrDefault())).Select(created.AddMonths).ToList();
        var total = J.M(sale, "ValueFinalSaleWithDiscount") + J.M(sale, "ValueTaxDelivery") + J.M(sale, "OtherValues") - J.M(sale, "InputValue");
        return dates.Select((d, i) => J.Obj(new { InstallmentsNumber = i + 1, DateScheduled = d, Value = total / dates.Count })).ToList();
    }

    /// <summary>The sale as the history, detail and print screens read it: client, type, salesman, form and condition of
    /// payment, items with their products, bank slips, fiscal documents and receivables.</summary>
    public static JsonObject SaleView(CompanyData co, JsonObject sale)
    {
        var v = (JsonObject)J.Clone(sale);
        var id = J.G(sale, "SaleId");
        v["Client"] = co.Find("Client", J.GN(sale, "ClientId")) is JsonObject cl ? ClientView(cl) : null;
        v["TypeSale"] = J.Clone(co.Find("TypeSale", J.GN(sale, "TypeSaleId")));
        v["EnableFiscalInvoiceReferenced"] = J.B(v["TypeSale"], "InventoryEntry"); // an entry's NF-e references the returned DANFEs
        var user = co.Find("ApplicationUser", J.GN(sale, "ApplicationUserId"));
        v["FirstName"] = J.S(user, "FirstName"); v["LastName"] = J.S(user, "LastName");
        var form = co.Find("FormPayment", J.List(sale, "SaleFormPayment").Select(f => J.GN(f, "FormPaymentId")).FirstOrDefault());
        v["FormPayment"] = J.Clone(form); v["FormPaymentName"] = J.S(form, "Name"); v["FormPaymentBankSlip"] = J.S(form, "Name") == "BOLETO";
        var condition = co.Find("PaymentCondition", J.List(sale, "SalePaymentCondition").Select(f => J.GN(f, "PaymentConditionId")).FirstOrDefault());
        v["PaymentCondition"] = J.Clone(condition); v["PaymentConditionName"] = J.S(condition, "Name");
        foreach (var i in v["SaleItem"]?.AsArray().OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
        {
            i["QuantityOrigin"] = J.M(i, "Quantity");
            if (co.Find("Product", J.GN(i, "ProductId")) is JsonObject p) { i["Product"] = ProductView(co, p); i["ProductPrint"] = J.S(p, "Name"); i["PurchasePrice"] = J.M(p, "PurchasePrice"); }
        }
        var slips = co.All("BankSlip").Where(b => J.G(b, "SaleId") == id).OrderBy(b => J.I(b, "InstallmentsNumber")).Select(b => Financial.SlipModel(co, b)).ToList();
        v["BankSlip"] = new JsonArray(slips.ToArray<JsonNode>());
        v["BankSlipGenerated"] = slips.Any(b => J.T(b, "DateCancellation") == null);
        v["BankSlipGeneratedAndPaid"] = slips.Any(b => J.I(b, "BankSlipStatusPayment") is 1 or 6);
        v["BankSlipDefaultInstructions"] = new JsonArray(co.All("BankSlipDefaultInstructions").Select(J.Clone).ToArray());
        var fi = co.All("FiscalInvoice").Where(f => J.G(f, "SaleId") == id).OrderByDescending(f => J.D(f, "UpdatedAt")).FirstOrDefault();
        v["FiscalInvoice"] = J.Clone(fi);
        v["FiscalInvoiceGenerated"] = J.I(fi, "FiscalInvoiceStatus") == 100; v["FiscalInvoiceNumber"] = J.I(fi, "Number"); v["FiscalInvoiceStatus"] = J.I(fi, "FiscalInvoiceStatus");
        var nfse = co.All("NFSe").Where(f => J.G(f, "SaleId") == id).OrderByDescending(f => J.D(f, "UpdatedAt")).FirstOrDefault();
        v["NFSe"] = J.Clone(nfse); v["NFSeGenerated"] = J.I(nfse, "NFSeStatus") == 2;
        v["AccountsReceivableRelease"] = new JsonArray(Financial.Installments(co, id).Select(a => (JsonNode)Financial.InstallmentView(co, a)).ToArray());
        v["New"] = false; v["Sync"] = false; v["Errors"] = new JsonArray();
        return v;
    }

    private static void SaveScheduled(Ctx c, JsonObject b)
    {
        if (c.Co.Find("Client", J.GN(b, "ClientId")) == null) throw new ApiError("Informe o cliente do agendamento");
        var first = J.T(b, "DateScheduled") ?? throw new ApiError("Informe a data do agendamento");
        if (J.GN(b, "ApplicationUserId") == null) b["ApplicationUserId"] = c.UserId.ToString();
        if (c.Co.Find("Scheduled", J.GN(b, "ScheduledId")) is JsonObject existing) { c.Co.Put("Scheduled", b); return; }
        var end = J.T(b, "DateScheduledEnd");
        if (end < first) throw new ApiError("A data final deve ser posterior à data do agendamento");
        var type = J.I(b, "TypeScheduled");
        var series = J.GN(b, "ScheduledId") ?? Guid.NewGuid();
        var dates = new List<DateTime> { first };
        if (type != 3 && end != null)
            for (var d = Next(first, type, 1); d.Date <= end.Value.Date && dates.Count < 120; d = Next(first, type, dates.Count)) dates.Add(d);
        foreach (var (d, n) in dates.Select((d, n) => (d, n)))
        {
            var o = (JsonObject)J.Clone(b);
            o["ScheduledId"] = (n == 0 ? series : Guid.NewGuid()).ToString();
            o["SeriesId"] = series.ToString(); o["DateScheduled"] = J.Str(d); o["StatusScheduled"] = 0;
            c.Co.Put("Scheduled", o, false);
        }
    }

    private static DateTime Next(DateTime first, int type, int n) => type switch { 0 => first.AddDays(7 * n), 1 => first.AddDays(14 * n), _ => first.AddMonths(n) };

    private static object DeleteScheduled(Ctx c, bool series)
    {
        var s = c.Co.Find("Scheduled", c.QG("scheduledId")) ?? throw new ApiError("Agendamento não encontrado", 404);
        var gone = series ? c.Co.All("Scheduled").Where(o => J.S(o, "SeriesId") == J.S(s, "SeriesId") && J.D(o, "DateScheduled") >= J.D(s, "DateScheduled")).ToList() : new List<JsonObject> { s };
        foreach (var o in gone) c.Co.Remove("Scheduled", J.S(o, "ScheduledId"));
        return Routes.Done();
    }

    private static JsonObject ScheduledView(CompanyData co, JsonObject s)
    {
        var v = (JsonObject)J.Clone(s);
        var client = co.Find("Client", J.GN(s, "ClientId"));
        v["Client"] = J.S(client, "Name");
        v["AddressLong"] = $"{J.S(client, "Street")}, {J.S(client, "Number")} - {J.S(client, "Neighborhood")}, {J.S(client, "CityName")}/{J.S(client, "StateInitials")}";
        v["Salesman"] = Accounts.UserName(co, J.GN(s, "ApplicationUserId"));
        v["HasMoreScheduled"] = co.All("Scheduled").Any(o => J.S(o, "SeriesId") == J.S(s, "SeriesId") && J.D(o, "DateScheduled") > J.D(s, "DateScheduled"));
        v["IsActive"] = true; v["New"] = false; v["Errors"] = new JsonArray();
        return v;
    }
}
