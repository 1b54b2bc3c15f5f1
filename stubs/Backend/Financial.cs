// Financial: bank slips (our numbers, barcodes, digitable lines, history, cancel, manual payment, PDFs, print data),
// the slip balance and transfers to the owner, slip defaults, bank accounts, receivables and expenses.
using System.Text.Json.Nodes;

namespace Backend;

public static class Financial
{
    private const string Slip = "/bank-slip/v3";

    public static void Map(Routes r)
    {
        #region Bank slips

        r.Post(Slip, c => { SaveSlips(c, c.BodyList, null); return Routes.Done(); });
        r.Post(Slip + "/loose", c => { SaveSlips(c, c.BodyList, null); return Routes.Done(); });
        r.Get(Slip + "/bo", c =>
        {
            var (start, end, filter, status, payment, client) = (c.QD("dateStart"), c.QD("dateEnd"), c.Q("filter"), c.Q("bankSlipStatus"), c.Q("bankSlipStatusPayment"), c.QG("clientId"));
            var rows = c.Co.All("BankSlip").Select(s => SlipView(c, s))
                .Where(v => J.In(J.D(v, "DueDate"), start, end) && (client == null || J.G(v, "ClientId") == client)
                    && (status == null || J.S(v, "BankSlipStatus") == status) && (payment == null || J.S(v, "BankSlipStatusPayment") == payment)
                    && J.Has($"{J.S(v, "Client")} {J.S(v, "OurNumberWithDV")} {J.S(v, "NumberDocument")}", filter));
            return Routes.Page(c, J.Order(rows, c.Q("order"), c.Q("direction") ?? "DESC", "DueDate"), 15);
        });
        r.Get(Slip + "/bo/detail", c => SlipView(c, Find(c, c.QG("bankSlipId"))));
        r.Get(Slip + "/bo/get-pdf", c =>
        {
            var v = SlipView(c, Find(c, c.QG("bankSlipId")));
            v["Url"] = c.S.AddFile(c, $"boleto-{J.S(v, "OurNumberWithDV")}.pdf", SlipPdf(c.Co, new[] { v }));
            return v;
        });
        r.Get(Slip + "/bo/get-all-pdf", c => AllPdf(c, c.Co.All("BankSlip").Where(s => J.G(s, "SaleId") == c.QG("saleId"))));
        r.Get(Slip + "/bo/get-all-pdf-by-loose-id", c => AllPdf(c, c.Co.All("BankSlip").Where(s => J.G(s, "LooseId") == c.QG("looseId"))));
        r.Get(Slip + "/bo/detail/print", c => PrintSale(c, new[] { Find(c, c.QG("bankSlipId")) }));
        r.Get(Slip + "/bo/detail/print-all-by-loose-id", c => PrintSale(c, c.Co.All("BankSlip").Where(s => J.G(s, "LooseId") == c.QG("looseId") && J.T(s, "DateCancellation") == null)));
        r.Get(Slip + "/bo/manual-paid", c =>
        {
            if (!J.B(c.User, "AllowManualPaidBankSlip")) throw new ApiError("Usuário sem permissão para baixar boletos", 403);
            var s = Find(c, c.QG("bankSlipId"));
            if (PayStatus(s) is 1 or 3 or 6) throw new ApiError("Boleto já pago ou cancelado");
            s["ManualPaid"] = true; s["ValuePaid"] = J.M(s, "Value"); s["DatePayment"] = J.Now;
            c.Co.Put("BankSlip", s);
            return Routes.Done();
        });
        r.Post(Slip + "/bo/cancel", c =>
        {
            var b = c.BodyObj;
            if (!J.B(c.User, "AllowCancelBankSlip")) throw new ApiError("Usuário sem permissão para cancelar boletos", 403);
            var s = Find(c, J.GN(b, "bankSlipId"));
            if (PayStatus(s) is 1 or 6) throw new ApiError("Boleto pago não pode ser cancelado");
            if (PayStatus(s) == 3) throw new ApiError("Boleto já cancelado");
            if (string.IsNullOrWhiteSpace(J.S(b, "reasonCancellation"))) throw new ApiError("Informe o motivo do cancelamento");
            s["DateCancellation"] = J.Now; s["ReasonCancellation"] = J.S(b, "reasonCancellation");
            return SlipModel(c.Co, c.Co.Put("BankSlip", s));
        });
        r.Get("/clients/{document}/bankslip/{year}/{month}/{day}/{file}", c =>
        {
            var doc = c.Http.Request.RouteValues["document"]?.ToString();
            var ourNumber = Path.GetFileNameWithoutExtension(c.Http.Request.RouteValues["file"]?.ToString() ?? "").Split('-')[0];
            var co = c.S.Companies.Values.FirstOrDefault(x => J.Digits(J.S(x.Company, "Document")) == J.Digits(doc));
            var slip = co?.All("BankSlip").FirstOrDefault(s => J.S(s, "OurNumber") == ourNumber) ?? throw new ApiError("Boleto não encontrado", 404);
            c.Co = co;
            return Results.File(SlipPdf(co, new[] { SlipView(c, slip) }), "application/pdf");
        }, anonymous: true);

        #endregion

        #region Balance and transfers to the owner

        r.Get(Slip + "/balance-bank-slip", c =>
        {
            var b = Balance(c);
            var owner = c.Co.All("AccountBankOwnerBankSlip").Where(a => J.B(a, "Active") || a["Active"] == null).OrderByDescending(a => J.B(a, "IsDefault")).FirstOrDefault();
            var transfers = c.Co.All("BankSlipTransferToOwner").OrderByDescending(t => J.D(t, "DateTransfer")).Select(TransferView).ToList();
            return new
            {
                TransfersPaid = transfers.Where(t => J.I(t, "StatusTransferToOwner") == 1).Sum(t => J.M(t, "Value")),
                TransfersPaidDetail = J.Brl(transfers.Where(t => J.I(t, "StatusTransferToOwner") == 1).Sum(t => J.M(t, "Value"))),
                // The gross paid total: the app shows it less Tax as what is transferred.
                BankSlipToTransfer = b.ToTransfer + b.Tax, BankSlipToTransferDetail = J.Brl(b.ToTransfer + b.Tax), BalanceToTransferDetail = J.Brl(b.ToTransfer),
                Tax = b.Tax, TaxDetail = J.Brl(b.Tax), BankSlipCount = b.Available.Count,
                BankSlipToTransferWainting = b.Waiting, BankSlipToTransferWaintingDetail = J.Brl(b.Waiting),
                HasToTransfer = b.ToTransfer > 0, HasToTransferOpacity = b.ToTransfer > 0 ? 1 : 0.5, IsEnableTransfer = b.ToTransfer > 0 && owner != null,
                AccountOwnerDefault = owner == null ? null : OwnerView(c)(owner), AccountBankOwnerBankSlipId = J.G(owner, "AccountBankOwnerBankSlipId"),
                Transfers = transfers, Errors = Array.Empty<string>()
            };
        });
        r.Get(Slip + "/balance-bank-slip-details-to-transfer", c => Balance(c).Available.Select(s => PaidView(c, s)).ToList());
        r.Get(Slip + "/balance-bank-slip-details-to-transfer-by-id", c =>
        {
            var t = c.Co.Find("BankSlipTransferToOwner", c.QG("BankSlipTransferToOwnerId")) ?? throw new ApiError("Transferência não encontrada", 404);
            return J.List(t, "BankSlips").Select(x => c.Co.Find("BankSlip", J.GN(x, "BankSlipId"))).Where(s => s != null).Select(s => PaidView(c, s)).ToList();
        });
        r.Get(Slip + "/transfer-balance-bank-slip", c =>
        {
            var owner = c.Co.Find("AccountBankOwnerBankSlip", c.QG("accountBankOwnerBankSlipId")) ?? throw new ApiError("Conta para resgate não encontrada", 404);
            var b = Balance(c);
            if (b.ToTransfer <= 0) throw new ApiError("Não há saldo disponível para resgate");
            var t = c.Co.Put("BankSlipTransferToOwner", J.Obj(new
            {
                DateTransfer = DateTime.Now, Value = b.ToTransfer, Tax = b.Tax, StatusTransferToOwner = 1, RequestType = 2,
                AccountBankOwnerBankSlipId = J.G(owner, "AccountBankOwnerBankSlipId"),
                Description = $"Resgate para {J.S(owner, "Name")} - ag. {J.S(owner, "NumberAgency")} cc. {J.S(owner, "Account")}-{J.S(owner, "DvAccount")}",
                BankSlips = b.Available.Select(s => new { BankSlipId = J.G(s, "BankSlipId") }).ToList()
            }));
            foreach (var s in b.Available) s["TransferId"] = J.S(t, "BankSlipTransferToOwnerId");
            return Routes.Done();
        });
        r.Get(Slip + "/generate-resume-transfer-to-owner", c =>
        {
            var t = c.Co.Find("BankSlipTransferToOwner", c.QG("bankSlipTransferToOwnerId")) ?? throw new ApiError("Transferência não encontrada", 404);
            var lines = new List<string> { J.S(t, "Description"), $"Data: {J.D(t, "DateTransfer"):dd/MM/yyyy HH:mm}", $"Valor: {J.Brl(J.M(t, "Value"))}", $"Tarifas: {J.Brl(J.M(t, "Tax"))}", "" };
            lines.AddRange(J.List(t, "BankSlips").Select(x => c.Co.Find("BankSlip", J.GN(x, "BankSlipId"))).Where(s => s != null)
                .Select(s => $"{J.S(s, "OurNumber")}-{J.S(s, "DVOurNumber")}  {J.Brl(J.M(s, "ValuePaid"))}  pago em {J.D(s, "DatePayment"):dd/MM/yyyy}"));
            var url = c.S.AddFile(c, "comprovante-resgate.pdf", Docs.Pdf("Comprovante de resgate", lines));
            if (c.QB("sendMail")) c.S.Mail(J.S(c.Co.Company, "Email"), "Comprovante de resgate", J.S(t, "Description"), url);
            return url;
        });

        #endregion

        #region Slip defaults and bank accounts

        const string inst = "/bank-slip-default-instructions/v2";
        r.Get(inst, c => c.Co.All("BankSlipDefaultInstructions").ToList());
        r.PostPut(inst, c =>
        {
            var b = c.BodyObj;
            if (string.IsNullOrWhiteSpace(J.S(b, "instruction"))) throw new ApiError("Informe a instrução");
            if (c.Http.Request.Method == "PUT" && c.Co.Find("BankSlipDefaultInstructions", J.GN(b, "bankSlipDefaultInstructionsId")) == null) throw new ApiError("Instrução não encontrada", 404);
            c.Co.Put("BankSlipDefaultInstructions", J.Obj(new { BankSlipDefaultInstructionsId = J.GN(b, "bankSlipDefaultInstructionsId"), Instruction = J.S(b, "instruction"), AllowDelete = true, Active = true }));
            return Routes.Done();
        });
        r.Delete(inst, c =>
        {
            var i = c.Co.Find("BankSlipDefaultInstructions", c.QG("bankSlipDefaultInstructionsId")) ?? throw new ApiError("Instrução não encontrada", 404);
            c.Co.Remove("BankSlipDefaultInstructions", J.S(i, "BankSlipDefaultInstructionsId"));
            return Routes.Done();
        });
        foreach (var (path, type) in new[] { ("/bank-slip-default-interest-fine-discount/v2", "BankSlipDefaultInterestFineDiscount"), ("/bank-slip-default-payment-notification/v2", "BankSlipDefaultPaymentNotification") })
        {
            r.Get(path, c => c.Co.All(type).First());
            r.Put(path, c =>
            {
                var b = c.BodyObj;
                if (new[] { "PercentInterest", "PercentMonth", "PercentDiscount", "DaysToProtest" }.Any(k => J.M(b, k) < 0)) throw new ApiError("Os valores não podem ser negativos");
                b[type + "Id"] = J.S(c.Co.All(type).First(), type + "Id");
                c.Co.Put(type, b);
                return Routes.Done();
            });
        }
        r.Get("/account-bank/v2", c => c.Co.All("AccountBank").ToList());
        const string owners = "/account-bank-owner-bank-slip/v2";
        r.Get(owners, c => c.Co.All("AccountBankOwnerBankSlip").Select(OwnerView(c)).ToList());
        r.Get(owners + "/resume", c => c.Co.All("AccountBankOwnerBankSlip").Where(a => J.B(a, "Active") || a["Active"] == null).Select(OwnerView(c)).ToList());
        r.PostPut(owners, c =>
        {
            var b = c.BodyObj;
            if (string.IsNullOrWhiteSpace(J.S(b, "Name"))) throw new ApiError("Informe o titular da conta");
            if (J.Digits(J.S(b, "Document")).Length is not (11 or 14)) throw new ApiError("CPF/CNPJ do titular inválido");
            if (!c.S.Data["Banks"].AsArray().Any(x => J.G(x, "BankId") == J.G(b, "BankId"))) throw new ApiError("Selecione o banco");
            if (string.IsNullOrWhiteSpace(J.S(b, "NumberAgency")) || string.IsNullOrWhiteSpace(J.S(b, "Account"))) throw new ApiError("Informe agência e conta");
            var saved = c.Co.Put("AccountBankOwnerBankSlip", b);
            if (J.B(saved, "IsDefault"))
                foreach (var other in c.Co.All("AccountBankOwnerBankSlip").Where(a => a != saved)) other["IsDefault"] = false;
            return Routes.Done();
        });

        #endregion

        #region Receivables

        const string ar = "/accounts-receivable/v2";
        r.Get(ar + "/bo/list-release", c =>
        {
            var (start, end, filter, client, receivedBy, type) = (c.QD("dateStart"), c.QD("dateEnd"), c.Q("filter"), c.QG("clientId"), c.QG("applicationUserReceivedId"), c.QI("typeReceivable", 0));
            var rows = c.Co.All("AccountsReceivableRelease").Select(a => InstallmentView(c.Co, a)).Where(v =>
                    J.In(J.D(v, "DateScheduled"), start, end) && (client == null || J.G(v, "ClientId") == client)
                    && (receivedBy == null || J.List(v, "Receipts").Any(x => J.G(x, "ApplicationUserId") == receivedBy))
                    && J.Has($"{J.S(v["Client"], "Name")} {J.S(v, "NumberDocument")}", filter)
                    && type switch { 1 => J.I(v, "StatusAccountPayableReceivable") is 1 or 2 or 5, 2 => J.M(v, "Balance") > 0, 3 => J.I(v, "StatusAccountPayableReceivable") == 6, _ => J.I(v, "StatusAccountPayableReceivable") != 6 })
                .ToList();
            if (c.QB("sendmail")) return Reports.MailReport(c, "Contas a receber", rows);
            var page = Routes.Page(c, J.Order(rows, c.Q("order"), c.Q("direction") ?? "ASC", "DateScheduled"), 15);
            var p = J.Obj(page);
            decimal Total(string k) => rows.Sum(v => J.M(v, k));
            var overdue = rows.Where(v => J.D(v, "DateScheduled").Date < DateTime.Today).Sum(v => J.M(v, "Balance"));
            p["data"] = J.Obj(new
            {
                Release = p["data"],
                Resume = new
                {
                    Quantity = rows.Count, Value = Total("Value"), ValueReceived = Total("ValueReceived"), Balance = Total("Balance"), ValueToReceive = Total("Balance"), ValueOverdue = overdue,
                    ValueDetail = J.Brl(Total("Value")), ValueReceivedDetail = J.Brl(Total("ValueReceived")), BalanceDetail = J.Brl(Total("Balance")), ValueOverdueDetail = J.Brl(overdue)
                }
            });
            return p;
        });
        r.Get(ar + "/list/detail/release", c => InstallmentView(c.Co, Installment(c, c.QG("accountsReceivableReleaseId"))));
        r.Get(ar + "/list/detail-client", c => Pendency(c, c.Co.Find("Client", c.QG("clientId")) ?? throw new ApiError("Cliente não encontrado", 404)));
        r.Post(ar + "/release", c =>
        {
            var b = c.BodyObj;
            if (!J.B(c.User, "AllowReceiveAccountsReceivable")) throw new ApiError("Usuário sem permissão para receber", 403);
            var a = Installment(c, J.GN(b, "AccountsReceivableReleaseId"));
            var value = J.M(b, "ValueReceived"); var balance = Open(a);
            if (J.I(a, "StatusAccountPayableReceivable") == 6) throw new ApiError("Conta excluída não pode ser recebida");
            if (value <= 0) throw new ApiError("Informe o valor recebido");
            if (value > balance) throw new ApiError($"Valor recebido maior que o saldo de {J.Brl(balance)}");
            var receipts = a["Receipts"] as JsonArray ?? (JsonArray)(a["Receipts"] = new JsonArray());
            receipts.Add(J.Obj(new { ReceiptId = Guid.NewGuid(), Value = value, DateReceived = J.T(b, "DateReceived") ?? DateTime.Now, FormPaymentId = J.GN(b, "FormPaymentId"), Description = J.S(b, "Description"), ApplicationUserId = c.UserId }));
            if (value < balance)
            {
                // A partial receipt carries the rest to a new installment due on the date the app asked for.
                a["ValueCarried"] = J.M(a, "ValueCarried") + balance - value;
                c.Co.Put("AccountsReceivableRelease", J.Obj(new
                {
                    AccountsReceivableReleaseId = Guid.NewGuid(), SaleId = J.G(a, "SaleId"), ClientId = J.G(a, "ClientId"), InstallmentsNumber = J.I(a, "InstallmentsNumber"),
                    Installments = J.I(a, "Installments"), DateScheduled = J.T(b, "DateScheduled") ?? J.D(a, "DateScheduled"), Value = balance - value, ValueReceived = 0m,
                    StatusAccountPayableReceivable = 3, NumberDocument = J.S(a, "NumberDocument"), AccountsReceivableReleaseOriginId = J.G(a, "AccountsReceivableReleaseId")
                }), false);
            }
            Recalculate(a);
            c.Co.Put("AccountsReceivableRelease", a);
            return Routes.Done();
        });
        r.Delete(ar + "/release", c =>
        {
            if (!J.B(c.User, "AllowEditAccountReleaseReceivable")) throw new ApiError("Usuário sem permissão para alterar recebimentos", 403);
            var a = Installment(c, c.QG("accountsReceivableReleaseId"));
            if (a["Receipts"] is not JsonArray receipts || receipts.Count == 0) throw new ApiError("Não há recebimento para excluir");
            var carried = c.Co.All("AccountsReceivableRelease").Where(x => J.G(x, "AccountsReceivableReleaseOriginId") == J.G(a, "AccountsReceivableReleaseId") && J.I(x, "StatusAccountPayableReceivable") != 6).ToList();
            if (carried.Any(x => J.List(x, "Receipts").Any())) throw new ApiError("Exclua antes o recebimento do saldo pendente");
            foreach (var x in carried) c.Co.Remove("AccountsReceivableRelease", J.S(x, "AccountsReceivableReleaseId"));
            a["ValueCarried"] = 0m;
            receipts.RemoveAt(receipts.Count - 1);
            Recalculate(a);
            c.Co.Put("AccountsReceivableRelease", a);
            return Routes.Done();
        });
        r.Delete(ar + "/release/delete-total", c =>
        {
            if (!J.B(c.User, "AllowEditAccountReleaseReceivable")) throw new ApiError("Usuário sem permissão para excluir contas", 403);
            var a = Installment(c, c.QG("accountsReceivableReleaseId"));
            a["StatusAccountPayableReceivable"] = 6;
            c.Co.Put("AccountsReceivableRelease", a);
            return Routes.Done();
        });
        Func<Ctx, object> receipt = c =>
        {
            var v = InstallmentView(c.Co, Installment(c, c.QG("accountsReceivableReleaseId")));
            var lines = new List<string> { $"Cliente: {J.S(v["Client"], "Name")}", $"Documento: {J.S(v, "NumberDocument")}", $"Vencimento: {J.D(v, "DateScheduled"):dd/MM/yyyy}", $"Valor: {J.Brl(J.M(v, "Value"))}" };
            lines.AddRange(J.List(v, "Receipts").Select(x => $"Recebido em {J.D(x, "DateReceived"):dd/MM/yyyy}: {J.Brl(J.M(x, "Value"))} {J.S(x, "Description")}"));
            lines.Add($"Saldo: {J.Brl(J.M(v, "Balance"))}");
            var url = c.S.AddFile(c, "recibo.pdf", Docs.Pdf($"Recibo - {J.S(c.Co.Company, "NameFantasy")}", lines));
            if (c.QB("sendmail")) Reports.MailClient(c, v["Client"] as JsonObject, "EmailSales", "Recibo de pagamento", url);
            return url;
        };
        r.Get(ar + "/print-receipt", receipt);
        r.Get(ar + "/print-receipt-send-mail", receipt);
        r.Get(ar + "/print-resume-send-mail", c =>
        {
            var client = c.Co.Find("Client", c.QG("clientId")) ?? throw new ApiError("Cliente não encontrado", 404);
            var open = c.Co.All("AccountsReceivableRelease").Where(a => J.G(a, "ClientId") == J.G(client, "ClientId") && Open(a) > 0)
                .Select(a => InstallmentView(c.Co, a)).OrderBy(v => J.D(v, "DateScheduled")).ToList();
            var lines = open.Select(v => $"{J.S(v, "NumberDocument")}  venc. {J.D(v, "DateScheduled"):dd/MM/yyyy}  saldo {J.Brl(J.M(v, "Balance"))}").Append($"Total em aberto: {J.Brl(open.Sum(v => J.M(v, "Balance")))}");
            var url = c.S.AddFile(c, "resumo-cliente.pdf", Docs.Pdf($"Resumo de pendencias - {J.S(client, "Name")}", lines));
            if (c.QB("sendMailToClient")) Reports.MailClient(c, client, "EmailSales", "Resumo de pendências", url);
            else c.S.Mail(J.S(c.User, "Email"), "Resumo de pendências", J.S(client, "Name"), url);
            return url;
        });
        r.Get(ar + "/dashboard", c =>
        {
            var month = new DateTime(c.QI("year", DateTime.Today.Year), Math.Clamp(c.QI("month", DateTime.Today.Month), 1, 12), 1);
            return MonthResume(c.Co, month);
        });
        r.Get(ar + "/dashboard-future", c => Enumerable.Range(1, 12).Select(i => MonthResume(c.Co, new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(i)))
            .Where(m => J.I(m, "Quantity") > 0).ToList());

        #endregion

        #region Expenses

        r.Get("/expense/v5/bo", c =>
        {
            var (start, end, filter) = (c.QD("dateStart"), c.QD("dateEnd"), c.Q("filter"));
            var rows = c.Co.All("Expense").Where(e => J.In(J.D(e, "ReleaseDate"), start, end)).Select(e => ExpenseView(c.Co, e))
                .Where(v => J.Has($"{J.S(v, "TypeExpense")} {J.S(v, "Details")}", filter)).ToList();
            var page = J.Obj(Routes.Page(c, J.Order(rows, c.Q("order"), c.Q("direction") ?? "DESC", "ReleaseDate"), 15));
            page["ValueMonth"] = rows.Sum(v => J.M(v, "Value"));
            return page;
        });
        r.PostPut("/expense/v5/bo", c =>
        {
            var b = c.BodyObj;
            if (J.M(b, "value") <= 0) throw new ApiError("Informe o valor da despesa");
            if (c.Co.Find("TypeExpense", J.GN(b, "typeExpenseId")) == null) throw new ApiError("Selecione o tipo de despesa");
            if (J.T(b, "releaseDate") == null) throw new ApiError("Informe a data da despesa");
            SaveExpense(c, b);
            return Routes.Done();
        });
        r.PostPut("/expense/v5", c => { foreach (var b in c.BodyList) SaveExpense(c, b); return Routes.Done(); });
        r.Delete("/expense/v5/bo", c =>
        {
            var e = c.Co.Find("Expense", c.QG("expenseId")) ?? throw new ApiError("Despesa não encontrada", 404);
            c.Co.Remove("Expense", J.S(e, "ExpenseId"));
            return Routes.Done();
        });

        #endregion
    }

