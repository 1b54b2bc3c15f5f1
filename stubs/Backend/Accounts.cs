// Accounts: sign-in, guest sign-up, passwords, tokens, users (salesmen), company, accountant, subscription plans,
// postal code and CNPJ look-ups, and the online dashboard.
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Backend;

public static class Accounts
{
    private static readonly string[] Allow =
    {
        "AllowSendFiscalInvoice", "AllowGenereateBankSlip", "AllowAlterSaleAfterSended", "AllowReceiveAccountsReceivable", "AllowAccountsReceivable",
        "AllowManualPaidBankSlip", "AllowCancelBankSlip", "AllowDeleteSale", "AllowScheduled", "AllowEditAccountReleaseReceivable", "AllowDiscountSale", "AllowNFSe"
    };

    /// <summary>An administrator may do everything; a salesman keeps what was given, and may schedule and discount.</summary>
    public static void Permissions(JsonObject user, bool admin)
    {
        foreach (var a in Allow) user[a] = admin || J.B(user, a) || (user[a] == null && a is "AllowScheduled" or "AllowDiscountSale");
    }

    public static bool IsAdmin(Ctx c) => J.I(c.User, "Profile") is 0 or 360;

    public static JsonObject CompanyView(CompanyData co)
    {
        var c = (JsonObject)J.Clone(co.Company);
        c["AccessExpired"] = J.D(c, "DateExpireIn") < DateTime.Now;
        c["Errors"] = new JsonArray();
        return c;
    }

    /// <summary>The user as the app keeps it (ApplicationUser with its Company and, at sign-in, the token).</summary>
    public static JsonObject UserView(CompanyData co, JsonObject user, string token = null)
    {
        var u = (JsonObject)J.Clone(user);
        var full = $"{J.S(u, "FirstName")} {J.S(u, "LastName")}".Trim();
        u["FullName"] = full; u["NameDetail"] = full; u["SalesmanName"] = full; u["Login"] = J.S(u, "UserName");
        u["FiscalInvoiceSerieDefault"] = (J.S(u, "FiscalInvoiceSerie") ?? "1").PadLeft(3, '0'); // the key's 3-digit series
        u["Company"] = CompanyView(co);
        u["AccessToken"] = token;
        u["Errors"] = new JsonArray();
        return u;
    }

    public static JsonObject SalesmanView(JsonObject user)
    {
        var s = (JsonObject)J.Clone(user);
        s["SalesmanId"] = J.S(user, "ApplicationUserId");
        s["SalesmanName"] = $"{J.S(user, "FirstName")} {J.S(user, "LastName")}".Trim();
        return s;
    }

    public static string UserName(CompanyData co, Guid? id) => co.Find("ApplicationUser", id) is JsonObject u ? $"{J.S(u, "FirstName")} {J.S(u, "LastName")}".Trim() : "";

    private static string NewPassword() => Convert.ToHexString(RandomNumberGenerator.GetBytes(4)).ToLowerInvariant();

