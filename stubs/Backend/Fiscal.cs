// Fiscal: NF-e (numbers, access key, authorization checks, cancel, DANFE file, print data, sequence), NFS-e, the fiscal
// parameters and the NCM tax registers. The tax authority is outside: the stand-in authorizes what passes its checks.
using System.Text.Json.Nodes;

namespace Backend;

public static class Fiscal
{
    public static void Map(Routes r)
    {
        const string nfe = "/fiscal-invoice/v5";
        r.Get(nfe + "/bo", c =>
        {
            var (start, end, filter, onlyAuthorized) = (c.QD("dateStart"), c.QD("dateEnd"), c.Q("filter"), c.QB("onlyAuthorized"));
            var rows = InvoiceViews(c.Co).Where(v => J.In(J.D(v, "CreatedAt"), start, end) && (!onlyAuthorized || J.I(v, "FiscalInvoiceStatus") == 100)
                && J.Has($"{J.S(v, "Client")} {J.S(v, "Number")} {J.S(v, "KeyAccess")}", filter));
            return Routes.Page(c, J.Order(rows, c.Q("order"), c.Q("direction") ?? "DESC", "CreatedAt"), 15);
        });
        r.Get(nfe + "/bo/detail", c => InvoiceViews(c.Co).FirstOrDefault(v => J.G(v, "SaleId") == c.QG("saleId")) ?? throw new ApiError("NF-e não encontrada para essa venda", 404));
        r.Get(nfe + "/bo/detail/print", c =>
        {
            var sale = c.Co.Find("Sale", c.QG("saleId")) ?? throw new ApiError("Venda não encontrada", 404);
            var v = Commercial.SaleView(c.Co, sale);
            if (v["FiscalInvoice"] == null) throw new ApiError("NF-e não encontrada para essa venda", 404);
            v["Company"] = Accounts.CompanyView(c.Co);
            return v;
        });
        r.Post(nfe + "/send-by-sale-id", Send);
        r.Post("/fiscal-invoice/v3/cancel-by-id", c => Cancel(c, false));
        r.Get(nfe + "/get-files-by-saleid", c =>
        {
            var v = InvoiceViews(c.Co).FirstOrDefault(x => J.G(x, "SaleId") == c.QG("saleId") && J.I(x, "FiscalInvoiceStatus") is 100 or 101) ?? throw new ApiError("NF-e autorizada não encontrada", 404);
            return new { FileName = $"NFe{J.S(v, "KeyAccess")}.pdf", Pdf = c.S.AddFile(c, $"NFe{J.S(v, "KeyAccess")}.pdf", Danfe(c.Co, v)), HasError = false };
        });
        r.Put(nfe + "/bo/update-sequence", c =>
        {
            var n = c.QI("fiscalInvoiceSequence", -1);
            if (n < 0) throw new ApiError("Informe a sequência da NF-e");
            if (c.Co.All("FiscalInvoice").Any(f => J.I(f, "FiscalInvoiceStatus") == 100 && J.I(f, "Number") > n && J.S(f, "Serie") == J.S(Parameters(c.Co), "Serie")))
                throw new ApiError("Já existe NF-e autorizada com número maior que essa sequência");
            Parameters(c.Co)["FiscalInvoiceSequence"] = n;
            return Routes.Done();
        });
        r.Get("/fiscal-invoice/v3/send-mail-by-sale-id", c =>
        {
            var v = InvoiceViews(c.Co).FirstOrDefault(x => J.G(x, "SaleId") == c.QG("saleId") && J.I(x, "FiscalInvoiceStatus") == 100) ?? throw new ApiError("NF-e autorizada não encontrada", 404);
            Reports.MailClient(c, c.Co.Find("Client", J.GN(c.Co.Find("Sale", J.GN(v, "SaleId")), "ClientId")), "EmailFiscalInvoice", $"NF-e {J.S(v, "Number")}",
                c.S.AddFile(c, $"NFe{J.S(v, "KeyAccess")}.pdf", Danfe(c.Co, v)));
            return Routes.Done();
        });
        r.Get(nfe + "/send-to-accountant", c =>
        {
            var accountant = c.Co.All("Accountant").FirstOrDefault() ?? throw new ApiError("Cadastre o contador antes de enviar");
            var month = new DateTime(c.QI("year", DateTime.Today.Year), Math.Clamp(c.QI("month", DateTime.Today.Month), 1, 12), 1);
            var rows = InvoiceViews(c.Co).Where(v => J.D(v, "DateProtocol") >= month && J.D(v, "DateProtocol") < month.AddMonths(1) && J.I(v, "FiscalInvoiceStatus") is 100 or 101).ToList();
            if (!rows.Any()) throw new ApiError("Nenhuma NF-e no mês selecionado");
            var url = c.S.AddFile(c, $"nfe-{month:yyyy-MM}.xlsx", Docs.Xlsx(new[] { "Numero", "Serie", "Chave", "Cliente", "Valor", "Situacao" },
                rows.Select(v => new[] { J.S(v, "Number"), J.S(v, "Serie"), J.S(v, "KeyAccess"), J.S(v, "Client"), J.M(v, "Value").ToString("N2", J.PtBR), J.S(v, "MessageResult") })), Reports.XlsxType);
            c.S.Mail(J.S(accountant, "Email"), $"NF-e de {month:MM/yyyy} - {J.S(c.Co.Company, "Name")}", $"{rows.Count} notas", url);
            return Routes.Done();
        });

        const string param = "/parameters-fiscal-invoice-flex-docs/v2";
        r.Get(param, c => Parameters(c.Co));
        r.Put(param, c =>
        {
            var n = J.I(c.BodyObj, "FiscalInvoiceSequence");
            if (n < 0) throw new ApiError("Sequência inválida");
            Parameters(c.Co)["FiscalInvoiceSequence"] = n;
            return Routes.Done();
        });

        #region NCM tax registers

        r.GetDelta("/tribute-ncm/v3", c => c.Co.Since("TributeNCM", c.Since).ToList());
        r.GetDelta("/tribute-ncm-state/v3", c => c.Co.Since("TributeNCMState", c.Since).ToList());
        r.PostPut("/tribute-ncm/v3/bo", c =>
        {
            var b = c.BodyObj;
            var ncm = J.Digits(J.S(b, "NCM"));
            if (ncm.Length != 8) throw new ApiError("O NCM deve ter 8 dígitos");
            if (c.Co.All("TributeNCM").Any(t => J.Digits(J.S(t, "NCM")) == ncm && J.S(t, "TributeNCMId") != J.S(b, "TributeNCMId"))) throw new ApiError("NCM já cadastrado");
            var states = J.List(b, "TributeNCMState").ToList();
            if (states.Any(s => J.M(s, "AliquotICMS") < 0)) throw new ApiError("Alíquota de ICMS inválida");
            b.Remove("TributeNCMState");
            var t = c.Co.Put("TributeNCM", b);
            var id = J.S(t, "TributeNCMId");
            foreach (var old in c.Co.All("TributeNCMState").Where(s => J.S(s, "TributeNCMId") == id).ToList()) c.Co.Remove("TributeNCMState", J.S(old, "TributeNCMStateId"));
            foreach (var s in states) { s["TributeNCMId"] = id; s.Remove("TributeNCMStateId"); c.Co.Put("TributeNCMState", s, false); }
            return Routes.Done();
        });
        r.PostPut("/tribute-ncm/v2", c => { foreach (var b in c.BodyList) c.Co.Put("TributeNCM", b); return Routes.Done(); });
        r.PostPut("/tribute-ncm-state/v2", c => { foreach (var b in c.BodyList) c.Co.Put("TributeNCMState", b); return Routes.Done(); });

        #endregion

        #region NFS-e

        const string nfse = "/nfs-e/v2";
        r.Get(nfse + "/bo", c =>
        {
            var (start, end, filter, onlyAuthorized) = (c.QD("dateStart"), c.QD("dateEnd"), c.Q("filter"), c.QB("onlyAuthorized"));
            var rows = c.Co.All("NFSe").Where(n => J.In(J.D(n, "CreatedAt"), start, end) && (!onlyAuthorized || J.I(n, "NFSeStatus") == 2)
                && J.Has($"{J.S(n, "Client")} {J.S(n, "Number")}", filter));
            return Routes.Page(c, J.Order(rows, c.Q("order"), c.Q("direction") ?? "DESC", "CreatedAt"), 15);
        });
        r.Get(nfse, c => c.Co.All("NFSe").Where(n => J.G(n, "SaleId") == c.QG("saleId")).OrderByDescending(n => J.D(n, "UpdatedAt")).FirstOrDefault() ?? throw new ApiError("NFS-e não encontrada para essa venda", 404));
        r.Get(nfse + "/send", SendNFSe);
        r.Post(nfse + "/cancel", c => Cancel(c, true));
        r.Get(nfse + "/get-files-by-nfseid", c =>
        {
            var n = c.Co.Find("NFSe", c.QG("nfseId")) ?? throw new ApiError("NFS-e não encontrada", 404);
            return new { FileName = $"NFSe{J.S(n, "Number")}.pdf", Pdf = J.S(n, "KeyAccessLink"), HasError = false };
        });
        r.Get(nfse + "/bo/detail/print", c =>
        {
            var n = c.Co.Find("NFSe", c.QG("nfseId")) ?? throw new ApiError("NFS-e não encontrada", 404);
            var v = Commercial.SaleView(c.Co, c.Co.Find("Sale", J.GN(n, "SaleId")));
            v["NFSe"] = J.Clone(n); v["Company"] = Accounts.CompanyView(c.Co);
            return v;
        });
        r.Put(nfse + "/bo/update-sequence", c =>
        {
            var n = c.QI("nfseSequence", -1);
            if (n < 0) throw new ApiError("Informe a sequência da NFS-e");
            if (c.Co.All("NFSe").Any(x => J.I(x, "NFSeStatus") == 2 && J.I(x, "Number") > n)) throw new ApiError("Já existe NFS-e autorizada com número maior que essa sequência");
            c.Co.NFSeNumber = n;
            return Routes.Done();
        });
        r.Get(nfse + "/send-mail-by-sale-id", c =>
        {
            var n = c.Co.All("NFSe").FirstOrDefault(x => J.G(x, "SaleId") == c.QG("saleId") && J.I(x, "NFSeStatus") == 2) ?? throw new ApiError("NFS-e autorizada não encontrada", 404);
            Reports.MailClient(c, c.Co.Find("Client", J.GN(c.Co.Find("Sale", J.GN(n, "SaleId")), "ClientId")), "EmailFiscalInvoice", $"NFS-e {J.S(n, "Number")}", J.S(n, "KeyAccessLink"));
            return Routes.Done();
        });

        #endregion
    }