    #region Bank slip rules

    private static JsonObject Find(Ctx c, Guid? id) => c.Co.Find("BankSlip", id) ?? throw new ApiError("Boleto não encontrado", 404);

    /// <summary>Payment status: Cancel 3, ManualPaid 6, Paid 1, Overdue 4, WaitingPay 2.</summary>
    public static int PayStatus(JsonObject s) =>
        J.T(s, "DateCancellation") != null ? 3 : J.B(s, "ManualPaid") ? 6 : J.B(s, "Paid") ? 1 : J.D(s, "DueDate").Date < DateTime.Today ? 4 : 2;

    /// <summary>Registers slips: checks plan, payer and value, gives each an our-number with its digit and, where the app
    /// sent none, the barcode and digitable line; a sale's new set replaces its earlier unpaid slips.</summary>
    public static void SaveSlips(Ctx c, IEnumerable<JsonObject> slips, JsonObject sale)
    {
        var list = slips.ToList();
        if (!list.Any()) throw new ApiError("Nenhum boleto enviado");
        if (!J.B(c.Co.Company, "EnableBankSlip") && !J.B(c.Co.Company, "LooseBankSlip")) throw new ApiError("Seu plano não permite a emissão de boletos");
        if (!J.B(c.User, "AllowGenereateBankSlip")) throw new ApiError("Usuário sem permissão para gerar boletos", 403);
        foreach (var s in list)
        {
            if (sale != null) { s["SaleId"] = J.S(sale, "SaleId"); s["ClientId"] ??= J.S(sale, "ClientId"); }
            var client = c.Co.Find("Client", J.GN(s, "ClientId")) ?? (c.Co.Find("Sale", J.GN(s, "SaleId")) is JsonObject sl ? c.Co.Find("Client", J.GN(sl, "ClientId")) : null)
                ?? throw new ApiError("Cliente do boleto não encontrado");
            s["ClientId"] = J.S(client, "ClientId");
            if (J.Digits(J.S(client, "CPFCNPJ")).Length is not (11 or 14)) throw new ApiError($"O cliente {J.S(client, "Name")} precisa de CPF/CNPJ válido para o boleto");
            if (J.M(s, "Value") <= 0) throw new ApiError("O valor do boleto deve ser maior que zero");
            if (J.M(s, "Value") > J.M(c.Co.Company, "MaxValueBankSlip")) throw new ApiError($"Valor do boleto acima do limite de {J.Brl(J.M(c.Co.Company, "MaxValueBankSlip"))}");
            if (J.T(s, "DueDate") == null) throw new ApiError("Informe o vencimento do boleto");
        }
        foreach (var group in list.GroupBy(s => J.S(s, "SaleId") ?? J.S(s, "LooseId")).Where(g => g.Key != null && g.Key != Guid.Empty.ToString()))
            foreach (var old in c.Co.All("BankSlip").Where(o => (J.S(o, "SaleId") == group.Key || J.S(o, "LooseId") == group.Key) && PayStatus(o) is 2 or 4
                         && !group.Any(n => J.G(n, "BankSlipId") == J.G(o, "BankSlipId"))).ToList())
            { old["DateCancellation"] = J.Now; old["ReasonCancellation"] = "Substituído por nova emissão"; }
        foreach (var s in list)
        {
            var old = c.Co.Find("BankSlip", J.GN(s, "BankSlipId"));
            var account = c.Co.Find("AccountBank", J.GN(s, "AccountBankId")) ?? c.Co.All("AccountBank").First();
            var ourNumber = J.S(old, "OurNumber") ?? J.Digits(J.S(s, "OurNumber"));
            if (string.IsNullOrEmpty(ourNumber) || c.Co.All("BankSlip").Any(o => J.S(o, "OurNumber") == ourNumber.PadLeft(11, '0') && J.G(o, "BankSlipId") != J.G(s, "BankSlipId")))
                ourNumber = (++c.Co.OurNumber).ToString();
            ourNumber = ourNumber.PadLeft(11, '0')[^11..];
            c.Co.OurNumber = Math.Max(c.Co.OurNumber, (int)Math.Min(int.MaxValue, long.Parse(ourNumber)));
            s["OurNumber"] = ourNumber;
            s["DVOurNumber"] = Febraban.OurNumberDigit(J.S(account, "TypeWallet"), ourNumber);
            s["AccountBankId"] = J.S(account, "AccountBankId");
            if (J.Digits(J.S(s, "Barcode")).Length != 44 || old != null && J.S(old, "OurNumber") != J.Digits(J.S(s, "OurNumber")).PadLeft(11, '0'))
            {
                var (barcode, line) = Febraban.Make(J.S(account, "CodeBank"), J.S(account, "NumberAgency"), J.S(account, "TypeWallet"), ourNumber, J.S(account, "Account"), J.D(s, "DueDate"), J.M(s, "Value"));
                s["Barcode"] = barcode; s["DigitableLine"] = line;
            }
            if (string.IsNullOrWhiteSpace(J.S(s, "NumberDocument"))) s["NumberDocument"] = $"{J.I(c.Co.Find("Sale", J.GN(s, "SaleId")), "Number")}/{J.I(s, "InstallmentsNumber")}";
            s["BankSlipStatus"] = J.B(s, "ManualGenerated") ? 5 : 1;
            c.Co.Put("BankSlip", s);
        }
    }

