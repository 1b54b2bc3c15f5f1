/*
 * Drives the app through a scripted phone that taps and types into screens by their text. It then
 * checks the backend store, the device repositories and the screen text against the sale that was
 * made. Small helpers read the backend under the store's Gate lock, read the coffee stock on both
 * sides, step through client, sale type, product and cash payment, and pull the sale number out of
 * the options screen. Each UI test builds its own AppHarness and signs in before anything else.
 * Most tag their sale with a random observation, so Sales finds just that sale among whatever
 * other tests left behind. SaleRulesTests checks the totals calculation on model objects alone,
 * with no app running.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using _belleno.Model.Commercial;
using _belleno.Repository;
using _belleno.View.Commercial;
using Backend;
using Xunit;

namespace belleno.Tests
{
    // The sale flow and the sales lists, from the main page, the pending list and the history.
    public class SaleJobsTests
    {
        /// <summary>
        /// The product whose stock LocalStock and BackendStock read. The stock assertions only
        /// balance if this is the "Café 500" product that the search finds.
        /// </summary>
        static readonly Guid Coffee = Guid.Parse("b1000000-0000-0000-0000-000000000001");

        /// <summary>
        /// Looked up again on every use rather than cached, so each read sees the store's current
        /// company record.
        /// </summary>
        static CompanyData Ana => AppHarness.Store.CompanyByEmail("ana@example.com");

        /// <summary>
        /// Backend sales whose Observation equals the given text exactly. The random tag from
        /// Observe normally leaves zero or one match, so callers can use Assert.Single or
        /// Assert.Empty.
        /// </summary>
        static JsonObject[] Sales(string observation)
        {
            // The lock covers both the enumeration and ToArray, so the snapshot is taken while the
            // Gate lock is held.
            lock (AppHarness.Store.Gate)
                return Ana.All("Sale").Where(s => J.S(s, "Observation") == observation).ToArray();
        }

        /// <summary>
        /// The coffee's QuantityStock as the backend store holds it. Compared with LocalStock, it
        /// shows whether a change has reached the server or only the device.
        /// </summary>
        static decimal BackendStock()
        {
            lock (AppHarness.Store.Gate)
                return J.M(Ana.Find("Product", Coffee), "QuantityStock");
        }

        /// <summary>
        /// The coffee's stock as the device's own repository holds it. This value changes even
        /// while the app is offline.
        /// </summary>
        static decimal LocalStock() => new RepositoryProduct().GetById(Coffee).QuantityStock;

        // Client, type of sale, then coffee found by the product search, one unit a tap.
        static void StartSale(AppHarness app, string client, string typeSale, int units = 1)
        {
            // Each WaitFor blocks until that text is on screen, so the following tap lands on the
            // right page and not on the one still closing.
            app.Phone.WaitFor("Selecione o cliente");
            app.Phone.Tap(client);
            app.Phone.WaitFor("Qual tipo de lançamento");
            app.Phone.Tap(typeSale);
            app.Phone.WaitFor("Produtos e Serviços");
            app.Phone.Tap("ImageSeach");
            app.Phone.Type("EntrySearch", "Café 500");
            // With units = 2, the glyph is tapped twice and the product step holds two coffees.
            // That gives the 37,80 (2 × 18,90) that the offline test expects.
            for (int unit = 0; unit < units; unit++)
                app.Phone.Tap(@"\uE147");
            // Leaves the product step through the glyph control. Callers continue from the step
            // after the product list.
            app.Phone.Tap(@"\uE317");
        }

        // One coffee to Mercado Bom Preço in cash, from the main page's "Nova venda"; ends with the options closed
        // and gives the number they showed.
        static int SellCoffeeInCash(AppHarness app)
        {
            // Goes through StartSale with its default of one unit, so the sale is a single coffee
            // and lowers stock by 1.
            app.Phone.Tap("Nova venda");
            StartSale(app, "Mercado Bom Preço", "Venda");
            var number = ConcludeInCash(app);
            // Closes the options popup, so callers continue from the main page.
            app.Phone.Tap(@"\uE5CD");
            return number;
        }

        // From the product step: paid in cash and concluded; gives the number the options show.
        static int ConcludeInCash(AppHarness app)
        {
            // Moves on to payment, picks cash, and waits for the resume screen before concluding.
            // Tapping "Concluir" earlier could hit a page that is not shown yet.
            app.Phone.Tap(@"\uEAAA");
            app.Phone.Tap("Dinheiro");
            app.Phone.WaitFor("== SaleFlowResume");
            app.Phone.Tap("Concluir");
            return SaleNumber(app.Phone.WaitFor("== PopUpOptionsSaleComplete"));
        }

        /// <summary>
        /// Reads the digits between "Nº " and " - " in the screen dump. Given the screen text "Nº
        /// 42 - Mercado", it returns 42. With no match the group value is empty and int.Parse
        /// throws, so a missing number fails the test loudly.
        /// </summary>
        static int SaleNumber(string options) => int.Parse(System.Text.RegularExpressions.Regex.Match(options, "\"Nº (\\d+) - ").Groups[1].Value);

        static string Observe(AppHarness app)
        {
            // Eight hex characters of a fresh Guid make the text unique per run, for example
            // "Pedido 3fa85f64". Backend and local lookups then match on it.
            var observation = "Pedido " + Guid.NewGuid().ToString("N").Substring(0, 8);
            app.Phone.Type("EditorObservation", observation);
            return observation;
        }

        [Fact]
        public void OnlineSaleFromTheMainPageReachesTheBackendOnceWithTheScreensTotalsNextNumberAndInstallments()
        {
            // Seeds one earlier sale for a fresh client, so the store holds at least one sale.
            // Without it, Max on an empty sequence would throw InvalidOperationException.
            AnaData.Sale(AnaData.Client("Venda Anterior " + AnaData.Tag()).Name, 0m);
            using var app = new AppHarness();
            app.SignIn();
            int last;
            lock (AppHarness.Store.Gate)
                last = Ana.All("Sale").Max(s => J.I(s, "Number"));
            // Parses the main page's history counter from the screen text, to check later that it
            // goes up by exactly one.
            var history = int.Parse(System.Text.RegularExpressions.Regex.Match(app.Phone.WaitFor("LabelQuantitySalesHistoric"), "LabelQuantitySalesHistoric \"(\\d+)\"").Groups[1].Value);
            var stock = LocalStock();
            var nfseNumber = Ana.NFSeNumber;

            app.Phone.Tap("Nova venda");
            StartSale(app, "Mercado Bom Preço", "Venda");
            app.Phone.Tap("ImageSeach");
            app.Phone.Type("EntrySearch", "Instalação");
            app.Phone.Item("LW", 0);
            app.Phone.WaitFor("== PopUpProduct");
            // The quantity is 2. Price "10000" shows as 100,00, so the entry takes digits as
            // cents. The "%" tap makes "1000" a 10 % discount: 100 × 2 = 200, and 200 − 10 % =
            // 180.
            app.Phone.Type("EntryQuantity", "2");
            app.Phone.Type("EntryPrice", "10000");
            app.Phone.Tap("%");
            app.Phone.Type("EntryPercentDiscount", "1000");
            app.Phone.Tap("Confirmar");
            Assert.Contains("Vl venda: 100,00 x Qtde: 2 - Desc. 10,00 = 180,00", app.Phone.WaitFor("== SaleFlowProduct"));
            app.Phone.Tap(@"\uE317");
            // 180,00 for the service plus one coffee at 18,90 gives 198,90 before any sale
            // discount.
            Assert.Contains("\"198,90\"", app.Phone.Screen());
            app.Phone.Tap(@"\uEAAA");
            app.Phone.Tap("Crediário");
            app.Phone.Tap("30/60/90");
            app.Phone.WaitFor("== SaleFlowResume");
            app.Phone.Tap("Valor de entrada");
            app.Phone.Type("EntryInputValue", "500");
            app.Phone.Tap("Confirmar");
            app.Phone.Tap("Taxa de entrega");
            app.Phone.Type("EntryInputValue", "300");
            app.Phone.Tap("Confirmar");
            // A discount typed and then cancelled leaves the total as it was.
            app.Phone.Tap("Desconto");
            app.Phone.Type("EntryDiscountValue", "5000");
            app.Phone.Tap("Cancelar");
            // 198,90 plus the 3 delivery fee is 201,90. The cancelled 5000 discount is not
            // applied.
            Assert.Contains("\"201,90\"", app.Phone.WaitFor("== SaleFlowResume"));
            app.Phone.Tap("Desconto");
            app.Phone.Tap("Desconto em %");
            // After "Desconto em %", "1000" is a 10 % sale discount: 198,90 × 0.9 = 179,01.
            app.Phone.Type("EntryDiscountValue", "1000");
            app.Phone.Tap("Confirmar");
            app.Phone.Tap("Data de entrega");
            // The date pickers take ISO text, but the resume screen shows dd/MM/yyyy. The checks
            // compare against that format.
            app.Phone.Type("DatePickerDelivery", DateTime.Today.AddDays(7).ToString("yyyy-MM-dd"));
            app.Phone.Tap("Confirmar");
            Assert.Contains($"\"{DateTime.Today.AddDays(7):dd/MM/yyyy}\"", app.Phone.Screen());
            app.Phone.Tap("Primeiro vencimento");
            app.Phone.Type("DatePickerDateFirstDueDate", DateTime.Today.AddDays(20).ToString("yyyy-MM-dd"));
            app.Phone.Tap("Confirmar");
            Assert.Contains($"\"{DateTime.Today.AddDays(20):dd/MM/yyyy}\"", app.Phone.Screen());
            app.Phone.Tap("Vendedor");
            app.Phone.Tap("Bruno Lima");
            var observation = Observe(app);
            Assert.Contains("\"Bruno Lima\"", app.Phone.Screen());
            app.Phone.Tap("Concluir");

            // The options popup shows the discounted total without the delivery fee or the input
            // value.
            Assert.Contains("\"R$ 179,01\"", app.Phone.WaitFor("== PopUpOptionsSaleComplete"));
            var sale = Assert.Single(Sales(observation));
            // The backend keeps the values apart: 198,90 before and 179,01 after the sale
            // discount, input 5, delivery 3 and 10 as a percent. This matches what the screens
            // showed.
            Assert.Equal((198.90m, 179.01m, 5m, 3m, 10m, true), (J.M(sale, "ValueFinalSale"), J.M(sale, "ValueFinalSaleWithDiscount"), J.M(sale, "InputValue"),
                J.M(sale, "ValueTaxDelivery"), J.M(sale, "PercentDiscount"), J.B(sale, "IsPercentDiscount")));
            Assert.Equal((DateTime.Today.AddDays(7), DateTime.Today.AddDays(20)), (J.D(sale, "DateDelivery"), J.D(sale, "DateFirstDueDate")));
            // The seller picked on the resume screen is stored as that user's ApplicationUserId,
            // not as the signed-in user.
            Assert.Equal(J.G(AppHarness.Store.UserByEmail("bruno@example.com"), "ApplicationUserId"), J.G(sale, "ApplicationUserId"));
            // Each item keeps its own discounted price, 180 for the service and 18,90 for the
            // coffee. The prices are sorted high to low, so the comparison does not depend on item
            // order.
            Assert.Equal(new[] { 180m, 18.90m }, J.List(sale, "SaleItem").Select(i => J.M(i, "PriceSoldWithDiscount")).OrderDescending());
            Assert.Equal(last + 1, J.I(sale, "Number"));
            var created = J.D(sale, "CreatedAt").Date;
            // Installments are sorted by schedule, so they can be checked against 30, 60 and 90
            // days from the sale's creation date. The first due date typed earlier does not move
            // them.
            var installments = Financial.Installments(Ana, J.G(sale, "SaleId")).OrderBy(a => J.D(a, "DateScheduled")).ToList();
            Assert.Equal(new[] { created.AddDays(30), created.AddDays(60), created.AddDays(90) }, installments.Select(a => J.D(a, "DateScheduled").Date));
            // 179,01 + 3 − 5 = 177,01, and 177,01 / 3 rounds to 59,00. That matches the asserted
            // value, while 179,01 / 3 would round to 59,67.
            Assert.All(installments, a => Assert.Equal(59m, Math.Round(J.M(a, "Value"), 2)));
            // Only the coffee counts against this product's stock, so two service units still
            // lower it by one.
            Assert.Equal(stock - 1, LocalStock());

            app.Phone.Tap(@"\uE5CD");
            // Waits for the counter text itself, since the main page may redraw before the new
            // count arrives.
            Assert.Contains($"LabelQuantitySalesHistoric \"{history + 1}\"", app.Phone.WaitFor($"LabelQuantitySalesHistoric \"{history + 1}\""));

            // The service line gets its NFS-e, next of the company's sequence, with the company's ISS (2 %); the app lists it.
            var nfse = Assert.Single(Ana.All("NFSe").ToArray(), n => J.G(n, "SaleId") == J.G(sale, "SaleId"));
            // ISS is 2 % of the 180 service value, which is 3,60. The number follows the company's
            // NFSeNumber read before the sale.
            Assert.Equal((2, nfseNumber + 1, 180m, 3.60m), (J.I(nfse, "NFSeStatus"), J.I(nfse, "Number"), J.M(nfse, "Value"), J.M(nfse, "ValueISS")));
            app.Phone.Tap("Fiscal");
            app.Phone.Tap("Consulte todas as NFs-e emitidas");
            Assert.Contains("\"180,00\"", app.Phone.WaitFor("Exibindo"));
        }

        [Fact]
        public void OfflineSaleFromThePendingListIsKeptOnTheDeviceAndSentByTheNextSynchronize()
        {
            using var app = new AppHarness();
            app.SignIn();
            // Both stocks are taken before going offline, so the later checks can tell the local
            // drop from the backend drop.
            var stock = LocalStock();
            var backendStock = BackendStock();
            // Tapping the "Online" control switches the status. The popup confirms Offline before
            // anything else is done.
            app.Phone.Tap("Online");
            app.Phone.WaitFor("Você alterou o status para Offline");
            app.Phone.Tap("Fechar");

            app.Phone.Tap("Pedidos");
            app.Phone.WaitFor("== ListSale");
            app.Phone.Tap("ImageNew");
            StartSale(app, "Mercado Bom Preço", "Venda", 2);
            app.Phone.Tap(@"\uEAAA");
            app.Phone.Tap("Dinheiro");
            app.Phone.WaitFor("== SaleFlowResume");
            var observation = Observe(app);
            app.Phone.Tap("Concluir");
            app.Phone.WaitFor("== PopUpOptionsSaleComplete");

            var local = Assert.Single(new RepositorySale().GetAll(), s => s.Observation == observation);
            // A sale made offline is kept in the device repository with Sync set, and nothing
            // reaches the backend until a synchronize.
            Assert.True(local.Sync);
            Assert.Equal(37.80m, local.ValueFinalSaleWithDiscount);
            // Two units were sold, so local stock falls by 2 at once while the backend is
            // untouched.
            Assert.Equal(stock - 2, LocalStock());
            Assert.Empty(Sales(observation));
            app.Phone.Tap(@"\uE5CD");
            // The main page counts one pending sale, and its stock figure matches the repository's
            // GetCountStock.
            Assert.Contains("LabelQuantitySales \"1\"", app.Phone.WaitFor("LabelQuantitySales \"1\""));
            Assert.Contains($"\"{new RepositoryProduct().GetCountStock()}\"\n  \"Estoque\"", app.Phone.Screen());

            app.Phone.Tap("Sincronizar");
            app.Phone.WaitFor("Sincronizado com sucesso");

            // After "Sincronizar", the backend holds the sale with the same 37,80 total and its
            // stock falls by 2. The device no longer keeps the sale.
            Assert.Equal(37.80m, J.M(Assert.Single(Sales(observation)), "ValueFinalSaleWithDiscount"));
            Assert.Equal(backendStock - 2, BackendStock());
            Assert.DoesNotContain(new RepositorySale().GetAll(), s => s.Observation == observation);

            // Nothing is pending any more: offline and back online again.
            app.Phone.Tap("Fechar");
            app.Phone.Tap("Online");
            app.Phone.Tap("Fechar");
            app.Phone.Tap("Online");
            Assert.Contains("Você alterou o status para Online", app.Phone.WaitFor("Você alterou o status"));
        }

        [Fact]
        public void OfflineSaleCanceledFromThePendingListGivesItsStockBack()
        {
            using var app = new AppHarness();
            app.SignIn();
            var stock = LocalStock();
            app.Phone.Tap("Online");
            app.Phone.WaitFor("Você alterou o status para Offline");
            app.Phone.Tap("Fechar");
            // The sale is made offline, so it stays on the device as a pending order.
            SellCoffeeInCash(app);

            app.Phone.Tap("Pedidos");
            // The warning proves the list shows unsynchronized orders before the row is opened.
            app.Phone.WaitFor("Atenção, pedidos não sincronizados");
            app.Phone.Tap("Mercado Bom Preço");
            app.Phone.Tap("Editar");
            app.Phone.WaitFor("== SaleFlowResume");
            app.Phone.Tap(@"\uE872");
            app.Phone.Tap("CheckBoxCancel");
            app.Phone.Tap("FrameCancel");

            Assert.Contains("LabelQuantitySales \"0\"", app.Phone.WaitFor("== MainPage"));
            // The repository must be left wholly empty. This assumes the new harness started with
            // no local sales.
            Assert.Empty(new RepositorySale().GetAll());
            // Cancelling gives the sold unit back, so local stock returns to its value from before
            // the sale.
            Assert.Equal(stock, LocalStock());
            Assert.Contains($"\"{new RepositoryProduct().GetCountStock()}\"\n  \"Estoque\"", app.Phone.Screen());
        }

        [Fact]
        public void SaleFromTheHistoryForANewClientPaidByPixIsFoundByTheFilterShownAndCanceledOnline()
        {
            using var app = new AppHarness();
            app.SignIn();
            var client = "Cliente " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Backend stock is read before the sale. It is checked again after selling and after
            // cancelling.
            var stock = BackendStock();

            app.Phone.Tap("Histórico");
            app.Phone.WaitFor("Histórico comercial");
            app.Phone.Tap("ImageNew");
            app.Phone.WaitFor("Selecione o cliente");
            // The second "ImageNew", on the client picker, creates a client with the random name.
            // The flow then moves on to the sale type.
            app.Phone.Tap("ImageNew");
            app.Phone.Type("Razão social", client);
            app.Phone.Type("Nome fantasia", client);
            app.Phone.Tap("Salvar");
            app.Phone.WaitFor("Qual tipo de lançamento");
            app.Phone.Tap("Venda");
            app.Phone.WaitFor("Produtos e Serviços");
            app.Phone.Tap("ImageSeach");
            app.Phone.Type("EntrySearch", "Café 500");
            app.Phone.Tap(@"\uE147");
            app.Phone.Tap(@"\uE317");
            app.Phone.Tap(@"\uEAAA");
            app.Phone.Tap("PIX");
            // The PIX step may already list a CNPJ key left by an earlier run. A key is only
            // registered when the screen lacks one, so both cases end on the same key.
            if (!app.Phone.WaitFor("== SaleFlowKeyPIX").Contains("Tipo da chave: CNPJ"))
            {
                app.Phone.Tap("ImageNew");
                app.Phone.Type("EntrySystemCNPJ", "11444777000161");
                app.Phone.Tap("Salvar");
            }
            app.Phone.WaitFor("Tipo da chave: CNPJ");
            app.Phone.Tap("Tipo da chave: CNPJ");
            Assert.Contains("(CNPJ)", app.Phone.WaitFor("== SaleFlowResume"));
            app.Phone.Tap("Concluir");
            app.Phone.WaitFor("== PopUpOptionsSaleComplete");
            // A sale made online lowers the backend stock as soon as it is concluded.
            Assert.Equal(stock - 1, BackendStock());
            app.Phone.Tap(@"\uE5CD");

            app.Phone.WaitFor("== MainPage");
            app.Phone.Tap("Histórico");
            app.Phone.WaitFor("Exibindo");
            app.Phone.Tap(@"\uE8B6");
            // Filtering by the unique client name must leave one row: "Exibindo 1 de 1".
            app.Phone.Type("EntryFilter", client);
            app.Phone.Tap("Filtrar");
            Assert.Contains("Exibindo 1 de 1", app.Phone.WaitFor("Exibindo 1 de 1"));
            // Drawn again and again, the list's last row appears once: one more page is asked, not one a drawing.
            app.Phone.WaitFor("Exibindo 2", 3000);
            // Reads the private _page field of the top page through reflection, run on the UI
            // thread through Invoke. The range 2 to 3 allows a page count beyond the first without
            // one request for every redraw.
            Assert.InRange(app.Phone.Ui.Invoke(() => (int)typeof(ListHistoryCommercial).GetField("_page", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app.Phone.TopPage)), 2, 3);
            app.Phone.Tap(client);
            app.Phone.Tap("Visualizar");
            var detail = app.Phone.WaitFor("Café 500 g");
            Assert.Contains("== PopUpSaleDetail", detail);
            // The detail popup shows the coffee at R$ 18,90, the price of the one unit sold.
            Assert.Contains("\"R$ 18,90\"", detail);
            app.Phone.Tap(@"\uE5CD");
            app.Phone.Tap("Editar");
            app.Phone.WaitFor("== SaleFlowResume");
            app.Phone.Tap(@"\uE872");
            app.Phone.Tap("CheckBoxCancel");
            app.Phone.Tap("FrameCancel");

            app.Phone.WaitFor("Histórico comercial");
            lock (AppHarness.Store.Gate)
                Assert.True(J.B(Ana.All("Sale").Single(s => J.S(Ana.Find("Client", J.GN(s, "ClientId")), "Name") == client), "IsDeleted"));
            // Both stocks must be back at the starting value. This assumes device and backend held
            // the same coffee stock when the test began.
            Assert.Equal(stock, BackendStock());
            Assert.Equal(stock, LocalStock());
        }

        [Fact]
        public void OnlineCancelOfASaleCanceledElsewhereShowsTheServersErrorAndClosesTheLoading()
        {
            using var app = new AppHarness();
            app.SignIn();
            // One coffee is sold online, and the number shown is kept to find its history row.
            var number = SellCoffeeInCash(app);
            var stock = LocalStock();
            app.Phone.WaitFor("== MainPage");
            app.Phone.Tap("Histórico");
            app.Phone.WaitFor("Exibindo");
            app.Phone.Tap($"Nº {number} Mercado Bom Preço");
            app.Phone.Tap("Editar");
            app.Phone.WaitFor("== SaleFlowResume");
            // Another device cancels the sale meanwhile.
            lock (AppHarness.Store.Gate)
                Ana.All("Sale").Single(s => J.I(s, "Number") == number)["IsDeleted"] = true;
            app.Phone.Tap(@"\uE872");
            app.Phone.Tap("CheckBoxCancel");
            app.Phone.Tap("FrameCancel");

            // The server's answer is shown to the user. After "Fechar", the cancel popup is still
            // open rather than stuck behind a loading screen.
            Assert.Contains("Venda não encontrada", app.Phone.WaitFor("Venda não encontrada"));
            app.Phone.Tap("Fechar");
            Assert.Contains("== PopUpCancelaSale", app.Phone.WaitFor("== PopUpCancelaSale"));
            // The failed cancel must not give stock back on the device.
            Assert.Equal(stock, LocalStock());
        }

        [Fact]
        public void OptionsAfterABudgetPrintShareOpenTheSlipConvertItAndMailTheEditedSale()
        {
            var prints = Directory.CreateTempSubdirectory("belleno-prints").FullName;
            // Set before the harness starts, so the print output goes into this fresh temporary
            // folder the test can watch.
            Environment.SetEnvironmentVariable("BELLENO_PRINTS", prints);
            using var app = new AppHarness();
            app.SignIn();
            var stock = BackendStock();
            app.Phone.Tap("Nova venda");
            StartSale(app, "Mercado Bom Preço", "Orçamento");
            app.Phone.Tap(@"\uEAAA");
            app.Phone.Tap("BOLETO");
            app.Phone.Tap("À vista");
            app.Phone.WaitFor("== SaleFlowResume");
            var observation = Observe(app);
            app.Phone.Tap("Concluir");
            app.Phone.WaitFor("Converter em venda");
            Assert.Equal(stock, BackendStock());

            app.Phone.Tap("Imprimir");
            app.Phone.WaitFor("== Printers");
            app.Phone.Item("LW", 0);
            app.Phone.Tap(@"\uE5CD");
            app.Phone.Tap("Imprimir");
            // Waits up to 30 seconds for any file in the print folder. A print that never arrives
            // fails the assertion instead of hanging.
            Assert.True(SpinWait.SpinUntil(() => Directory.GetFiles(prints).Any(), 30000));
            app.Phone.Tap("Compartilhar");
            // Sharing is judged by a .Pdf entry in Session.File whose file exists on disk.
            Assert.True(SpinWait.SpinUntil(() => _belleno.Common.Session.File.Any(f => f.FullPath.EndsWith(".Pdf") && File.Exists(f.FullPath)), 30000));
            app.Phone.Tap("Boleto");
            app.Phone.WaitFor("Dia do vencimento");
            app.Phone.Tap("Cancelar");

            // Converting the budget and concluding it again turns it into a sale. That is when
            // stock drops by one.
            app.Phone.Tap("Converter em venda");
            app.Phone.WaitFor("== SaleFlowResume");
            app.Phone.Tap("Concluir");
            app.Phone.WaitFor("StackLayoutNFe");
            app.Phone.Tap("StackLayoutNFe");
            app.Phone.WaitFor("Gerar NF-e");
            app.Phone.Tap(@"\uE5CD");
            app.Phone.Tap("Editar");
            app.Phone.WaitFor("== SaleFlowResume");
            // Editing replaces the observation, so the original text no longer matches any backend
            // sale. Only the edited text does.
            var edited = Observe(app);
            app.Phone.Tap("Concluir");
            app.Phone.WaitFor("== PopUpOptionsSaleComplete");
            app.Phone.Tap("Enviar e-mail");
            app.Phone.Tap("Resumod do pedido");
            app.Phone.WaitFor("== SaleFlowResume");

            Assert.Empty(Sales(observation));
            var sale = Assert.Single(Sales(edited));
            // The sale's TypeSale is no longer a budget after conversion.
            Assert.False(J.B(Ana.Find("TypeSale", J.GN(sale, "TypeSaleId")), "IsBudget"));
            Assert.Equal(stock - 1, BackendStock());
            Assert.Equal(stock - 1, LocalStock());
            lock (AppHarness.Store.Gate)
                Assert.Contains(AppHarness.Store.Outbox, m => J.S(m, "Subject") == $"Pedido {J.I(sale, "Number")} - Loja da Ana" && J.S(m, "To") == "compras@bompreco.example");
        }

        [Fact]
        public void ProductStepFiltersTheListAndReaddsTheClientsLastSaleAndTheSaleTakesTheNextNumber()
        {
            using var app = new AppHarness();
            app.SignIn();
            // The first sale, one coffee in cash, becomes this client's last sale and sets the
            // number the next one must follow.
            var first = SellCoffeeInCash(app);

            app.Phone.WaitFor("== MainPage");
            app.Phone.Tap("Nova venda");
            app.Phone.WaitFor("Selecione o cliente");
            app.Phone.Tap("Mercado Bom Preço");
            app.Phone.Tap("Venda");
            app.Phone.WaitFor("Produtos e Serviços");
            // Filtering to "Serviço" must show the service product and hide the coffee.
            app.Phone.Tap("ImageShowTypeProduct");
            app.Phone.Tap("Serviço");
            var services = app.Phone.Screen();
            Assert.Contains("\"Instalação\"", services);
            Assert.DoesNotContain("\"Café 500 g\"", services);
            // Brand and type filters are reset, so the coffee is listed again.
            app.Phone.Tap("ImagemFilterBrand");
            app.Phone.Tap("TODAS MARCAS");
            app.Phone.Tap("ImageShowTypeProduct");
            app.Phone.Tap("Todos");
            Assert.Contains("\"Café 500 g\"", app.Phone.Screen());

            // Opens the client's last order and re-adds its item. The product step then shows the
            // coffee's 18,90.
            app.Phone.Tap("ImageLastSale");
            app.Phone.WaitFor("Detalhes do ultimo pedido");
            app.Phone.Tap(@"\uE147");
            app.Phone.Tap("Fechar");
            Assert.Contains("\"18,90\"", app.Phone.WaitFor("== SaleFlowProduct"));
            // The re-added sale is concluded in cash and must take the number right after the
            // first sale.
            Assert.Equal(first + 1, ConcludeInCash(app));
        }

        [Fact]
        public void SaleFlowRefusesNoItemsNoQuantityAndANothingToPayTotal()
        {
            using var app = new AppHarness();
            app.SignIn();
            app.Phone.Tap("Nova venda");
            app.Phone.WaitFor("Selecione o cliente");
            app.Phone.Tap("Mercado Bom Preço");
            app.Phone.Tap("Venda");
            app.Phone.WaitFor("Produtos e Serviços");
            // Moving on with an empty product list is refused with a message.
            app.Phone.Tap(@"\uEAAA");
            Assert.Contains("Adicione produto(s) para continuar", app.Phone.WaitFor("Adicione produto(s)"));
            app.Phone.Tap("Fechar");

            app.Phone.Tap("ImageSeach");
            app.Phone.Type("EntrySearch", "Café 500");
            app.Phone.Item("LW", 0);
            // Confirming the product popup without a quantity is refused.
            app.Phone.Tap("Confirmar");
            Assert.Contains("Informe a quantidade antes de prosseguir", app.Phone.WaitFor("Informe a quantidade"));
            app.Phone.Tap("Fechar");
            app.Phone.Type("EntryQuantity", "1");
            // No "%" is tapped here, and "1890" reads as 18,90 by the cents rule, the coffee's
            // whole price. The refusal asserted at the end follows a total with nothing to pay.
            app.Phone.Type("EntryPercentDiscount", "1890");
            app.Phone.Tap("Confirmar");
            app.Phone.Tap(@"\uE317");
            app.Phone.Tap(@"\uEAAA");
            app.Phone.Tap("Dinheiro");
            app.Phone.WaitFor("== SaleFlowResume");
            app.Phone.Tap("Concluir");

            Assert.Contains("Não é possivel concluir a(o) venda", app.Phone.WaitFor("Não é possivel concluir"));
        }
    }

    // The rules the sale flow rests on.
    [Collection("app")]
    public class SaleRulesTests
    {
        /// <summary>
        /// Taking AppStorage ties the class to the "app" collection's shared fixture. xUnit does
        /// not run classes in the same collection in parallel with each other.
        /// </summary>
        public SaleRulesTests(AppStorage storage)
        {
        }

        // Items carry their own discount; the sale discount comes off the items total; the delivery fee
        // is added to what is shown, and the input value does not lower the total.
        [Theory]
        [InlineData(100, 2, 10, true, 10, true, 0, 0, 180, 162, "162,00")]
        [InlineData(100, 2, 15, false, 5, false, 3, 50, 185, 180, "183,00")]
        [InlineData(18.90, 1, 0, false, 0, false, 0, 10, 18.90, 18.90, "18,90")]
        public void SaleTotalsTakeItemAndSaleDiscountsAndAddTheDeliveryFee(double price, double quantity, double itemDiscount, bool itemPercent,
            double saleDiscount, bool salePercent, double delivery, double input, double total, double withDiscount, string shown)
        {
            // The attribute rows use double, since C# attribute arguments cannot be decimal. The
            // values are cast to decimal here, and the product computes the item's
            // PriceSoldWithDiscount from its entries.
            var product = new Product { PriceEntry = (decimal)price, QuantityEntry = (decimal)quantity, PercentDiscountEntry = (decimal)itemDiscount, IsPercentDiscount = itemPercent };
            var sale = new Sale
            {
                SaleItem = { new SaleItem { PriceSold = product.PriceEntry, Quantity = product.QuantityEntry, PriceSoldWithDiscount = product.PriceSoldWithDiscount } },
                PercentDiscount = (decimal)saleDiscount, IsPercentDiscount = salePercent, ValueTaxDelivery = (decimal)delivery, InputValue = (decimal)input
            };

            // SetCalculate fills ValueFinalSale, ValueFinalSaleWithDiscount and the shown text
            // from the items and the sale's own fields.
            sale.SetCalculate();

            // Row 1: 200 − 10 % = 180, and 180 − 10 % = 162, shown as "162,00". Row 2: 200 − 15 =
            // 185, then 185 − 5 = 180, and the delivery of 3 shows 183,00, with the input of 50
            // ignored. Row 3: one 18,90 item with an input of 10 stays at 18,90.
            Assert.Equal(((decimal)total, (decimal)withDiscount, shown), (sale.ValueFinalSale, sale.ValueFinalSaleWithDiscount, sale.ValueFinalProductAddDetail));
        }
    }
}