    public static JsonObject Parameters(CompanyData co) => co.All("ParametersFiscalInvoiceFlexDocs").First();

    /// <summary>NF-e access key: cUF, AAMM, CNPJ, model 55, series, number, emission type, code and the modulo-11 digit.</summary>
    public static string AccessKey(int stateCode, DateTime date, string cnpj, int serie, int number, int code)
    {
        var key = $"{stateCode:00}{date:yyMM}{cnpj.PadLeft(14, '0')}55{serie:000}{number:000000000}1{code:00000000}";
        int sum = 0, weight = 2;
        for (var i = key.Length - 1; i >= 0; i--, weight = weight == 9 ? 2 : weight + 1) sum += (key[i] - '0') * weight;
        var rest = sum % 11;
        return key + (rest < 2 ? 0 : 11 - rest);
    }

    /// <summary>Every NF-e as FiscalInvoiceView: number, series, key, status and the sale's client, type and values.</summary>
    public static IEnumerable<JsonObject> InvoiceViews(CompanyData co) => co.All("FiscalInvoice").Select(f =>
    {
        var v = (JsonObject)J.Clone(f);
        var sale = co.Find("Sale", J.GN(f, "SaleId"));
        var client = co.Find("Client", J.GN(sale, "ClientId"));
        v["Client"] = J.S(client, "Name"); v["Document"] = J.S(client, "CPFCNPJ");
        v["TypeSale"] = J.S(co.Find("TypeSale", J.GN(sale, "TypeSaleId")), "Name");
        v["Value"] = J.M(sale, "ValueFinalSaleWithDiscount");
        v["OtherValues"] = J.M(sale, "ValueTaxDelivery");
        v["CreatedAtSale"] = J.S(sale, "CreatedAt");
        v["Errors"] = new JsonArray();
        return v;
    });