    public static void Map(Routes r)
    {
        const string auth = "/authentication/v6";

        r.Post(auth + "/login", c =>
        {
            var b = c.BodyObj;
            var email = J.S(b, "Email") ?? J.S(b, "UserName"); var password = J.S(b, "Password");
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password)) throw new ApiError("Informe o e-mail e a senha");
            var user = c.S.UserByEmail(email);
            if (user == null || c.S.Passwords[J.G(user, "ApplicationUserId")] != password) throw new ApiError("E-mail ou senha inválidos", 401);
            var co = c.S.Companies[J.G(user, "CompanyId")];
            user["LastLogin"] = J.Now;
            return UserView(co, user, c.S.NewToken(J.G(user, "ApplicationUserId")));
        }, anonymous: true);

        r.Post(auth + "/login-guest", c =>
        {
            var b = c.BodyObj;
            var name = J.S(b, "Name"); var email = J.S(b, "Email");
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(email) || !email.Contains('@')) throw new ApiError("Informe seu nome e um e-mail válido");
            var (co, user) = c.S.CreateAccount(null, name.Trim(), email.Trim(), J.Digits(J.S(b, "Phone")), J.S(b, "Password"),
                J.GN(b, "PlanSignarureId") ?? J.GN(b, "PlansSignatureId"), true, J.I(c.S.Data, "TrialDays"));
            c.S.Mail(email, "Bem-vindo", $"Seu período de teste vai até {J.D(co.Company, "DateExpireIn"):dd/MM/yyyy}.");
            return UserView(co, user, c.S.NewToken(J.G(user, "ApplicationUserId")));
        }, anonymous: true);

        Func<Ctx, object> remember = c =>
        {
            var email = c.Q("email") ?? J.S(c.Body, "Email");
            var user = c.S.UserByEmail(email) ?? throw new ApiError("E-mail não cadastrado", 404);
            var password = NewPassword();
            c.S.Passwords[J.G(user, "ApplicationUserId")] = password;
            c.S.Mail(J.S(user, "Email"), "Recuperação de senha", $"Sua nova senha é {password}");
            return Routes.Done();
        };
        r.Post(auth + "/remember-password", remember, anonymous: true);
        r.Get(auth + "/remember-password", remember, anonymous: true);

        Func<Ctx, object> updatePassword = c =>
        {
            var b = c.BodyObj;
            if (c.S.Passwords[c.UserId] != (J.S(b, "OldPassword") ?? "")) throw new ApiError("Senha atual incorreta");
            var pwd = J.S(b, "NewPassword") ?? "";
            if (pwd.Length < 6) throw new ApiError("A nova senha deve ter ao menos 6 caracteres");
            if (b["ConfirmPassword"] != null && J.S(b, "ConfirmPassword") != pwd) throw new ApiError("A confirmação não confere com a nova senha");
            c.S.Passwords[c.UserId] = pwd;
            return Routes.Done();
        };
        r.Put("/authentication/v5/update-password-mobile", updatePassword);
        r.Post("/authentication/v5/update-password-mobile", updatePassword);

        Func<Ctx, object> token = c => UserView(c.Co, c.User, c.S.NewToken(c.UserId));
        r.Post(auth + "/get-token", token); r.Get(auth + "/get-token", token);
        Func<Ctx, object> lastLogin = c => { c.User["LastLogin"] = J.Now; return Routes.Done(); };
        r.Post(auth + "/update-last-login", lastLogin); r.Put(auth + "/update-last-login", lastLogin); r.Get(auth + "/update-last-login", lastLogin);

        r.GetDelta(auth, c => UserView(c.Co, c.User));
        r.Get(auth + "/salesman", c => c.Co.All("ApplicationUser").Select(SalesmanView).ToList());

        r.Post(auth + "/create", c =>
        {
            if (!IsAdmin(c)) throw new ApiError("Somente o administrador pode cadastrar usuários", 403);
            var b = c.BodyObj;
            var email = J.S(b, "Email");
            if (string.IsNullOrWhiteSpace(J.S(b, "FirstName")) || string.IsNullOrWhiteSpace(email)) throw new ApiError("Informe o nome e o e-mail do usuário");
            if (c.S.UserByEmail(email) != null) throw new ApiError("E-mail já cadastrado");
            var user = c.Co.Put("ApplicationUser", (JsonObject)J.Clone(b), false);
            var admin = J.I(user, "Profile") == 0;
            user["IsAdmin"] = admin; user["IsSalesman"] = !admin; user["UserName"] = email;
            var password = NewPassword();
            c.S.Passwords[J.G(user, "ApplicationUserId")] = password;
            c.S.Mail(email, "Seu acesso", $"Seu usuário é {email} e sua senha é {password}");
            return Routes.Done();
        });
        r.Put(auth, c =>
        {
            var b = c.BodyObj;
            if (!IsAdmin(c) && J.G(b, "ApplicationUserId") != c.UserId) throw new ApiError("Somente o administrador pode alterar usuários", 403);
            if (c.Co.Find("ApplicationUser", J.GN(b, "ApplicationUserId")) == null) throw new ApiError("Usuário não encontrado", 404);
            b.Remove("UserName");
            var user = c.Co.Put("ApplicationUser", b);
            var admin = J.I(user, "Profile") == 0;
            user["IsAdmin"] = admin; user["IsSalesman"] = !admin;
            return Routes.Done();
        });
        r.Get(auth + "/send-new-password", c =>
        {
            var user = c.Co.Find("ApplicationUser", c.QG("applicationUserId")) ?? throw new ApiError("Usuário não encontrado", 404);
            var password = NewPassword();
            c.S.Passwords[J.G(user, "ApplicationUserId")] = password;
            c.S.Mail(J.S(user, "Email"), "Nova senha", $"Sua nova senha é {password}");
            return Routes.Done();
        });
        foreach (var (path, field) in new[] { ("/update-sequence-bank-slip", "BankSlipSequence"), ("/update-sequence-fiscal-invoice", "FiscalInvoiceSequence") })
            r.Put(auth + path, c => { c.User[field] = J.I(c.BodyObj, field); c.User["UpdatedAt"] = J.Now; return Routes.Done(); });

        #region Company and accountant

        // Access runs out with time, so a company whose expiry passed since the last sync has changed too.
        r.GetDelta("/company/v5", c => c.Since is DateTime since && J.D(c.Co.Company, "UpdatedAt") <= since
            && !(J.D(c.Co.Company, "DateExpireIn") is var end && end > since && end <= DateTime.Now) ? null : CompanyView(c.Co));
        r.Put("/company/v5", c =>
        {
            var json = c.Form?["Company"].ToString();
            var b = string.IsNullOrEmpty(json) ? c.BodyObj : JsonNode.Parse(json, J.Options).AsObject();
            var company = SaveCompany(c, b);
            if (c.Form?.Files.GetFile("Photo") is IFormFile photo)
            {
                using var ms = new MemoryStream(); photo.CopyTo(ms);
                var url = c.S.AddFile(c, photo.FileName ?? "logo.png", ms.ToArray(), photo.ContentType ?? "image/png", true);
                company["Photo"] = url; company["PhotoThumbnail"] = url; company["PhotoOrigin"] = url;
            }
            return CompanyView(c.Co);
        });
        r.Put("/company/v3", c => { SaveCompany(c, c.BodyObj); return Routes.Done(); });
        r.Post("/company/v3", c => { SaveCompany(c, c.BodyObj); return Routes.Done(); });

        r.Get("/accountant/v3/detail", c => c.Co.All("Accountant").FirstOrDefault() is JsonObject a ? a : J.Obj(new { AccountantId = Guid.NewGuid(), New = true, Errors = Array.Empty<string>() }));
        r.PostPut("/accountant/v3", c =>
        {
            var saved = new List<JsonObject>();
            foreach (var b in c.BodyList)
            {
                if (string.IsNullOrWhiteSpace(J.S(b, "Name")) || !(J.S(b, "Email") ?? "").Contains('@')) throw new ApiError("Informe o nome e um e-mail válido do contador");
                foreach (var other in c.Co.All("Accountant").Where(a => J.G(a, "AccountantId") != J.G(b, "AccountantId")).ToList()) c.Co.Remove("Accountant", J.S(other, "AccountantId"));
                saved.Add(c.Co.Put("Accountant", b));
            }
            return Routes.Done();
        });

        #endregion

        #region Plans (billing answers unpaid; BackendStore.MarkPaid is the only way to paid)

        r.Get("/plans-signature/v2", c => c.S.Plans().ToList(), anonymous: true);
        r.Get("/plans-signature/v2/resume", c => c.S.Plans().ToList(), anonymous: true);
        r.Post("/plans-signature/v2", c =>
        {
            var b = c.BodyObj;
            var plan = c.S.Plans().FirstOrDefault(p => J.G(p, "PlansSignatureId") == J.G(b, "PlansSignatureId")) ?? throw new ApiError("Plano não encontrado", 404);
            return Subscribe(c, plan, b);
        });
        r.Put("/plans-signature/v2/change-plan-type-payment", c =>
        {
            var b = c.BodyObj;
            var plan = c.S.Plans().FirstOrDefault(p => J.G(p, "PlansSignatureId") == J.G(c.Co.Company, "PlansSignatureId")) ?? c.S.Plans().First();
            var view = Subscribe(c, plan, b);
            c.Co.Company["CompanyTypePayment"] = J.I(b, "CompanyTypePayment"); c.Co.Company["UpdatedAt"] = J.Now;
            return view;
        });
        r.Get("/plans-signature/v2/cancel", c =>
        {
            if (!IsAdmin(c)) throw new ApiError("Somente o administrador pode cancelar o plano", 403);
            var view = c.Co.Signature ?? (JsonObject)J.Clone(c.S.Plans().First(p => J.G(p, "PlansSignatureId") == J.G(c.Co.Company, "PlansSignatureId")));
            view["StatusSignature"] = "Cancelamento solicitado. O acesso segue até " + J.D(c.Co.Company, "DateExpireIn").ToString("dd/MM/yyyy");
            c.Co.Signature = view; c.Co.Paid = false;
            foreach (var u in c.Co.All("ApplicationUser")) u["IsActive"] = false;
            return view;
        });
        r.Get("/coupon-discount/v2/valid-coupon", c =>
        {
            var coupon = c.S.Data["Coupons"].AsArray().OfType<JsonObject>().FirstOrDefault(k => string.Equals(J.S(k, "Code"), c.Q("code"), StringComparison.OrdinalIgnoreCase))
                ?? throw new ApiError("Cupom inválido ou expirado", 404);
            var plan = c.S.Plans().FirstOrDefault(p => J.G(p, "PlansSignatureId") == c.QG("plansSignatureId")) ?? throw new ApiError("Plano não encontrado", 404);
            var value = J.M(plan, "Value"); var discount = J.M(coupon, "Discount");
            var newValue = Math.Max(0, J.B(coupon, "IsPercentDiscount") ? Math.Round(value * (100 - discount) / 100, 2) : value - discount);
            var view = (JsonObject)J.Clone(coupon);
            view["ValuePlan"] = value; view["NewValueWithCouponDiscount"] = newValue;
            view["DiscountDetail"] = J.B(coupon, "IsPercentDiscount") ? $"{discount:0.##}% de desconto" : $"{J.Brl(discount)} de desconto";
            view["DiscountDetailPlan"] = $"De {J.Brl(value)} por {J.Brl(newValue)}";
            return view;
        });

        #endregion

        r.Get("/postal-code/v3", c => c.S.Data["PostalCodes"][J.Digits(c.Q("postalCode"))] is JsonObject p ? p : throw new ApiError("CEP não localizado", 404), anonymous: true);
        r.Get("/cnpj/v1", c => c.S.Data["CNPJ"][J.Digits(c.Q("document"))] is JsonObject p ? (JsonObject)J.Clone(p) : throw new ApiError("CNPJ não localizado", 404));
        r.Get("/dashboard/v4/app", Dashboard);
    }

    private static JsonObject SaveCompany(Ctx c, JsonObject b)
    {
        if (!IsAdmin(c)) throw new ApiError("Somente o administrador pode alterar a empresa", 403);
        if (b["Name"] != null && string.IsNullOrWhiteSpace(J.S(b, "Name"))) throw new ApiError("Informe a razão social");
        var doc = J.Digits(J.S(b, "Document"));
        if (doc.Length is not (0 or 11 or 14)) throw new ApiError("CPF/CNPJ inválido");
        if (doc.Length > 0) b["Document"] = doc;
        foreach (var k in new[] { "CompanyId", "Guest", "DateExpireIn", "AccessExpired", "PlansSignatureId", "LooseBankSlip", "LooseFiscalInvoice", "EnableBankSlip", "EnableFiscalInvoice", "EnableNFSe", "Photo", "PhotoOrigin" })
            b.Remove(k);
        if (J.B(b, "DeletePhoto")) { c.Co.Company["Photo"] = null; c.Co.Company["PhotoThumbnail"] = null; c.Co.Company["PhotoOrigin"] = null; }
        foreach (var (k, v) in b.ToList()) c.Co.Company[k] = v?.DeepClone();
        c.Co.Company["UpdatedAt"] = J.Now;
        return c.Co.Company;
    }

    /// <summary>The subscription payment. A bank slip is issued and stays unpaid; a card charge can't be made here, so it
    /// is refused; the loose plan waits for settled slips. Access follows DateExpireIn, which only MarkPaid extends.</summary>
    private static JsonObject Subscribe(Ctx c, JsonObject plan, JsonObject b)
    {
        var view = (JsonObject)J.Clone(plan);
        var value = J.M(plan, "Value");
        if (c.S.Data["Coupons"].AsArray().OfType<JsonObject>().FirstOrDefault(k => J.G(k, "CouponDiscountId") == J.G(b, "CouponDiscountId")) is JsonObject coupon)
            value = Math.Max(0, J.B(coupon, "IsPercentDiscount") ? Math.Round(value * (100 - J.M(coupon, "Discount")) / 100, 2) : value - J.M(coupon, "Discount"));
        view["CompanyTypePayment"] = J.I(b, "CompanyTypePayment");
        switch (J.I(b, "CompanyTypePayment"))
        {
            case 0:
                var doc = J.Digits(J.S(b, "Document"));
                if (doc.Length is not (11 or 14)) throw new ApiError("Informe um CPF ou CNPJ válido para o boleto");
                var acc = c.S.Data["SignatureAccount"];
                var ourNumber = (++c.S.SignatureOurNumber).ToString("00000000000");
                var due = DateTime.Today.AddDays(4);
                var (barcode, line) = Febraban.Make(J.S(acc, "CodeBank"), J.S(acc, "NumberAgency"), J.S(acc, "TypeWallet"), ourNumber, J.S(acc, "Account"), due, value);
                view["DigitableLine"] = line; view["Barcode"] = barcode; view["DueDateBankslip"] = J.Str(due); view["Document"] = doc;
                view["DueDateBankslipNewExpirationDetail"] = $"Vencimento em {due:dd/MM/yyyy}. O acesso é liberado após a compensação do pagamento";
                view["StatusSignature"] = "Aguardando pagamento do boleto";
                break;
            case 1:
                throw new ApiError("Pagamento não autorizado pela operadora do cartão");
            default:
                if (!J.B(plan, "LooseBankSlip")) throw new ApiError("A cobrança avulsa vale só para o plano de boletos avulsos");
                view["StatusSignature"] = "Cobrança avulsa: aguardando a liquidação de boletos";
                break;
        }
        view["Errors"] = new JsonArray();
        c.Co.Signature = view;
        return view;
    }

    private static JsonObject Dashboard(Ctx c)
    {
        var now = DateTime.Now; var today = now.Date;
        var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
        var sales = Commercial.Invoiced(c.Co).Select(s => (Date: J.D(s, "CreatedAt"), Value: J.M(s, "ValueFinalSaleWithDiscount"))).ToList();
        decimal Sum(DateTime from, DateTime to) => sales.Where(s => s.Date >= from && s.Date < to).Sum(s => s.Value);
        var d = J.Obj(new
        {
            DashboardViewOnlineViewId = c.Co.CompanyId,
            Client = c.Co.All("Client").Count(o => o["Active"] == null || J.B(o, "Active")),
            Product = c.Co.All("Product").Count(o => o["Active"] == null || J.B(o, "Active")),
            Sale = sales.Count(s => s.Date >= new DateTime(now.Year, now.Month, 1)),
            FiscalInvoice = c.Co.All("FiscalInvoice").Count(f => J.I(f, "FiscalInvoiceStatus") == 100 && J.D(f, "DateProtocol") >= new DateTime(now.Year, now.Month, 1)),
            NFSe = c.Co.All("NFSe").Count(f => J.I(f, "NFSeStatus") == 2 && J.D(f, "CreatedAt") >= new DateTime(now.Year, now.Month, 1)),
            BankSlip = c.Co.All("BankSlip").Count(b => J.T(b, "DateCancellation") == null && J.D(b, "CreatedAt") >= new DateTime(now.Year, now.Month, 1)),
            ScheduledToday = c.Co.All("Scheduled").Count(s => J.D(s, "DateScheduled").Date == today),
            NumberLastSale = c.Co.All("Sale").Select(s => J.I(s, "Number")).DefaultIfEmpty().Max(),
            Expense = c.Co.All("Expense").Where(e => J.D(e, "ReleaseDate") >= new DateTime(now.Year, now.Month, 1) && J.D(e, "ReleaseDate") < new DateTime(now.Year, now.Month, 1).AddMonths(1)).Sum(e => J.M(e, "Value")),
            QuantityStock = decimal.Truncate(c.Co.All("Product").Where(p => J.I(p, "TypeProduct") == 0).Sum(p => J.M(p, "QuantityStock"))),
            InvoiceCurrentDay = Sum(today, today.AddDays(1)),
            InvoiceCurrentWeek = Sum(monday, monday.AddDays(7)),
            InvoiceLastWeek = Sum(monday.AddDays(-7), monday),
            InvoiceCurrentMonth = Sum(new DateTime(now.Year, now.Month, 1), new DateTime(now.Year, now.Month, 1).AddMonths(1)),
            InvoiceCurrentYear = Sum(new DateTime(now.Year, 1, 1), new DateTime(now.Year + 1, 1, 1)),
            BalanceBankSlipDetail = J.Brl(Financial.Balance(c).ToTransfer),
            Success = true,
            Errors = Array.Empty<string>()
        });
        foreach (var (name, i) in new[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" }.Select((n, i) => (n, i)))
        {
            d["InvoiceCurrent" + name] = Sum(monday.AddDays(i), monday.AddDays(i + 1));
            d["InvoiceCurrentLast" + name] = Sum(monday.AddDays(i - 7), monday.AddDays(i - 6));
        }
        return d;
    }
}
