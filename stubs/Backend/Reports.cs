// Reports (rows computed from the stored sales, products, clients, slips, expenses and invoices; with sendmail=true the
// same rows go out as XLSX, typeFile=2, or PDF, typeFile=3), the "send by e-mail" routes and the public file route.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Backend;

public static class Reports
{
    public const string XlsxType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

    public static void Map(Routes r)
    {
        r.Get("/files/{id}/{name}", c => c.S.Files.TryGetValue(c.Http.Request.RouteValues["id"]?.ToString() ?? "", out var f)
            ? Results.File(f.Content, f.Type, f.Name) : throw new ApiError("Arquivo não encontrado", 404), anonymous: true);

        Report(r, "/client/v6/report-clients", "Clientes", c =>
        {
            var month = c.QB("birthDate") ? DateTime.Today.Month : c.QI("month", 0);
            return c.Co.All("Client").Where(o => J.Has(J.S(o, "Name") + " " + J.S(o, "NameFantasy"), c.Q("filter")) && (month == 0 || J.T(o, "BirthDate")?.Month == month))
                .OrderBy(o => month == 0 ? J.S(o, "Name") : J.D(o, "BirthDate").Day.ToString("00")).Select(o => J.Obj(new
                {
                    ClientId = J.G(o, "ClientId"), Client = J.S(o, "Name"), City = J.S(o, "CityName"), State = J.S(o, "StateInitials"), CreatedAt = J.D(o, "CreatedAt"),
                    CreatedAtDetail = J.D(o, "CreatedAt").ToString("dd/MM/yyyy"), BirthDate = J.T(o, "BirthDate"), IsReportByBirthDate = month != 0,
                    Quantity = Commercial.Invoiced(c.Co).Count(s => J.G(s, "ClientId") == J.G(o, "ClientId"))
                }));
        });
        Report(r, "/sale/v2/report-clients-not-sale", "Clientes sem compra", c =>
        {
            var buyers = Period(c).Select(s => J.G(s, "ClientId")).ToHashSet();
            return c.Co.All("Client").Where(o => !buyers.Contains(J.G(o, "ClientId")) && (o["Active"] == null || J.B(o, "Active"))).Select(o =>
            {
                var last = Commercial.Invoiced(c.Co).Where(s => J.G(s, "ClientId") == J.G(o, "ClientId")).OrderByDescending(s => J.D(s, "CreatedAt")).FirstOrDefault();
                return J.Obj(new { ClientId = J.G(o, "ClientId"), Client = J.S(o, "Name"), ValueInvoice = J.M(last, "ValueFinalSaleWithDiscount"), ValueInvoiceDetail = J.Brl(J.M(last, "ValueFinalSaleWithDiscount")),
                    CreatedAt = J.D(last, "CreatedAt"), QuantitySales = Commercial.Invoiced(c.Co).Count(s => J.G(s, "ClientId") == J.G(o, "ClientId")) });
            }).OrderBy(o => J.D(o, "CreatedAt")).Take(c.QI("top", 30));
        });
        Report(r, "/sale/v2/report-top-clients", "Melhores clientes", c => Period(c).GroupBy(s => J.G(s, "ClientId")).Select(g => J.Obj(new
        {
            ClientId = g.Key, Client = J.S(c.Co.Find("Client", g.Key), "Name"), QuantitySales = g.Count(), CreatedAt = g.Max(s => J.D(s, "CreatedAt")),
            ValueInvoice = g.Sum(s => J.M(s, "ValueFinalSaleWithDiscount")), ValueInvoiceDetail = J.Brl(g.Sum(s => J.M(s, "ValueFinalSaleWithDiscount")))
        })).OrderByDescending(o => J.M(o, "ValueInvoice")), paging: true);
        Report(r, "/sale/v3/report-top-products", "Produtos mais vendidos", c =>
        {
            var sold = Items(c, Period(c)).GroupBy(i => J.G(i.Item, "ProductId")).ToDictionary(g => g.Key, g => (Quantity: g.Sum(i => J.M(i.Item, "Quantity")), Value: g.Sum(i => i.Value)));
            var rows = c.Co.All("Product").Where(p => sold.ContainsKey(J.G(p, "ProductId")) || !c.QB("bestSales")).Select(p =>
            {
                var v = ProductRow(c.Co, p);
                var s = sold.GetValueOrDefault(J.G(p, "ProductId"));
                v["QuantityItem"] = s.Quantity; v["Value"] = s.Value; v["QuantityItemDetail"] = s.Quantity.ToString("0.###", J.PtBR);
                return v;
            });
            return (c.QB("bestSales") ? rows.OrderByDescending(v => J.M(v, "QuantityItem")) : rows.OrderBy(v => J.M(v, "QuantityItem"))).Take(c.QI("top", 30));
        });
        Report(r, "/sale/v2/report-products-not-sale", "Produtos sem venda", c =>
        {
            var sold = Items(c, Period(c)).Select(i => J.G(i.Item, "ProductId")).ToHashSet();
            return c.Co.All("Product").Where(p => !sold.Contains(J.G(p, "ProductId")) && (p["Active"] == null || J.B(p, "Active"))).Select(p => ProductRow(c.Co, p)).OrderBy(p => J.S(p, "Product"));
        });
        Report(r, "/product/v5/report-products", "Produtos", c =>
        {
            var sold = Items(c, Commercial.Invoiced(c.Co)).GroupBy(i => J.G(i.Item, "ProductId")).ToDictionary(g => g.Key, g => g.Sum(i => J.M(i.Item, "Quantity")));
            return c.Co.All("Product").OrderBy(p => J.S(p, "Name")).Select(p =>
            {
                var v = ProductRow(c.Co, p);
                v["Quantity"] = J.M(p, "QuantityStock"); v["QuantityItens"] = sold.GetValueOrDefault(J.G(p, "ProductId")); v["QuantityItem"] = sold.GetValueOrDefault(J.G(p, "ProductId"));
                return v;
            });
        });
        Report(r, "/stock/v5/balance/report", "Estoque", c => J.Order(c.Co.All("Product").Where(p => J.I(p, "TypeProduct") == 0).Select(p =>
        {
            var v = Commercial.ProductView(c.Co, p);
            v["ValueInStock"] = J.M(p, "PurchasePrice") * J.M(p, "QuantityStock"); v["ValueToSale"] = J.M(p, "Price") * J.M(p, "QuantityStock");
            return v;
        }), "QuantityStock", c.Q("order") ?? "DESC", "Name"));
        Report(r, "/sale/v7/report-commission", "Comissões", c => Period(c).GroupBy(s => J.G(s, "ApplicationUserId")).Select(g =>
        {
            var commission = g.Sum(s => Commission(c, s)); var sales = g.Sum(s => J.M(s, "ValueFinalSaleWithDiscount"));
            return J.Obj(new
            {
                ApplicationUserId = g.Key, Salesman = Accounts.UserName(c.Co, g.Key), QuantitySales = g.Count(), ValueSales = sales, ValueCommission = commission,
                ValueSalesDetail = J.Brl(sales), ValueCommissionDetail = J.Brl(commission), AverageCommissionDetail = sales == 0 ? "0%" : $"{commission / sales * 100:0.##}%"
            });
        }).OrderByDescending(o => J.M(o, "ValueCommission")));
        Report(r, "/sale/v7/report-commission-salesman", "Comissões do vendedor", c => Period(c).Where(s => J.G(s, "ApplicationUserId") == c.QG("applicationUserId"))
            .OrderBy(s => J.D(s, "CreatedAt")).Select(s => CommissionRow(c, s, Commission(c, s), J.M(s, "ValueFinalSaleWithDiscount"))));
        Report(r, "/sale/v7/report-commission-salesman-sale-detail", "Comissão da venda", c =>
        {
            var sale = c.Co.Find("Sale", c.QG("saleId")) ?? throw new ApiError("Venda não encontrada", 404);
            return Items(c, new[] { sale }).Select(i =>
            {
                var row = CommissionRow(c, sale, i.Value * J.M(i.Product, "PercentPaymentCommission") / 100, i.Value);
                row["Product"] = J.S(i.Product, "Name"); row["QuantityProducts"] = J.M(i.Item, "Quantity");
                return row;
            });
        });
        r.Get("/sale/v7/report-commission-salesman-send-mail-to-salesman", c =>
        {
            var salesman = c.Co.Find("ApplicationUser", c.QG("applicationUserId")) ?? throw new ApiError("Vendedor não encontrado", 404);
            var rows = Period(c).Where(s => J.G(s, "ApplicationUserId") == J.G(salesman, "ApplicationUserId")).Select(s => CommissionRow(c, s, Commission(c, s), J.M(s, "ValueFinalSaleWithDiscount"))).ToList();
            c.S.Mail(J.S(salesman, "Email"), "Relatório de comissões", $"Total: {J.Brl(rows.Sum(x => J.M(x, "ValueCommission")))}", c.S.AddFile(c, "comissoes.pdf", Pdf("Comissoes", rows)));
            return Routes.Done();
        });
        Report(r, "/sale/v7/report-profit-margin", "Faturamento", c => Period(c).Where(s =>
                (c.QG("applicationUserId") is not Guid u || J.G(s, "ApplicationUserId") == u) && (c.QG("typeSaleId") is not Guid t || J.G(s, "TypeSaleId") == t)
                && (c.QG("clientId") is not Guid cl || J.G(s, "ClientId") == cl)
                && (c.QG("formPaymentId") is not Guid f || J.List(s, "SaleFormPayment").Any(x => J.G(x, "FormPaymentId") == f))
                && (c.QB("showSalemanInactive") || J.B(c.Co.Find("ApplicationUser", J.GN(s, "ApplicationUserId")), "IsActive") || c.Co.Find("ApplicationUser", J.GN(s, "ApplicationUserId")) == null))
            .Select(s =>
            {
                var view = Commercial.SaleView(c.Co, s);
                var cost = Items(c, new[] { s }).Sum(i => J.M(i.Product, "PurchasePrice") * J.M(i.Item, "Quantity"));
                var value = J.M(s, "ValueFinalSaleWithDiscount");
                return Margin(J.Obj(new
                {
                    SaleId = J.G(s, "SaleId"), CreatedAt = J.D(s, "CreatedAt"), CreatedAtDetail = J.D(s, "CreatedAt").ToString("dd/MM/yyyy"), Client = J.S(view["Client"], "Name"),
                    Salesman = Accounts.UserName(c.Co, J.GN(s, "ApplicationUserId")), FormPayment = J.S(view, "FormPaymentName") ?? "", ValueFinalSaleWithDiscount = value,
                    ValueTaxDelivery = J.M(s, "ValueTaxDelivery"), PercentDiscountSale = J.M(s, "PercentDiscount"), PriceSold = value, Cost = cost
                }));
            }).Where(v => J.Has($"{J.S(v, "Client")} {J.S(v, "Salesman")}", c.Q("filter"))).OrderBy(v => J.D(v, "CreatedAt")));
        Report(r, "/sale/v7/report-profit-margin-detail", "Margem da venda", c =>
        {
            var sale = c.Co.Find("Sale", c.QG("saleId")) ?? throw new ApiError("Venda não encontrada", 404);
            return Items(c, new[] { sale }).Select(i => Margin(J.Obj(new
            {
                SaleId = J.G(sale, "SaleId"), Product = J.S(i.Product, "Name"), PriceSold = i.Value, ValueFinalSaleWithDiscount = i.Value, Cost = J.M(i.Product, "PurchasePrice") * J.M(i.Item, "Quantity")
            })));
        });
        Report(r, "/sale/v6/report-products-freight", "Carga", c => Commercial.Invoiced(c.Co).Where(s => J.In(J.T(s, "DateDelivery") ?? J.D(s, "CreatedAt"), c.QD("startDate"), c.QD("endDate"))
                && (c.QG("salesman") is not Guid u || J.G(s, "ApplicationUserId") == u))
            .SelectMany(s => Items(c, new[] { s }).Select(i => (Sale: s, i.Item, i.Product, i.Value)))
            .GroupBy(x => (Client: J.G(x.Sale, "ClientId"), Product: J.G(x.Item, "ProductId"), Salesman: J.G(x.Sale, "ApplicationUserId"))).Select(g => J.Obj(new
            {
                Client = J.S(c.Co.Find("Client", g.Key.Client), "Name"), Product = J.S(c.Co.Find("Product", g.Key.Product), "Name"), Salesman = Accounts.UserName(c.Co, g.Key.Salesman),
                QuantityItem = g.Sum(x => J.M(x.Item, "Quantity")), TotalAmmountSolds = g.Sum(x => x.Value), TotalAmmountSoldsFormated = J.Brl(g.Sum(x => x.Value))
            })).OrderBy(o => J.S(o, "Client")));
        Report(r, "/bank-slip/v3/report-bank-slip", "Boletos", c =>
        {
            var (start, end, status) = c.QB("returnDaily") ? (DateTime.Today, DateTime.Today, c.QI("status", 5)) : (c.QD("dateStart"), c.QD("dateEnd"), c.QI("status", 5));
            // The day's returns are the slips the bank settled today; DateSale is the sale's date.
            var field = c.QB("returnDaily") ? "DatePayment" : c.Q("dateFilter") == "DateSale" ? "CreatedAtSale" : c.Q("dateFilter") ?? "DueDate";
            return c.Co.All("BankSlip").Select(s => Financial.SlipView(c, s)).Where(v => J.T(v, field) is DateTime d && J.In(d, start, end) && (status == 5 || J.I(v, "BankSlipStatusPayment") == status)
                    && J.Has($"{J.S(v, "Client")} {J.S(v, "OurNumberWithDV")}", c.Q("filter")))
                .Select(v => { v["ClientName"] = J.S(v, "Client"); return v; }).OrderBy(v => J.D(v, "DueDate"));
        });
        Report(r, "/expense/v2/report-expense", "Despesas", c => c.Co.All("Expense").Where(e => J.In(J.D(e, "ReleaseDate"), c.QD("dateStart"), c.QD("dateEnd")))
            .Select(e => Financial.ExpenseView(c.Co, e)).OrderBy(e => J.D(e, "ReleaseDate")));
        Report(r, "/fiscal-invoice/v3/report", "NF-e", c => Fiscal.InvoiceViews(c.Co).Where(v => J.In(J.D(v, "CreatedAt"), c.QD("dateStart"), c.QD("dateEnd"))).Select(v =>
        {
            v["FiscalInvoiceStatusDetail"] = J.S(v, "MessageResult"); v["IsSale"] = true;
            v["ClientName"] = J.S(v, "Client"); v["DateReceipt"] = J.Clone(v["DateProtocol"] ?? v["CreatedAt"]);
            return v;
        }).OrderBy(v => J.I(v, "Number")));

        r.Get("/sale/v7/send-mail", c =>
        {
            var sale = Commercial.SaleView(c.Co, c.Co.Find("Sale", c.QG("saleId")) ?? throw new ApiError("Venda não encontrada. Sincronize e tente novamente", 404));
            var lines = J.List(sale, "SaleItem").Select(i => $"{J.S(i, "ProductPrint")}  {J.M(i, "Quantity"):0.###} x {J.Brl(J.M(i, "PriceSold"))} = {J.Brl(J.M(i, "PriceSoldWithDiscount"))}")
                .Append($"Total: {J.Brl(J.M(sale, "ValueFinalSaleWithDiscount"))}  Pagamento: {J.S(sale, "FormPaymentName")} {J.S(sale, "PaymentConditionName")}");
            MailClient(c, sale["Client"] as JsonObject, "EmailSales", $"Pedido {J.I(sale, "Number")} - {J.S(c.Co.Company, "NameFantasy")}",
                c.S.AddFile(c, $"pedido-{J.I(sale, "Number")}.pdf", Docs.Pdf($"Pedido {J.I(sale, "Number")}", lines)));
            return Routes.Done();
        });
        r.Get("/bank-slip/v3/send-mail-by-sale-id", c =>
        {
            var slips = c.Co.All("BankSlip").Where(s => (J.G(s, "SaleId") == c.QG("saleId") || J.G(s, "LooseId") == c.QG("saleId")) && Financial.PayStatus(s) is 2 or 4).Select(s => Financial.SlipView(c, s)).ToList();
            if (!slips.Any()) throw new ApiError("Nenhum boleto em aberto para essa venda", 404);
            var lines = slips.Select(v => $"{J.S(v, "OurNumberWithDV")}  venc. {J.D(v, "DueDate"):dd/MM/yyyy}  {J.Brl(J.M(v, "Value"))}  {J.S(v, "DigitableLine")}");
            MailClient(c, c.Co.Find("Client", J.GN(slips[0], "ClientId")), "EmailBankSlip", "Boletos", c.S.AddFile(c, "boletos.pdf", Docs.Pdf("Boletos", lines)));
            return Routes.Done();
        });
    }