    private static object Send(Ctx c)
    {
        var b = c.BodyObj;
        if (!J.B(c.Co.Company, "EnableFiscalInvoice") && !J.B(c.Co.Company, "LooseFiscalInvoice")) throw new ApiError("Seu plano não permite a emissão de NF-e");
        if (!J.B(c.User, "AllowSendFiscalInvoice")) throw new ApiError("Usuário sem permissão para emitir NF-e", 403);
        var sale = c.Co.Find("Sale", J.GN(b, "SaleId")) is JsonObject s && !J.B(s, "IsDeleted") ? s : throw new ApiError("Venda não encontrada. Sincronize e tente novamente", 404);
        if (J.B(c.Co.Find("TypeSale", J.GN(sale, "TypeSaleId")), "IsBudget")) throw new ApiError("Orçamento não gera NF-e");
        var company = c.Co.Company;
        if (J.Digits(J.S(company, "Document")).Length != 14 || string.IsNullOrWhiteSpace(J.S(company, "StateRegistration")) || J.I(company, "StateCode") <= 0)
            throw new ApiError("Complete os dados fiscais da empresa (CNPJ, inscrição estadual e UF)");
        var invoice = c.Co.All("FiscalInvoice").FirstOrDefault(f => J.G(f, "SaleId") == J.G(sale, "SaleId") && J.I(f, "FiscalInvoiceStatus") is not (101 or 102));
        if (J.I(invoice, "FiscalInvoiceStatus") == 100) throw new ApiError("Essa venda já possui NF-e autorizada");
        var user = c.User; var parameters = Parameters(c.Co);
        if (invoice == null || J.I(invoice, "Number") <= 0)
        {
            var own = user["FiscalInvoiceSequence"] != null;
            var number = (own ? J.I(user, "FiscalInvoiceSequence") : J.I(parameters, "FiscalInvoiceSequence")) + 1;
            if (own) user["FiscalInvoiceSequence"] = number; else parameters["FiscalInvoiceSequence"] = number;
            invoice = c.Co.Put("FiscalInvoice", J.Obj(new
            {
                SaleId = J.G(sale, "SaleId"), Number = number, Serie = own ? J.S(user, "FiscalInvoiceSerie") ?? "1" : J.S(parameters, "Serie"),
                TypeDocumentFiscal = 1, IssueForm = 1, FormatPrinterDANFE = 1, CNF = Random.Shared.Next(10000000, 99999999).ToString()
            }));
        }
        foreach (var k in new[] { "TypeFreight", "KindVolume", "QuantityVolume", "ValueFreight", "ShippingTransportId" })
            if (b[k] != null) invoice[k] = J.Clone(b[k]);
        invoice["FiscalInvoiceReferenced"] = J.Clone(b["FiscalInvoiceReferenced"]);
        var client = c.Co.Find("Client", J.GN(sale, "ClientId"));
        var items = J.List(sale, "SaleItem").Select(i => (Item: i, Product: c.Co.Find("Product", J.GN(i, "ProductId")))).ToList();
        var withoutNcm = items.FirstOrDefault(i => J.I(i.Product, "TypeProduct") == 0 && J.Digits(J.S(i.Product, "NCM")).Length != 8);
        string rejection = J.Digits(J.S(client, "CPFCNPJ")).Length is not (11 or 14) ? "Rejeição: CPF/CNPJ do destinatário inválido"
            : withoutNcm.Product != null ? $"Rejeição: produto {J.S(withoutNcm.Product, "Name")} sem NCM válido"
            : J.List(b, "FiscalInvoiceReferenced").Any(f => J.Digits(J.S(f, "KeyAccess")).Length != 44) ? "Rejeição: chave de acesso referenciada inválida" : null;
        var key = AccessKey(J.I(company, "StateCode"), DateTime.Now, J.Digits(J.S(company, "Document")), int.TryParse(J.S(invoice, "Serie"), out var serie) ? serie : 1, J.I(invoice, "Number"), J.I(invoice, "CNF"));
        invoice["KeyAccess"] = key; invoice["CDV"] = key[^1..];
        invoice["LocalDestinyOperation"] = J.S(client, "StateInitials") is string uf && uf != J.S(company, "StateInitials") ? 2 : 1;
        decimal baseIcms = 0, icms = 0;
        foreach (var (item, product) in items)
        {
            var ncm = c.Co.All("TributeNCM").FirstOrDefault(t => J.Digits(J.S(t, "NCM")) == J.Digits(J.S(product, "NCM")));
            var state = c.Co.All("TributeNCMState").FirstOrDefault(t => J.S(t, "TributeNCMId") == J.S(ncm, "TributeNCMId") && J.I(t, "CodeState") == J.I(client, "StateCode"));
            if (state == null) continue;
            var value = J.M(item, "PriceSoldWithDiscount"); // the line total (quantity x price, less the discount)
            baseIcms += value; icms += Math.Round(value * J.M(state, "AliquotICMS") / 100, 2);
        }
        invoice["ValueBaseICMS"] = baseIcms; invoice["ValueICMS"] = icms; invoice["ValueBaseST"] = 0m; invoice["ValueST"] = 0m;
        invoice["FiscalInvoiceStatus"] = rejection == null ? 100 : 95;
        invoice["MessageResult"] = rejection ?? "Autorizado o uso da NF-e";
        if (rejection == null) { invoice["ProtocolNumber"] = $"1{J.I(company, "StateCode"):00}{DateTime.Now:yyMMddHHmmss}"; invoice["DateProtocol"] = J.Now; }
        c.Co.Put("FiscalInvoice", invoice);
        return InvoiceViews(c.Co).First(v => J.S(v, "FiscalInvoiceId") == J.S(invoice, "FiscalInvoiceId"));
    }