    /// <summary>The slip as the BankSlip model reads it.</summary>
    public static JsonObject SlipModel(CompanyData co, JsonObject s)
    {
        var v = (JsonObject)J.Clone(s);
        var account = co.Find("AccountBank", J.GN(s, "AccountBankId"));
        v["BankSlipStatus"] = J.T(s, "DateCancellation") != null ? 6 : J.I(s, "BankSlipStatus");
        v["BankSlipStatusPayment"] = PayStatus(s);
        v["OurNumberWithDV"] = $"{J.S(s, "OurNumber")}-{J.S(s, "DVOurNumber")}";
        v["CodeBank"] = J.S(account, "CodeBank"); v["BankName"] = J.S(account, "Bank"); v["AccountBank"] = J.Clone(account);
        v["ValuePay"] = J.M(s, "ValuePaid");
        v["Errors"] = new JsonArray();
        return v;
    }

    /// <summary>The slip as the history and detail screens read it (BankSlipView).</summary>
    public static JsonObject SlipView(Ctx c, JsonObject s)
    {
        var v = SlipModel(c.Co, s);
        var client = c.Co.Find("Client", J.GN(s, "ClientId"));
        var sale = c.Co.Find("Sale", J.GN(s, "SaleId"));
        var status = PayStatus(s);
        v["Client"] = J.S(client, "Name"); v["ClientName"] = J.S(client, "Name"); v["Document"] = J.S(client, "CPFCNPJ"); v["CellPhone"] = J.S(client, "CellPhone");
        v["Address"] = $"{J.S(client, "Street")}, {J.S(client, "Number")} - {J.S(client, "Neighborhood")}, {J.S(client, "CityName")}/{J.S(client, "StateInitials")}";
        v["IsPaid"] = status is 1 or 6;
        v["AllowManualPaid"] = status is 2 or 4 && J.B(c.User, "AllowManualPaidBankSlip");
        v["PermittedOptions"] = status != 3;
        v["SaleId"] = J.S(s, "SaleId") ?? J.S(s, "LooseId"); // a loose slip's group stands for its sale
        v["CreatedAtSale"] = J.S(sale, "CreatedAt") ?? J.S(s, "CreatedAt");
        v["ValueFinalSale"] = J.M(sale, "ValueFinalSaleWithDiscount");
        var due = J.D(s, "CreatedAt");
        v["Url"] = $"{c.Base}/clients/{J.Digits(J.S(c.Co.Company, "Document"))}/bankslip/{due:yyyy}/{J.Months[due.Month - 1][..3].ToUpperInvariant()}/{due:dd}/{J.S(s, "OurNumber")}-{J.S(s, "DVOurNumber")}.pdf";
        return v;
    }

