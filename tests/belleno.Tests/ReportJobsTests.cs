/*
 * Checks the report screens end to end against one company seeded once into the shared backend
 * store. Each test signs in through a fresh AppHarness, opens a report from the report list, and
 * asserts that expected labels appear on screen in order. Seed runs inside the store's Gate lock,
 * and the totals the tests expect are all derived from the records it writes. Mail checks read the
 * store's Outbox under the same lock, taking its count before an action and then looking only at
 * mails added after it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Backend;
using Xunit;

namespace belleno.Tests
{
    // The reports of the report list (MainPage "Relatórios" → ListReport) and their options, on a company of their own
    // whose sales, slips, expenses and invoices are put into the backend here: every figure below is worked out from them.
    public class ReportJobsTests
    {
        /// <summary>
        /// Credentials of the owner account that Seed creates; SignIn uses the same pair, so
        /// changing one means changing both.
        /// </summary>
        const string Email = "relatorios@example.com", Password = "relat123";
        /// <summary>
        /// Static fields initialise in textual order, so Today is set before the month offsets use
        /// it. Every seeded date and every expected date is relative to the day of the run.
        /// </summary>
        static readonly DateTime Today = DateTime.Today, LastMonth = Today.AddMonths(-1), TwoMonthsAgo = Today.AddMonths(-2), ThreeMonthsAgo = Today.AddMonths(-3);
        /// <summary>
        /// Lazy with the default mode runs Seed at most once per process, even when several tests
        /// reach Company.Value at the same time. Every test therefore sees the same company and the
        /// same records.
        /// </summary>
        static readonly Lazy<CompanyData> Company = new Lazy<CompanyData>(Seed);

        // Today: sale 1 (Rosa) 2 x Arroz 25,00 = 50,00 (cost 30,00, commission 4% 2,00) to Armazém Central, paid in cash;
        // sale 2 (Caio) 1 x Arroz + 2 x Feijão 8,00 = 41,00 (cost 25,00, commission 1,00) to Bazar Estrela by PIX.
        // Last month: 1 x Feijão = 8,00 to Armazém Central. Two months ago: 1 x Arroz given for 0,00 (cost 15,00).
        // Three months ago: 1 x Arroz 25,00 and 1 x Feijão given free = 25,00 (cost 20,00) to Armazém Central.
        static CompanyData Seed()
        {
            // Mails and LastMail lock the same Gate, so they never read the store while it is half
            // seeded.
            var store = AppHarness.Store;
            lock (store.Gate)
            {
                // Creates the company and its owner, Rosa Prado, who is the user the tests sign in
                // as and the salesman of sales 1, 3 and 5.
                var (co, owner) = store.CreateAccount(new JsonObject { ["Name"] = "Empório Relatórios LTDA", ["NameFantasy"] = "Empório Relatórios" }, "Rosa Prado", Email, "81987650000", Password,
                    Guid.Parse("6f1c8a52-2f6b-4b0e-9a55-0c1d2e3f4a01"), false, 30);
                // Caio is a second salesman, which is why the commission and daily invoicing
                // reports show two rows.
                var caio = co.Put("ApplicationUser", J.Obj(new { Email = "caio@relatorios.example", FirstName = "Caio", LastName = "Souza", NickName = "Caio", IsActive = true, IsAdmin = false, IsSalesman = true, Profile = 1 }));
                Accounts.Permissions(caio, false);
                // Reads the record's key field, formed by appending "Id" to the type, e.g.
                // "Client" gives "ClientId".
                string Id(JsonObject o, string type) => J.S(o, type + "Id");
                // First throws when nothing matches, so the seed relies on the company already
                // holding records named "Venda", "Dinheiro", "PIX", "Aluguel" and "Combustível".
                string Named(string type, string name) => Id(co.All(type).First(o => J.S(o, "Name") == name), type);
                string Date(DateTime d) => J.Str(d);
                var unit = Id(co.All("TypeUnit").First(t => J.S(t, "Initials") == "UN"), "TypeUnit");

                // Armazém Central's CNPJ appears formatted as 11.222.333/0001-81 in the commission
                // detail.
                var armazem = Id(co.Put("Client", J.Obj(new { Name = "Armazém Central", CPFCNPJ = "11222333000181", CityName = "Recife", StateInitials = "PE", Active = true })), "Client");
                // The birth date falls in the current month on day 10, a day every month has. That
                // makes Bazar Estrela the only client in "Aniversariantes do mês".
                var bazar = Id(co.Put("Client", J.Obj(new { Name = "Bazar Estrela", CPFCNPJ = "52998224725", CellPhone = "84988887777", CityName = "Natal", StateInitials = "RN", BirthDate = Date(new DateTime(1985, Today.Month, 10)), Active = true })), "Client");
                // Casa Norte never buys anything, so it is the one client in "Clientes sem venda".
                co.Put("Client", J.Obj(new { Name = "Casa Norte", CPFCNPJ = "39053344705", CityName = "Belém", StateInitials = "PA", Active = true }));
                // Arroz carries a 4% commission and a cost of 15,00. Two sold at 25,00 gives 50,00
                // with 2,00 commission and 30,00 cost.
                var arroz = Id(co.Put("Product", J.Obj(new { Name = "Arroz 5 kg", Price = 25m, PurchasePrice = 15m, QuantityStock = 10, PercentPaymentCommission = 4, NCM = "10063021", TypeProduct = 0, TypeUnitId = unit, Active = true })), "Product");
                var feijao = Id(co.Put("Product", J.Obj(new { Name = "Feijão 1 kg", Price = 8m, PurchasePrice = 5m, QuantityStock = 20, PercentPaymentCommission = 0, TypeProduct = 0, TypeUnitId = unit, Active = true })), "Product");
                // Óleo is never sold. Stock value is 10×15 + 20×5 + 5×4 = 270,00, and estimated
                // sale value is 10×25 + 20×8 + 5×7 = 445,00.
                co.Put("Product", J.Obj(new { Name = "Óleo 900 ml", Price = 7m, PurchasePrice = 4m, QuantityStock = 5, TypeProduct = 0, TypeUnitId = unit, Active = true }));

                // Final value is the sum of quantity × price, e.g. sale 2 is 1×25 + 2×8 = 41,00.
                // Each sale gets one payment form, and each item's discounted price is its line
                // total.
                string Sale(int number, string client, string user, DateTime at, string form, params (string Product, int Quantity, decimal Price)[] items) => Id(co.Put("Sale", J.Obj(new
                {
                    Number = number, ClientId = client, ApplicationUserId = user, TypeSaleId = Named("TypeSale", "Venda"), CreatedAt = Date(at),
                    ValueFinalSaleWithDiscount = items.Sum(i => i.Quantity * i.Price), SaleFormPayment = new[] { new { FormPaymentId = Named("FormPayment", form) } },
                    SaleItem = items.Select(i => new { ProductId = i.Product, Quantity = i.Quantity, PriceSold = i.Price, PriceSoldWithDiscount = i.Quantity * i.Price }).ToArray()
                })), "Sale");
                var rosa = Id(owner, "ApplicationUser");
                // Sale 1 and sale 2 are today's sales, the only ones inside the current day and
                // month.
                var sale1 = Sale(1, armazem, rosa, Today.AddHours(8), "Dinheiro", (arroz, 2, 25m));
                var sale2 = Sale(2, bazar, Id(caio, "ApplicationUser"), Today.AddHours(9), "PIX", (arroz, 1, 25m), (feijao, 2, 8m));
                // Day 15 and day 10 exist in every month, so these dates are always valid. Sale 3
                // is the only sale last month.
                Sale(3, armazem, rosa, new DateTime(LastMonth.Year, LastMonth.Month, 15, 10, 0, 0), "Dinheiro", (feijao, 1, 8m));
                // Selling at 0,00 gives a final value of 0 against a cost of 15,00, which the
                // margin report shows as -15,00 with 0,00 %.
                Sale(4, bazar, Id(caio, "ApplicationUser"), new DateTime(TwoMonthsAgo.Year, TwoMonthsAgo.Month, 10, 10, 0, 0), "Dinheiro", (arroz, 1, 0m));
                // The free Feijão costs 5,00 and earns 0. Sale 5 totals 25,00 with 20,00 cost and
                // 5,00 profit.
                Sale(5, armazem, rosa, new DateTime(ThreeMonthsAgo.Year, ThreeMonthsAgo.Month, 10, 10, 0, 0), "Dinheiro", (arroz, 1, 25m), (feijao, 1, 0m));

                // Slips: waiting (due today), overdue (due yesterday), settled by hand, paid at the bank today.
                JsonObject Slip(string ourNumber, string sale, string client, decimal value, DateTime due) => co.Put("BankSlip", J.Obj(new
                {
                    SaleId = sale, ClientId = client, OurNumber = ourNumber, DVOurNumber = "0", Value = value, DueDate = Date(due), InstallmentsNumber = 1, Installments = 1, BankSlipStatus = 1
                }));
                // Slip 901 is due today and still waiting, so "Boletos a vencer" shows 49,00.
                Slip("00000000901", sale2, bazar, 49m, Today);
                // Slip 902 fell due yesterday, so "Boletos vencidos" shows it as "Venc.".
                Slip("00000000902", sale1, armazem, 50m, Today.AddDays(-1));
                var manual = Slip("00000000903", sale1, armazem, 20m, Today.AddDays(3));
                // Marks slip 903 as paid by hand for 20,00 today. Its due date, three days ahead,
                // keeps it out of the -2..0 day range of the slip filter test.
                manual["ManualPaid"] = true; manual["ValuePaid"] = 20m; manual["DatePayment"] = Date(Today);
                // Slip 904 is paid today through the store, so it shows as "Pago" among the day's
                // returns along with 903 (30 + 20 = 50,00). Over days -2..0, slips 904, 901 and
                // 902 sum to 30 + 49 + 50 = 129,00.
                store.PayBankSlip(co.CompanyId, Guid.Parse(Id(Slip("00000000904", sale2, bazar, 30m, Today.AddDays(-2)), "BankSlip")), 30m, Today.AddHours(7));

                // The two expenses total 1.200,00 + 150,50 = 1.350,50, under two expense types.
                co.Put("Expense", J.Obj(new { TypeExpenseId = Named("TypeExpense", "Aluguel"), Details = "Aluguel da loja", ReleaseDate = Date(Today), Value = 1200m }));
                co.Put("Expense", J.Obj(new { TypeExpenseId = Named("TypeExpense", "Combustível"), Details = "Gasolina da entrega", ReleaseDate = Date(Today), Value = 150.50m }));

                // Invoice 12 has status 100, and the NF-e report total of R$ 50,00 equals sale 1
                // only.
                co.Put("FiscalInvoice", J.Obj(new { SaleId = sale1, Number = 12, Serie = "1", FiscalInvoiceStatus = 100, MessageResult = "Autorizado o uso da NF-e", DateProtocol = Date(Today.AddHours(8)), KeyAccess = new string('2', 44) }));
                // Invoice 13 carries a rejection message, which the alert popup shows when the
                // invoice is tapped.
                co.Put("FiscalInvoice", J.Obj(new { SaleId = sale2, Number = 13, Serie = "1", FiscalInvoiceStatus = 95, MessageResult = "Rejeição: produto Feijão 1 kg sem NCM válido" }));
                // The accountant's address receives the mail of the month's invoices.
                co.Put("Accountant", J.Obj(new { Name = "Escritório Contábil", Email = "contador@relatorios.example" }));
                return co;
            }
        }

        static AppHarness SignIn()
        {
            // Forces the one-time seed before signing in, since the account must exist before the
            // sign-in can succeed.
            _ = Company.Value;
            var app = new AppHarness();
            app.SignIn(Email, Password);
            return app;
        }

        // Opens a report from the report list and waits for the text it shows once loaded.
        static string Open(AppHarness app, string report, string shows)
        {
            // Each call starts from the menu entry, so it can be used right after sign-in.
            app.Phone.Tap("Relatórios");
            app.Phone.WaitFor("== ListReport");
            app.Phone.Tap(report);
            // The returned screen text is taken after the marker text shows, so callers can assert
            // on a loaded report.
            return app.Phone.WaitFor(shows);
        }

        // Every text appears, each after the one before it (quoted as the screen shows a label).
        static void Shows(string screen, params string[] texts)
        {
            // Position from which the next text is searched; texts must appear in the order given.
            var at = 0;
            foreach (var text in texts)
            {
                // Texts starting with "<" are searched as they are, and all others only as whole
                // quoted labels. For example "3" matches the label "3" but not "35". A text given
                // twice, such as "50,00", must appear twice.
                var next = screen.IndexOf(text.StartsWith("<") ? text : $"\"{text}\"", at, StringComparison.Ordinal);
                Assert.True(next >= 0, $"\"{text}\" not found after position {at} in:\n{screen}");
                // Moves the start past the opening quote of the match, so the next text cannot
                // match the same label again.
                at = next + text.Length;
            }
        }

        /// <summary>
        /// Skipping the first `before` mails limits the search to mails sent after the action. Of
        /// those, the last one to the address is returned, or null.
        /// </summary>
        static JsonObject LastMail(string to, int before) { lock (AppHarness.Store.Gate) return AppHarness.Store.Outbox.Skip(before).LastOrDefault(m => J.S(m, "To") == to); }

        /// <summary>
        /// Read before an action and passed to LastMail, so mails from earlier tests are ignored.
        /// </summary>
        static int Mails { get { lock (AppHarness.Store.Gate) return AppHarness.Store.Outbox.Count; } }

        /// <summary>
        /// pt-BR month names are lower case, so they are title-cased to match the picker labels,
        /// e.g. "março" becomes "Março".
        /// </summary>
        static string Month(DateTime d) => CultureInfo.GetCultureInfo("pt-BR").TextInfo.ToTitleCase(CultureInfo.GetCultureInfo("pt-BR").DateTimeFormat.GetMonthName(d.Month));

        /// <summary>
        /// The first argument names the report and the rest must show in order, with the last one
        /// doubling as the loaded marker. Margins: Armazém (50 − 30) / 50 = 40,00 %, Bazar 16 / 41
        /// = 39,02 %, all 36 / 91 = 39,56 %. Caio's commission is 1 / 41 = 2,44 %. "Produtos menos
        /// vendidos" ranks from 30º downward.
        /// </summary>
        [Theory]
        [InlineData("Clientes", "Armazém Central", "Recife - PE", "Bazar Estrela", "Casa Norte", "Total de clientes", "3")]
        [InlineData("Aniversariantes do mês", "Bazar Estrela", "Aniversário", "Natal - RN", "Total de clientes", "1")]
        [InlineData("Top 30 clientes", "| 1º", "Armazém Central", "50,00", "| 2º", "Bazar Estrela", "41,00", "Total faturado top 30 clientes", "R$ 91,00")]
        [InlineData("Clientes sem venda", "| 1º", "Casa Norte", "0,00", "Total clientes sem venda", "1")]
        [InlineData("Top 30 produtos mais vendidos", "| 1º", "Arroz 5 kg", "3", "| 2º", "Feijão 1 kg", "2", "Total de produtos vendidos", "5")]
        [InlineData("Produtos menos vendidos", "| 30º", "Óleo 900 ml", "0", "| 29º", "Feijão 1 kg", "2", "| 28º", "Arroz 5 kg", "3", "Total de produtos vendidos", "5")]
        [InlineData("Produtos sem venda", "| 1º", "Óleo 900 ml", "Total de produtos sem venda", "1")]
        [InlineData("Faturamento do dia", "Rosa Prado", "R$ 50,00", "Caio Souza", "R$ 41,00", "Dinheiro", "R$ 50,00", "PIX", "R$ 41,00",
            "Armazém Central", "50,00", "30,00", "20,00", "40,00", "Bazar Estrela", "41,00", "25,00", "16,00", "39,02",
            "Vendas", "91,00", "Custo", "55,00", "Lucro", "36,00", "Margem %", "39,56")]
        [InlineData("Comissão de vendas", "Rosa Prado", "1", "50,00", "2,00", "4,00 %", "Caio Souza", "1", "41,00", "1,00", "2,44 %",
            "Vendedores", "2", "Vendas", "2", "Faturado", "91,00", "Comissão", "3,00")]
        [InlineData("Margem de lucro bruto", "Armazém Central", "50,00", "30,00", "20,00", "40,00", "Bazar Estrela", "41,00", "25,00", "16,00", "39,02",
            "Vendas", "R$ 91,00", "Custo", "55,00", "Lucro", "36,00", "Margem %", "39,56")]
        [InlineData("Despesas", "Aluguel", "1.200,00", "Aluguel da loja", "Combustível", "150,50", "Gasolina da entrega", "Total despesas", "R$ 1.350,50", "Tipo de despesas", "2")]
        [InlineData("NF-e", "Nº 12 - Armazém Central", "50,00", "Nº 13 - Bazar Estrela", "41,00", "R$ 50,00")]
        [InlineData("Boletos a vencer", "Bazar Estrela", "00000000901", "Aguard. pgto", "49,00", "Valor", "R$ 49,00", "Quantidade", "1")]
        [InlineData("Boletos vencidos", "Armazém Central", "00000000902", "Venc.", "50,00", "Valor", "R$ 50,00", "Quantidade", "1")]
        [InlineData("Boletos baixados manualmente", "Armazém Central", "00000000903", "Bx man.", "20,00", "Valor", "R$ 20,00", "Quantidade", "1")]
        [InlineData("Boletos retornos do dia", "Bazar Estrela", "00000000904", "Pago", "30,00", "Armazém Central", "00000000903", "Bx man.", "20,00", "Valor", "R$ 50,00", "Quantidade", "2")]
        public void ReportShowsTheRowsAndTotalsOfWhatWasSold(string report, params string[] shows)
        {
            using var app = SignIn();

            // Waits for the last expected text, then checks the whole list against that screen.
            Shows(Open(app, report, shows.Last()), shows);
        }

        /// <summary>
        /// Last month holds only sale 3: Armazém 8,00, one Feijão sold, Bazar and Casa Norte
        /// without sales, and Arroz and Óleo unsold.
        /// </summary>
        [Theory]
        [InlineData("Top 30 clientes", "Armazém Central", "8,00", "R$ 8,00")]
        [InlineData("Clientes sem venda", "Casa Norte", "Bazar Estrela", "2")]
        [InlineData("Top 30 produtos mais vendidos", "Feijão 1 kg", "1", "1")]
        [InlineData("Produtos sem venda", "Arroz 5 kg", "Óleo 900 ml", "2")]
        public void MonthAndYearPickersChooseThePeriod(string report, params string[] shows)
        {
            using var app = SignIn();
            // The month label must be on screen before it can be tapped.
            Open(app, report, "LabelSelectMonth");

            app.Phone.Tap("LabelSelectMonth");
            app.Phone.Tap(Month(LastMonth));
            app.Phone.Tap("LabelSelectYear");
            app.Phone.Tap(LastMonth.Year.ToString());

            // The chosen month and year must appear ahead of the rows they filter.
            Shows(app.Phone.Screen(), new[] { Month(LastMonth), LastMonth.Year.ToString() }.Concat(shows).ToArray());
        }

        [Fact]
        public void ClientsNotSaleShowTheLastOrderAndOrderCountOfEach()
        {
            using var app = SignIn();
            Open(app, "Clientes sem venda", "LabelSelectMonth");

            app.Phone.Tap("LabelSelectMonth");
            app.Phone.Tap(Month(LastMonth));
            app.Phone.Tap("LabelSelectYear");
            app.Phone.Tap(LastMonth.Year.ToString());

            // Bazar's last order is sale 2 today, and it has two orders in all, sales 2 and 4,
            // even though it bought nothing last month.
            Shows(app.Phone.Screen(), "Bazar Estrela", $"Ultimo pedido {Today.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)} | Quantidade de pedidos 2");
        }

        [Fact]
        public void StockListsByQuantityAndOrdenarReversesIt()
        {
            using var app = SignIn();

            // Rows come by quantity, largest first. Feijão's 100,00 is 20×5 at cost and 160,00 is
            // 20×8 at sale price.
            Shows(Open(app, "Estoque", "R$ 445,00"), "Feijão 1 kg", "20", "100,00", "160,00", "Arroz 5 kg", "10", "Óleo 900 ml", "5",
                "Em estoque", "35", "Valor estoque", "R$ 270,00", "Valor venda estimado", "R$ 445,00");
            // Reverses the order, so the smallest quantity, Óleo's 5, comes first.
            app.Phone.Tap("Ordenar");
            Shows(app.Phone.Screen(), "Óleo 900 ml", "Arroz 5 kg", "Feijão 1 kg");
        }

        [Fact]
        public void ProductsListAndTheDetailOfOne()
        {
            using var app = SignIn();
            Shows(Open(app, "Produtos", "Total de produtos sem venda"), "| 1º", "Arroz 5 kg", "10", "| 2º", "Feijão 1 kg", "20", "| 3º", "Óleo 900 ml", "5", "Total de produtos sem venda", "3");

            app.Phone.Tap("Arroz 5 kg");

            // The detail shows the values seeded for Arroz, including its NCM.
            Shows(app.Phone.WaitFor("== PopUpProductDetail"), "Arroz 5 kg", "Preço de venda", "25,00", "Preço de compra", "15,00", "Quantidade em estoque", "10", "NCM 10063021");
        }

        [Fact]
        public void InvoicingFiltersThePeriodAndOpensTheMarginOfASale()
        {
            using var app = SignIn();
            Open(app, "Faturamento", "Margem %");

            app.Phone.Tap("ImageFilter");
            // Days 1 to 28 fit inside any month and cover day 15, so only sale 3 falls in the
            // range: 8,00 − 5,00 = 3,00, or 37,50 %.
            app.Phone.Type("DatePickerStart", new DateTime(LastMonth.Year, LastMonth.Month, 1).ToString("yyyy-MM-dd"));
            app.Phone.Type("DatePickerEnd", new DateTime(LastMonth.Year, LastMonth.Month, 28).ToString("yyyy-MM-dd"));
            app.Phone.Tap("Filtrar");

            var screen = app.Phone.WaitFor("\"8,00\"");
            Shows(screen, "Rosa Prado", "R$ 8,00", "Armazém Central", "8,00", "5,00", "3,00", "37,50", "Vendas", "8,00");
            // Bazar's sales are today and two months ago, both outside the range.
            Assert.DoesNotContain("Bazar Estrela", screen);
            app.Phone.Tap("Armazém Central");
            Shows(app.Phone.WaitFor("== PopUpProfitMarginDetail"), "Armazém Central", "Valor", "8,00", "Custo", "5,00", "Lucro bruto", "3,00 (37,50 %)", "Feijão 1 kg", "8,00", "5,00", "3,00", "37,50");
        }

        // An item given free in a sale has no margin percentage: the sale's margin shows 0 for it.
        [Fact]
        public void InvoicingOpensTheMarginOfASaleWithAFreeItem()
        {
            using var app = SignIn();
            var start = new DateTime(ThreeMonthsAgo.Year, ThreeMonthsAgo.Month, 1);
            Open(app, "Faturamento", "Margem %");
            app.Phone.Tap("ImageFilter");
            app.Phone.Type("DatePickerStart", start.ToString("yyyy-MM-dd"));
            // Day 1 plus 27 days gives the 1st to the 28th, which covers sale 5 on day 10. Its
            // profit, 5,00, marks the filtered screen as loaded.
            app.Phone.Type("DatePickerEnd", start.AddDays(27).ToString("yyyy-MM-dd"));
            app.Phone.Tap("Filtrar");
            app.Phone.WaitFor("\"5,00\"");

            app.Phone.Tap("Armazém Central");
            // Arroz earns 25 − 15 = 10,00 (40,00 %). The free Feijão shows 0,00 sold, 5,00 cost,
            // -5,00 profit and 0,00 %.
            Shows(app.Phone.WaitFor("== PopUpProfitMarginDetail"), "Arroz 5 kg", "25,00", "15,00", "10,00", "40,00", "Feijão 1 kg", "0,00", "5,00", "-5,00", "0,00");
        }

        [Fact]
        public void CommissionOfASalesmanItsSaleAndTheMailToHim()
        {
            using var app = SignIn();
            Open(app, "Comissão de vendas", "Vendedores");

            app.Phone.Tap("Rosa Prado");
            // Rosa's only sale in range is sale 1: 50,00 with 2,00 commission.
            Shows(app.Phone.WaitFor("Armazém Central"), "Rosa Prado", "11.222.333/0001-81", "50,00", "2,00");
            app.Phone.Tap("Armazém Central");
            Shows(app.Phone.WaitFor("== PopUpCommissionSalesDetail"), "Armazém Central", "50,00", "Arroz 5 kg", "Quantidade", "2", "50,00", "2,00");
            app.Phone.Tap(@"\uE5CD");
            // Counted before sending so LastMail finds only the commission mail.
            var before = Mails;
            app.Phone.Tap("Enviar para vendedor");

            Assert.Contains("E-mail enviado para Rosa Prado", app.Phone.WaitFor("E-mail enviado"));
            // The mail goes to Rosa's own address and its body is her 2,00 total.
            Assert.Equal("Total: R$ 2,00", J.S(LastMail(Email, before), "Body"));
        }

        [Fact]
        public void ProfitMarginFollowsThePeriodAndOpensTheMarginOfASale()
        {
            using var app = SignIn();
            Open(app, "Margem de lucro bruto", "Margem %");

            // With the end date moved to yesterday, the report is expected to show no data, and
            // setting it back to today brings the rows back.
            app.Phone.Type("DatePickerEnd", Today.AddDays(-1).ToString("yyyy-MM-dd"));
            Assert.Contains("Sem dados para exibir", app.Phone.WaitFor("Sem dados para exibir"));
            app.Phone.Type("DatePickerEnd", Today.ToString("yyyy-MM-dd"));
            app.Phone.WaitFor("Bazar Estrela");
            app.Phone.Tap("Bazar Estrela");

            // Sale 2 in detail: Feijão 2 × 8 = 16,00 against 10,00 cost gives 6,00, or 37,50 %.
            Shows(app.Phone.WaitFor("== PopUpProfitMarginDetail"), "Bazar Estrela", "PIX", "41,00", "25,00", "16,00 (39,02 %)",
                "Arroz 5 kg", "25,00", "15,00", "10,00", "40,00", "Feijão 1 kg", "16,00", "10,00", "6,00", "37,50");
        }

        // A sale given away (final value 0,00 with a cost) has no margin percentage: the margin report shows 0 instead of failing.
        [Fact]
        public void SaleGivenAwayShowsItsLossAndZeroMargin()
        {
            using var app = SignIn();
            var start = new DateTime(TwoMonthsAgo.Year, TwoMonthsAgo.Month, 1);
            Open(app, "Margem de lucro bruto", "Margem %");
            app.Phone.Type("DatePickerStart", start.ToString("yyyy-MM-dd"));
            app.Phone.Type("DatePickerEnd", start.AddDays(27).ToString("yyyy-MM-dd"));
            // Sale 4 alone: 0,00 sold, 15,00 cost, -15,00 loss, and a margin of 0,00 both on the
            // row and in the total.
            Shows(app.Phone.WaitFor("-15,00"), "Bazar Estrela", "0,00", "15,00", "-15,00", "0,00", "Margem %", "0,00");
        }

        [Fact]
        public void FreightGroupsBySalesmanAndClientAndIsMailedSharedAndPrinted()
        {
            using var app = SignIn();
            // Grouped by product: Arroz 3 (Armazém 2, Bazar 1) and Feijão 2 (Bazar 2), which is 5
            // items for 2 clients.
            Shows(Open(app, "Carga", "Quantidade total"), "AGRUPADO POR PRODUTO", "Arroz 5 kg", "3", "Armazém Central", "2", "Bazar Estrela", "1",
                "Feijão 1 kg", "2", "Bazar Estrela", "2", "Quantidade total", "5", "Clientes", "2");
            // Switches the grouping to client: Armazém 2 items and Bazar 3.
            app.Phone.Tap("LabelByHeader");
            Shows(app.Phone.WaitFor("AGRUPADO POR CLIENTE"), "Armazém Central", "2", "Arroz 5 kg", "2", "Bazar Estrela", "3", "Arroz 5 kg", "1", "Feijão 1 kg", "2");
            // Choosing a salesman keeps only his clients, so Armazém, bought from Rosa,
            // disappears.
            app.Phone.Tap("Caio Souza");
            var screen = app.Phone.Screen();
            Shows(screen, "Bazar Estrela", "3", "Quantidade total", "3", "Clientes", "1");
            Assert.DoesNotContain("Armazém Central", screen);

            var before = Mails;
            app.Phone.Tap("ImageOptions");
            app.Phone.Tap("Enviar por e-mail (PDF)");
            app.Phone.WaitFor("Enviado e-mail");
            var mail = LastMail(Email, before);
            Assert.Equal("Relatório: Carga", J.S(mail, "Subject"));
            // The body is the row count the backend puts in the mailed report.
            Assert.Equal("2 linhas", J.S(mail, "Body"));
            Assert.EndsWith(".pdf", J.S(mail, "Attachment"));
            app.Phone.Tap("Fechar");

            string shared;
            // Captures the device's output lines while sharing. The shared file path sits between
            // the share caption and the mime type.
            using (var device = new DeviceLines())
            {
                app.Phone.Tap("Compartilhar");
                shared = device.WaitFor("share").Split("[device] share \"Segue relatório\": ")[1].Split(" (application/pdf)")[0];
            }
            // The shared file must be a PDF.
            Assert.StartsWith("%PDF", File.ReadAllText(shared));

            var prints = Path.Combine(app.DataFolder, "prints");
            // Print output goes to a folder of this app's data. The variable is reset in finally
            // because tests share one process.
            Environment.SetEnvironmentVariable("BELLENO_PRINTS", prints);
            try
            {
                app.Phone.Tap("Imprimir via bluetooth");
                // Picks the first entry of the list LW before returning to the report and printing
                // again.
                app.Phone.Item("LW", 0);
                app.Phone.Tap(@"\uE5CD");
                app.Phone.Tap("Imprimir via bluetooth");
                // Waits for the app to settle so the print has been written before the folder is
                // checked.
                app.Phone.WaitIdle();
            }
            finally { Environment.SetEnvironmentVariable("BELLENO_PRINTS", null); }
            Assert.NotEmpty(Directory.GetFiles(prints));
        }

        [Fact]
        public void BankSlipsOfAPeriodFilteredByStatusAndTheDetailOfOne()
        {
            using var app = SignIn();
            Open(app, "Boletos", "Quantidade");

            app.Phone.Type("DatePickerStart", Today.AddDays(-2).ToString("yyyy-MM-dd"));
            app.Phone.Type("DatePickerEnd", Today.ToString("yyyy-MM-dd"));
            // Slips in days -2..0 are 904, 901 and 902, i.e. Bazar 30 + 49 = 79,00 and Armazém
            // 50,00, which is 129,00 over 3 slips.
            Shows(app.Phone.WaitFor("R$ 129,00"), "Bazar Estrela", "79,00", "00000000904", "Pago", "30,00", "00000000901", "Aguard. pgto", "49,00",
                "Armazém Central", "50,00", "00000000902", "Venc.", "50,00", "Valor", "R$ 129,00", "Quantidade", "3");
            app.Phone.Tap(@"\uE8B6");
            // Chooses the third entry of the list LW as the status filter. After filtering, only
            // Armazém's 50,00 slip remains.
            app.Phone.Item("LW", 2);
            app.Phone.Tap("Filtrar");
            var screen = app.Phone.WaitFor("\"R$ 50,00\"");
            Assert.DoesNotContain("Bazar Estrela", screen);

            app.Phone.Tap("00000000902");
            // The detail shows the number joined to its check digit, the due date, and the status
            // in full.
            Shows(app.Phone.WaitFor("== ReportBankSlipDetail"), "Armazém Central", "00000000902-0", Today.AddDays(-1).ToString("dd/MM/yyyy"), "Valor", "50,00", "Status", "Vencido");
        }

        [Fact]
        public void FiscalInvoiceNotAuthorizedShowsWhy()
        {
            using var app = SignIn();
            Open(app, "NF-e", "Nº 13 - Bazar Estrela");

            app.Phone.Tap("Nº 13 - Bazar Estrela");

            // The rejection message seeded on invoice 13 appears in the alert.
            Assert.Contains("Rejeição: produto Feijão 1 kg sem NCM válido", app.Phone.WaitFor("== PopUpAlertDetail"));
        }

        [Fact]
        public void InvoicesOfTheMonthGoToTheAccountant()
        {
            using var app = SignIn();
            app.Phone.Tap("Fiscal");
            app.Phone.WaitFor("== ListMenus");
            app.Phone.Tap("Enviar NF-e para contabilidade");
            app.Phone.WaitFor("== PopupFiscalInvoiceSendAccountant");
            // Counted before confirming so only the accountant mail sent now is read.
            var before = Mails;

            app.Phone.Tap("Confirmar");

            Assert.Contains("Envio das NF-e solicitado com sucesso", app.Phone.WaitFor("Envio das NF-e"));
            var mail = LastMail("contador@relatorios.example", before);
            // The subject carries the current month and year and the company's legal name.
            Assert.Equal($"NF-e de {Today:MM/yyyy} - Empório Relatórios LTDA", J.S(mail, "Subject"));
            // One of the two seeded invoices is counted in the mail.
            Assert.Equal("1 notas", J.S(mail, "Body"));
        }

        // The options popup mails the report on screen, with its filters (the backend counts the rows it mails).
        [Theory]
        [InlineData("Clientes", "Total de clientes", "Relatório: Clientes", "3 linhas")]
        [InlineData("Aniversariantes do mês", "Total de clientes", "Relatório: Clientes", "1 linhas")]
        [InlineData("Top 30 produtos mais vendidos", "Total de produtos vendidos", "Relatório: Produtos mais vendidos", "2 linhas")]
        [InlineData("Boletos vencidos", "Quantidade", "Relatório: Boletos", "1 linhas")]
        [InlineData("Despesas", "Tipo de despesas", "Relatório: Despesas", "2 linhas")]
        public void OptionsMailTheReportShownAsXlsx(string report, string loaded, string subject, string body)
        {
            using var app = SignIn();
            Open(app, report, loaded);
            var before = Mails;

            app.Phone.Tap("ImageOptions");
            app.Phone.Tap("Enviar por e-mail xlsx (Excel)");

            Assert.Contains("Aguarde 1 minuto e verifique sua caixa de entrada", app.Phone.WaitFor("Enviado e-mail"));
            var mail = LastMail(Email, before);
            // Aniversariantes mails under the "Clientes" subject with its single row, so the body
            // follows the filter on screen.
            Assert.Equal(subject, J.S(mail, "Subject"));
            Assert.Equal(body, J.S(mail, "Body"));
            // The attachment is a spreadsheet file for every report in this list.
            Assert.EndsWith(".xlsx", J.S(mail, "Attachment"));
        }

        // Only the freight report makes a file: sharing another one says it could not, and the report stays usable.
        [Fact]
        public void ShareOfAReportWithoutFileSaysItCouldNot()
        {
            using var app = SignIn();
            // The app starts with no file and no report type; the tests share one process, so what an earlier test left
            // (the freight report's file and type) is dropped.
            _belleno.Common.Session.File.Clear();
            _belleno.Common.Session.TypeReport = null;
            Open(app, "Despesas", "Tipo de despesas");

            app.Phone.Tap("ImageOptions");
            // With no file in the session, sharing is expected to fail with a message.
            app.Phone.Tap("Compartilhar");

            Assert.Contains("Não foi possível compartilhar", app.Phone.WaitFor("Não foi possível compartilhar"));
            app.Phone.Tap("Fechar");
            // After the message closes, the expense report stays open and its options popup opens
            // again.
            app.Phone.WaitFor("== ReportExpense");
            app.Phone.Tap("ImageOptions");
            Assert.Contains("== PopUpOptionsReport", app.Phone.WaitFor("== PopUpOptionsReport"));
        }
    }
}