    /// <summary>Cancels the sale's NF-e (justification of 15+ characters, within 24 h of authorization) or, on the NFS-e
    /// route, its NFS-e; both take {id: saleId, data: {reason}}, and the answer always carries the invoice (FiscalInvoice
    /// or NFSe) with its status and errors, as the app reads it.</summary>
    private static object Cancel(Ctx c, bool isNFSe)
    {
        var b = c.BodyObj;
        var saleId = J.GN(b, "id") ?? J.GN(b, "saleId");
        var reason = J.S(b["data"], "reason") ?? J.S(b, "reason") ?? "";
        var invoice = isNFSe ? null : c.Co.All("FiscalInvoice").FirstOrDefault(f => J.G(f, "SaleId") == saleId && J.I(f, "FiscalInvoiceStatus") == 100);
        var nfse = isNFSe ? c.Co.All("NFSe").FirstOrDefault(n => J.G(n, "SaleId") == saleId && J.I(n, "NFSeStatus") == 2) : null;
        var doc = invoice ?? nfse;
        string error = doc == null ? (isNFSe ? "Nenhuma NFS-e autorizada para essa venda" : "Nenhuma NF-e autorizada para essa venda")
            : reason.Trim().Length < 15 ? "A justificativa deve ter ao menos 15 caracteres"
            : invoice != null && J.D(invoice, "DateProtocol").AddHours(24) < DateTime.Now ? "Rejeição: prazo de cancelamento superior ao previsto na legislação" : null;
        var result = (JsonObject)J.Clone(doc) ?? new JsonObject();
        if (error != null)
        {
            result[isNFSe ? "NFSeStatus" : "FiscalInvoiceStatus"] = isNFSe ? 6 : 93; result["Errors"] = new JsonArray(error);
            return Routes.Envelope(400, false, new[] { error }, result);
        }
        if (invoice != null) { invoice["FiscalInvoiceStatus"] = 101; invoice["MessageResult"] = "Cancelamento de NF-e homologado"; invoice["ReasonCancellation"] = reason; c.Co.Put("FiscalInvoice", invoice); }
        else { nfse["NFSeStatus"] = 5; nfse["NFSeStatusDescription"] = "Cancelada"; nfse["MessageResult"] = "NFS-e cancelada"; nfse["ReasonCancellation"] = reason; c.Co.Put("NFSe", nfse); }
        result = (JsonObject)J.Clone(doc);
        if (!isNFSe) result["FiscalInvoiceStatus"] = 101;
        result["Errors"] = new JsonArray();
        return result;
    }