    /// <summary>A report route: rows numbered from 1 (SyncView of a list; the top-clients one pages, as SyncViewPaging).</summary>
    private static void Report(Routes r, string path, string title, Func<Ctx, IEnumerable<JsonObject>> rows, bool paging = false) => r.Get(path, c =>
    {
        var list = rows(c).ToList();
        for (var i = 0; i < list.Count; i++) list[i]["RowNumber"] = i + 1;
        if (c.QB("sendmail")) return MailReport(c, title, list);
        return paging ? Routes.Page(c, list, 30) : list;
    });

    /// <summary>Mails the rows to the signed-in user as XLSX (typeFile=2) or PDF (otherwise).</summary>
    public static object MailReport(Ctx c, string title, IList<JsonObject> rows)
    {
        var xlsx = c.QI("typeFile", 3) == 2;
        var url = xlsx ? c.S.AddFile(c, $"{title}.xlsx", Xlsx(rows), XlsxType) : c.S.AddFile(c, $"{title}.pdf", Pdf(title, rows));
        c.S.Mail(J.S(c.User, "Email"), $"Relatório: {title}", $"{rows.Count} linhas", url);
        return Routes.Done();
    }

    public static void MailClient(Ctx c, JsonObject client, string field, string subject, string url)
    {
        var to = new[] { J.S(client, field), J.S(client, "Email") }.FirstOrDefault(e => !string.IsNullOrWhiteSpace(e) && e.Contains('@'))
                 ?? throw new ApiError("Cliente sem e-mail cadastrado");
        c.S.Mail(to, subject, $"{J.S(c.Co.Company, "NameFantasy")} enviou um documento", url);
    }