    private static byte[] SlipPdf(CompanyData co, IEnumerable<JsonObject> views) =>
        Docs.Pdf($"Boletos - {J.S(co.Company, "NameFantasy")}", views.SelectMany(v => new[]
        {
            $"Beneficiario: {J.S(co.Company, "Name")} CNPJ {J.S(co.Company, "Document")}", $"Pagador: {J.S(v, "Client")} {J.S(v, "Document")}",
            $"Nosso numero: {J.S(v, "OurNumberWithDV")}  Documento: {J.S(v, "NumberDocument")}", $"Vencimento: {J.D(v, "DueDate"):dd/MM/yyyy}  Valor: {J.Brl(J.M(v, "Value"))}",
            $"Linha digitavel: {J.S(v, "DigitableLine")}", $"Codigo de barras: {J.S(v, "Barcode")}", J.S(v, "Instruction") ?? "", ""
        }));

    private static JsonObject AllPdf(Ctx c, IEnumerable<JsonObject> slips)
    {
        var views = slips.Where(s => J.T(s, "DateCancellation") == null).OrderBy(s => J.I(s, "InstallmentsNumber")).Select(s => SlipView(c, s)).ToList();
        if (!views.Any()) throw new ApiError("Nenhum boleto encontrado", 404);
        var v = views[0];
        v["UrlAll"] = c.S.AddFile(c, "boletos.pdf", SlipPdf(c.Co, views));
        return v;
    }