    private static object SendNFSe(Ctx c)
    {
        if (!J.B(c.Co.Company, "EnableNFSe")) throw new ApiError("Seu plano não permite a emissão de NFS-e");
        if (!J.B(c.User, "AllowNFSe")) throw new ApiError("Usuário sem permissão para emitir NFS-e", 403);
        var sale = c.Co.Find("Sale", c.QG("saleId")) is JsonObject s && !J.B(s, "IsDeleted") ? s : throw new ApiError("Venda não encontrada. Sincronize e tente novamente", 404);
        if (CompanyMissing(c.Co.Company) is string missing) throw new ApiError(missing);
        if (!Services(c.Co, sale).Any()) throw new ApiError("A venda não possui serviços para NFS-e");
        var existing = c.Co.All("NFSe").FirstOrDefault(n => J.G(n, "SaleId") == J.G(sale, "SaleId") && J.I(n, "NFSeStatus") != 5);
        if (J.I(existing, "NFSeStatus") == 2) throw new ApiError("Essa venda já possui NFS-e autorizada");
        return IssueNFSe(c, sale, existing);
    }

    private static string CompanyMissing(JsonObject company) =>
        J.Digits(J.S(company, "Document")).Length != 14 || string.IsNullOrWhiteSpace(J.S(company, "MunicipalRegistration")) ? "Complete os dados da empresa para NFS-e (CNPJ e inscrição municipal)" : null;