    private static List<string> Columns(IEnumerable<JsonObject> rows) => rows.SelectMany(o => o.Where(p => p.Value is JsonValue).Select(p => p.Key))
        .Distinct().Where(k => k is not ("Errors" or "CompanyId" or "UpdatedAt") && !k.EndsWith("Id")).ToList();

    private static byte[] Xlsx(IList<JsonObject> rows) { var cols = Columns(rows); return Docs.Xlsx(cols, rows.Select(o => cols.Select(k => J.S(o, k)))); }

    private static byte[] Pdf(string title, IList<JsonObject> rows)
    {
        var cols = Columns(rows);
        return Docs.Pdf(title, rows.Select(o => string.Join(" | ", cols.Select(k => $"{k}: {J.S(o, k)}"))));
    }

    private static IEnumerable<JsonObject> Period(Ctx c) => Commercial.Invoiced(c.Co).Where(s => J.In(J.D(s, "CreatedAt"), c.QD("dateStart"), c.QD("dateEnd")));

    private static IEnumerable<(JsonObject Item, JsonObject Product, decimal Value)> Items(Ctx c, IEnumerable<JsonObject> sales) => sales.SelectMany(s => J.List(s, "SaleItem"))
        .Select(i => (i, c.Co.Find("Product", J.GN(i, "ProductId")), J.M(i, "PriceSoldWithDiscount"))); // the line total