    /// <summary>A sale (or, for loose slips, a sale-shaped holder) with the slips to print.</summary>
    private static JsonObject PrintSale(Ctx c, IEnumerable<JsonObject> slips)
    {
        var list = slips.ToList();
        if (!list.Any()) throw new ApiError("Nenhum boleto encontrado", 404);
        var sale = c.Co.Find("Sale", J.GN(list[0], "SaleId")) is JsonObject s ? Commercial.SaleView(c.Co, s)
            : J.Obj(new { SaleId = J.G(list[0], "LooseId"), ClientId = J.G(list[0], "ClientId"), CreatedAt = J.D(list[0], "CreatedAt"), ValueFinalSale = list.Sum(x => J.M(x, "Value")), ValueFinalSaleWithDiscount = list.Sum(x => J.M(x, "Value")), Errors = Array.Empty<string>() });
        sale["Client"] ??= c.Co.Find("Client", J.GN(list[0], "ClientId")) is JsonObject cl ? Commercial.ClientView(cl) : null;
        var condition = c.Co.Find("PaymentCondition", J.GN(list[0], "PaymentConditionId")); // loose slips carry their condition
        sale["PaymentCondition"] ??= J.Clone(condition); sale["PaymentConditionName"] ??= J.S(condition, "Name");
        sale["Company"] = Accounts.CompanyView(c.Co);
        sale["BankSlip"] = new JsonArray(list.OrderBy(x => J.I(x, "InstallmentsNumber")).Select(x => (JsonNode)SlipModel(c.Co, x)).ToArray());
        sale["BankSlipDefaultInstructions"] ??= new JsonArray(c.Co.All("BankSlipDefaultInstructions").Select(J.Clone).ToArray());
        return sale;
    }