    private static List<JsonObject> Services(CompanyData co, JsonObject sale) => J.List(sale, "SaleItem").Where(i => J.I(co.Find("Product", J.GN(i, "ProductId")), "TypeProduct") == 1).ToList();

    /// <summary>A saved sale with service items of a company with NFS-e (and the data for it) gets its NFS-e, as the
    /// company's backend issues it.</summary>
    public static void IssueOnSale(Ctx c, JsonObject sale)
    {
        if (J.B(c.Co.Company, "EnableNFSe") && CompanyMissing(c.Co.Company) == null && !J.B(sale, "IsDeleted") && !J.B(c.Co.Find("TypeSale", J.GN(sale, "TypeSaleId")), "IsBudget")
            && Services(c.Co, sale).Any() && !c.Co.All("NFSe").Any(n => J.G(n, "SaleId") == J.G(sale, "SaleId")))
            IssueNFSe(c, sale, null);
    }

    private static JsonObject IssueNFSe(Ctx c, JsonObject sale, JsonObject existing)
    {
        var company = c.Co.Company;
        var services = Services(c.Co, sale);
        var client = c.Co.Find("Client", J.GN(sale, "ClientId"));
        var number = existing != null ? J.I(existing, "Number") : ++c.Co.NFSeNumber;
        var value = services.Sum(i => J.M(i, "PriceSoldWithDiscount"));
        var code = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes($"{J.S(company, "Document")}{number}{value}")))[..8];
        var n = existing ?? new JsonObject();
        var iss = Math.Round(value * J.M(company, "AliquotISS") / 100, 2);
        var lines = new[] { $"Prestador: {J.S(company, "Name")} CNPJ {J.S(company, "Document")} IM {J.S(company, "MunicipalRegistration")}", $"Tomador: {J.S(client, "Name")} {J.S(client, "CPFCNPJ")}",
            $"Numero: {number}  Codigo de verificacao: {code}", $"Valor dos servicos: {J.Brl(value)}", $"ISS: {J.Brl(iss)}" };
        foreach (var (k, v) in new Dictionary<string, JsonNode>
                 {
                     ["SaleId"] = J.S(sale, "SaleId"), ["Number"] = number, ["Serie"] = "1", ["Client"] = J.S(client, "Name"), ["ClientFantasy"] = J.S(client, "NameFantasy"),
                     ["CityName"] = J.S(client, "CityName"), ["Document"] = J.S(client, "CPFCNPJ"), ["Value"] = value, ["ValueISS"] = iss, ["KeyAccess"] = code,
                     ["KeyAccessLink"] = c.S.AddFile(c, $"NFSe{number}.pdf", Docs.Pdf("NFS-e - Nota Fiscal de Servicos Eletronica", lines)),
                     ["NFSeStatus"] = 2, ["NFSeStatusDescription"] = "Autorizada", ["MessageResult"] = "NFS-e autorizada"
                 })
            n[k] = v;
        return c.Co.Put("NFSe", n);
    }

    private static byte[] Danfe(CompanyData co, JsonObject v)
    {
        var sale = co.Find("Sale", J.GN(v, "SaleId"));
        var lines = new List<string>
        {
            $"Emitente: {J.S(co.Company, "Name")} CNPJ {J.S(co.Company, "Document")} IE {J.S(co.Company, "StateRegistration")}",
            $"NF-e {J.S(v, "Number")} serie {J.S(v, "Serie")}  Protocolo {J.S(v, "ProtocolNumber")}", $"Chave de acesso: {J.S(v, "KeyAccess")}",
            $"Destinatario: {J.S(v, "Client")}", $"Situacao: {J.S(v, "MessageResult")}", ""
        };
        lines.AddRange(J.List(sale, "SaleItem").Select(i => $"{J.S(co.Find("Product", J.GN(i, "ProductId")), "Name")}  {J.M(i, "Quantity"):0.###} x {J.Brl(J.M(i, "PriceSold"))} = {J.Brl(J.M(i, "PriceSoldWithDiscount"))}"));
        lines.Add($"Valor total: {J.Brl(J.M(v, "Value"))}  Base ICMS: {J.Brl(J.M(v, "ValueBaseICMS"))}  ICMS: {J.Brl(J.M(v, "ValueICMS"))}");
        // Unlike a DANFE laid out under the NF-e standard, which prints the 44-digit access key as
        // a CODE-128C barcode beside its digits, this stub's PDF holds only the plain text lines
        // built above and has no barcode.
        return Docs.Pdf("DANFE - Documento Auxiliar da NF-e", lines);
    }
}