    private static decimal Commission(Ctx c, JsonObject sale) => Math.Round(Items(c, new[] { sale }).Sum(i => i.Value * J.M(i.Product, "PercentPaymentCommission") / 100), 2);

    private static JsonObject CommissionRow(Ctx c, JsonObject s, decimal commission, decimal value)
    {
        var client = c.Co.Find("Client", J.GN(s, "ClientId"));
        return J.Obj(new
        {
            SaleId = J.G(s, "SaleId"), ApplicationUserId = J.G(s, "ApplicationUserId"), Salesman = Accounts.UserName(c.Co, J.GN(s, "ApplicationUserId")), Client = J.S(client, "Name"),
            Document = J.S(client, "CPFCNPJ"), CreatedAt = J.D(s, "CreatedAt"), CreatedAtDetail = J.D(s, "CreatedAt").ToString("dd/MM/yyyy"), QuantitySales = 1,
            ValueSales = value, ValueFinalSaleWithDiscount = value, ValueFinalSaleWithDiscountDetail = J.Brl(value), ValueCommission = Math.Round(commission, 2), ValueCommissionDetail = J.Brl(Math.Round(commission, 2)),
            StartDate = c.QD("dateStart"), EndDate = c.QD("dateEnd")
        });
    }

    private static JsonObject Margin(JsonObject o)
    {
        var profit = J.M(o, "PriceSold") - J.M(o, "Cost");
        o["ProfitMarginValue"] = profit;
        o["ProfitMarginPercentage"] = J.M(o, "PriceSold") == 0 ? 0 : Math.Round(profit / J.M(o, "PriceSold") * 100, 2);
        o["ProfitMarginValueDetail"] = J.Brl(profit); o["ProfitMarginValueDetailSign"] = J.Brl(profit);
        o["ProfitMarginPercentageDetail"] = $"{J.M(o, "ProfitMarginPercentage"):0.##}%";
        o["CostDetail"] = J.Brl(J.M(o, "Cost")); o["PriceSoldDetail"] = J.Brl(J.M(o, "PriceSold"));
        return o;
    }

    private static JsonObject ProductRow(CompanyData co, JsonObject p) => J.Obj(new
    {
        ProductId = J.G(p, "ProductId"), Product = J.S(p, "Name"), Name = J.S(p, "Name"), Brand = J.S(co.Find("Brand", J.GN(p, "BrandId")), "Name") ?? "",
        Category = J.S(co.Find("Category", J.GN(p, "CategoryId")), "Name") ?? "", IsFractioned = J.B(co.Find("TypeUnit", J.GN(p, "TypeUnitId")), "IsFractioned"),
        QuantityStock = J.M(p, "QuantityStock"), Price = J.M(p, "Price"), PriceSold = J.M(p, "Price"), PurchasePrice = J.M(p, "PurchasePrice"), CreatedAt = J.D(p, "CreatedAt"),
        Tributed = string.IsNullOrEmpty(J.S(p, "NCM")) ? "Sem NCM" : $"NCM {J.S(p, "NCM")}"
    });
}