    public record BalanceInfo(List<JsonObject> Available, decimal ToTransfer, decimal Tax, decimal Waiting);

    /// <summary>Slips settled by the bank, less the per-slip fee, after the clearing days and not yet transferred.</summary>
    public static BalanceInfo Balance(Ctx c)
    {
        var fee = J.M(c.S.Data, "BankSlipFee"); var days = J.I(c.S.Data, "BankSlipClearingDays");
        var paid = c.Co.All("BankSlip").Where(s => PayStatus(s) == 1 && J.S(s, "TransferId") == null).ToList();
        var available = paid.Where(s => J.D(s, "DatePayment").AddDays(days) <= DateTime.Now).ToList();
        return new BalanceInfo(available, available.Sum(s => J.M(s, "ValuePaid") - fee), available.Count * fee,
            paid.Except(available).Sum(s => J.M(s, "ValuePaid") - fee));
    }

    private static JsonObject PaidView(Ctx c, JsonObject s)
    {
        var client = c.Co.Find("Client", J.GN(s, "ClientId"));
        var fee = J.M(c.S.Data, "BankSlipFee");
        return J.Obj(new
        {
            Name = J.S(client, "Name"), NameFantasy = J.S(client, "NameFantasy"), DueDate = J.D(s, "DueDate"), DueDateDetail = J.D(s, "DueDate").ToString("dd/MM/yyyy"),
            DatePayment = J.D(s, "DatePayment"), DatePaymentDetail = J.D(s, "DatePayment").ToString("dd/MM/yyyy"), ValuePaid = J.M(s, "ValuePaid"), ValuePaidDetail = J.Brl(J.M(s, "ValuePaid")),
            Tax = fee, TaxDetail = J.Brl(fee), ValueReceive = J.M(s, "ValuePaid") - fee, ValueReceiveDetail = J.Brl(J.M(s, "ValuePaid") - fee),
            OurNumber = $"{J.S(s, "OurNumber")}-{J.S(s, "DVOurNumber")}", Errors = Array.Empty<string>()
        });
    }

    private static JsonObject TransferView(JsonObject t)
    {
        var v = (JsonObject)J.Clone(t);
        v["DateTransferDetail"] = J.D(t, "DateTransfer").ToString("dd/MM/yyyy HH:mm"); v["ValueDetail"] = J.Brl(J.M(t, "Value"));
        v["StatusTransferToOwnerDescription"] = J.I(t, "StatusTransferToOwner") == 1 ? "Transferido" : "Aguardando confirmação";
        v["RequestTypeDescription"] = J.I(t, "RequestType") == 1 ? "Automático" : "Solicitado";
        return v;
    }

    private static Func<JsonObject, JsonObject> OwnerView(Ctx c) => a =>
    {
        var v = (JsonObject)J.Clone(a);
        var bank = c.S.Data["Banks"].AsArray().FirstOrDefault(x => J.G(x, "BankId") == J.G(a, "BankId"));
        v["Bank"] = J.S(bank, "Name");
        v["NameDetail"] = $"{J.S(a, "Name")} - {J.S(bank, "Name")} ag. {J.S(a, "NumberAgency")} cc. {J.S(a, "Account")}-{J.S(a, "DvAccount")}";
        return v;
    };

    #endregion

    #region Receivable rules

    public static IEnumerable<JsonObject> Installments(CompanyData co, Guid saleId) => co.All("AccountsReceivableRelease").Where(a => J.G(a, "SaleId") == saleId);

    private static JsonObject Installment(Ctx c, Guid? id) => c.Co.Find("AccountsReceivableRelease", id) ?? throw new ApiError("Conta a receber não encontrada", 404);

    /// <summary>Received value from the receipts; paid in full 1, partly 5, nothing yet 3 (a deleted one stays 6).</summary>
    private static void Recalculate(JsonObject a)
    {
        var receipts = J.List(a, "Receipts").ToList();
        var received = receipts.Sum(x => J.M(x, "Value"));
        a["ValueReceived"] = received;
        a["DateReceived"] = receipts.Any() ? J.S(receipts.Last(), "DateReceived") : null;
        if (J.I(a, "StatusAccountPayableReceivable") != 6) a["StatusAccountPayableReceivable"] = received >= J.M(a, "Value") ? 1 : received > 0 ? 5 : 3;
    }

    /// <summary>What is still to receive: the value less the receipts and the part carried to a new installment.</summary>
    private static decimal Open(JsonObject a) => J.I(a, "StatusAccountPayableReceivable") == 6 ? 0 : J.M(a, "Value") - J.M(a, "ValueReceived") - J.M(a, "ValueCarried");

    /// <summary>Whether the client has an installment past its date still to receive (the app's "pendency").</summary>
    public static bool Overdue(CompanyData co, Guid clientId) =>
        co.All("AccountsReceivableRelease").Any(a => J.G(a, "ClientId") == clientId && Open(a) > 0 && J.D(a, "DateScheduled").Date < DateTime.Today);

    private static readonly string[] StatusNames = { "Erro desconhecido", "Baixa total", "Baixa total com acrescimo", "Aguardando pagamento", "Cancelado", "Baixa parcial", "Excluído" };

    /// <summary>An installment as AccountsReceivable / AccountsReceivableRelease read it.</summary>
    public static JsonObject InstallmentView(CompanyData co, JsonObject a)
    {
        var v = (JsonObject)J.Clone(a);
        var sale = co.Find("Sale", J.GN(a, "SaleId"));
        var client = co.Find("Client", J.GN(a, "ClientId"));
        var balance = Open(a);
        v["AccountsReceivableId"] = J.S(a, "AccountsReceivableReleaseId");
        v["Client"] = client != null ? Commercial.ClientView(client) : null;
        v["Balance"] = balance; v["ValueToReceivel"] = balance;
        v["StatusAccountPayableReceivableDescrition"] = StatusNames[Math.Clamp(J.I(a, "StatusAccountPayableReceivable"), 0, 6)];
        v["DateSale"] = J.S(sale, "CreatedAt"); v["ValueFinalSaleWithDiscount"] = J.M(sale, "ValueFinalSaleWithDiscount");
        v["Salesman"] = Accounts.UserName(co, J.GN(sale, "ApplicationUserId"));
        v["FormPaymentId"] = J.S(J.List(a, "Receipts").LastOrDefault(), "FormPaymentId");
        v["Description"] = J.S(J.List(a, "Receipts").LastOrDefault(), "Description");
        v["Errors"] = new JsonArray();
        return v;
    }

    private static JsonObject Pendency(Ctx c, JsonObject client)
    {
        var id = J.G(client, "ClientId");
        var all = c.Co.All("AccountsReceivableRelease").Where(a => J.G(a, "ClientId") == id && J.I(a, "StatusAccountPayableReceivable") != 6).Select(a => InstallmentView(c.Co, a)).ToList();
        var late = all.Where(v => J.M(v, "Balance") > 0 && J.D(v, "DateScheduled").Date < DateTime.Today).ToList();
        // The popup lists sales (the first installment's view) each with its installments of the tab.
        List<JsonObject> Sales(IEnumerable<JsonObject> rows) => rows.GroupBy(v => J.S(v, "SaleId")).Select(g =>
        {
            var sale = (JsonObject)J.Clone(g.First());
            sale["AccountsReceivableRelease"] = new JsonArray(g.OrderBy(x => J.D(x, "DateScheduled")).Select(J.Clone).ToArray());
            return sale;
        }).ToList();
        return J.Obj(new
        {
            ClientId = id, Name = J.S(client, "Name"), Document = J.S(client, "CPFCNPJ"), PhoneNumber = J.S(client, "PhoneNumber"), CellPhone = J.S(client, "CellPhone"),
            Address = $"{J.S(client, "Street")}, {J.S(client, "Number")} - {J.S(client, "Neighborhood")}, {J.S(client, "CityName")}/{J.S(client, "StateInitials")}",
            PendencyValue = late.Sum(v => J.M(v, "Balance")), PendencyValueDetail = J.Brl(late.Sum(v => J.M(v, "Balance"))),
            AccountsReceivablePaid = Sales(all.Where(v => J.I(v, "StatusAccountPayableReceivable") is 1 or 2 or 5)),
            AccountsReceivablePendency = Sales(late),
            AccountsReceivableNext = Sales(all.Where(v => J.M(v, "Balance") > 0 && J.D(v, "DateScheduled").Date >= DateTime.Today)),
            BankSlip = c.Co.All("BankSlip").Where(s => J.G(s, "ClientId") == id && PayStatus(s) is 2 or 4).Select(s => SlipView(c, s)).ToList(),
            Errors = Array.Empty<string>()
        });
    }

    private static JsonObject MonthResume(CompanyData co, DateTime month)
    {
        var all = co.All("AccountsReceivableRelease").Where(a => J.I(a, "StatusAccountPayableReceivable") != 6).ToList();
        decimal Received(DateTime m) => all.SelectMany(a => J.List(a, "Receipts")).Where(x => J.D(x, "DateReceived") >= m && J.D(x, "DateReceived") < m.AddMonths(1)).Sum(x => J.M(x, "Value"));
        List<JsonObject> Due(DateTime m) => all.Where(a => Open(a) > 0 && J.D(a, "DateScheduled") >= m && J.D(a, "DateScheduled") < m.AddMonths(1)).ToList();
        var due = Due(month); var toReceive = due.Sum(Open);
        return J.Obj(new
        {
            Month = month.Month, Year = month.Year, MonthDetail = J.Months[month.Month - 1], Quantity = due.Count,
            ValueReceived = Received(month), ValueToReceive = toReceive, ValueToReceiveDetail = J.Brl(toReceive),
            ValueReceiveLastMonth = Received(month.AddMonths(-1)), ValueReceiveNextMonth = Due(month.AddMonths(1)).Sum(Open),
            Errors = Array.Empty<string>()
        });
    }

    #endregion

    private static void SaveExpense(Ctx c, JsonObject b)
    {
        var e = J.Obj(new
        {
            ExpenseId = J.GN(b, "ExpenseId"), TypeExpenseId = J.GN(b, "TypeExpenseId"), Details = J.S(b, "Details"), ReleaseDate = J.T(b, "ReleaseDate"),
            Value = J.M(b, "Value"), ApplicationUserId = J.GN(b, "ApplicationUserId") ?? c.UserId
        });
        c.Co.Put("Expense", e);
    }

    public static JsonObject ExpenseView(CompanyData co, JsonObject e)
    {
        var v = (JsonObject)J.Clone(e);
        v["TypeExpense"] = J.S(co.Find("TypeExpense", J.GN(e, "TypeExpenseId")), "Name");
        v["ApplicationUser"] = Accounts.UserName(co, J.GN(e, "ApplicationUserId"));
        v["Year"] = J.D(e, "ReleaseDate").Year; v["New"] = false; v["Errors"] = new JsonArray();
        return v;
    }
}
