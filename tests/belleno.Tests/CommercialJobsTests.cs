/*
 * Drives the commercial screens of the app through the phone harness and checks each result in two
 * places: the backend rows of the company, read under AppHarness.Store.Gate, and the local
 * repositories the app fills as it syncs. A test makes a company of its own with NewCompany and
 * seeds rows into it with Put, before or during the run. It signs in with SignedIn, using the
 * password NewCompany gave the account, then taps and types through lists and popups, waiting for
 * screen text before it asserts. Catalog and Debtor build the rows that several tests start from.
 * CommercialRulesTests calls the product validator directly, without the phone.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using _belleno.FluentValidation;
using _belleno.Model.Commercial;
using _belleno.Repository;
using Backend;
using Xunit;

namespace belleno.Tests
{
    // The commercial registries on the phone: brands, categories, clients, products, stock and scheduled visits.
    // Each test signs in to a company of its own, so what it creates does not change the lists of the others.
    public class CommercialJobsTests
    {
        static string Email(string who) => $"{who}.{Guid.NewGuid():N}@example.com";

        /// <summary>
        /// The account is made under the store's gate like every other write here, and only its
        /// company data (Co) is kept. The password given here is the one SignedIn types.
        /// </summary>
        static CompanyData NewCompany(string email)
        {
            lock (AppHarness.Store.Gate)
                return AppHarness.Store.CreateAccount(null, "Loja Teste", email, "11987650000", "segredo", null, false, 30).Co;
        }

        static JsonObject Put(CompanyData co, string type, object row)
        {
            // J.Obj turns the anonymous object into JSON before it is stored. The returned row is
            // the stored one, and callers such as Debtor read from it ids they never set.
            lock (AppHarness.Store.Gate)
                return co.Put(type, J.Obj(row));
        }

        static JsonObject[] All(CompanyData co, string type)
        {
            // ToArray runs inside the lock, so the rows are copied out before the gate is
            // released. Requests the app makes afterwards can't change the array being checked.
            lock (AppHarness.Store.Gate)
                return co.All(type).ToArray();
        }

        // A client with one sale and its one receivable installment, nothing received yet.
        static Guid Debtor(CompanyData co, string name, DateTime scheduled, decimal value)
        {
            // The id is read back from the stored client row and links the sale and the receivable
            // below to it.
            var client = J.G(Put(co, "Client", new { Name = name, ClientType = 2, Active = true }), "ClientId");
            var sale = J.G(Put(co, "Sale", new { ClientId = client, Number = 1, ValueFinalSaleWithDiscount = value }), "SaleId");
            // Value equals the sale total and ValueReceived is zero, so the whole amount stays
            // open. NumberDocument 1/1 pairs sale number 1 with its only installment.
            Put(co, "AccountsReceivableRelease", new { SaleId = sale, ClientId = client, InstallmentsNumber = 1, Installments = 1, DateScheduled = scheduled, Value = value, ValueReceived = 0m, StatusAccountPayableReceivable = 3, NumberDocument = "1/1" });
            return client;
        }

        static AppHarness SignedIn(string email)
        {
            // The caller owns the harness and disposes it through using. Signing in reuses the
            // password NewCompany set.
            var app = new AppHarness();
            app.SignIn(email, "segredo");
            return app;
        }

        // A brand, a category, the first unit and an NCM, so that products can be listed and made.
        static (Guid Brand, Guid Category, Guid Unit) Catalog(CompanyData co)
        {
            var brand = J.G(Put(co, "Brand", new { Name = "Serra Azul", Active = true }), "BrandId");
            var category = J.G(Put(co, "Category", new { Name = "Mercearia", Active = true }), "CategoryId");
            // First throws if the company has no TypeUnit whose Initials are UN. Every product
            // built from this tuple uses that unit.
            return (brand, category, J.G(All(co, "TypeUnit").First(u => J.S(u, "Initials") == "UN"), "TypeUnitId"));
        }

        [Theory]
        [InlineData("Marca", "Brand")]
        [InlineData("Categoria", "Category")]
        public void BrandsAndCategoriesAreMadeEditedAndKeptInStepWithTheBackend(string label, string type)
        {
            // The theory runs once per pair of menu label and stored type. The lowercased type
            // keeps the two runs' emails, and so their companies, apart.
            var email = Email(type.ToLower());
            var co = NewCompany(email);
            // Seeded before sign-in, so the first listing already shows a row that came from the
            // backend.
            Put(co, type, new { Name = "Vinda do servidor", Active = true });
            using var app = SignedIn(email);

            app.Phone.Tap("Comercial");
            app.Phone.Tap(label);
            app.Phone.WaitFor("Vinda do servidor");
            app.Phone.Tap("ImageNew");
            app.Phone.Tap("Salvar");
            // An empty form is refused before anything is sent. Fechar closes the alert so the
            // form can be used again.
            Assert.Contains($"{label} é obrigatório", app.Phone.WaitFor("obrigatório"));
            app.Phone.Tap("Fechar");
            // AB has two characters, one below the minimum of three that the next message quotes.
            app.Phone.Type(label, "AB");
            app.Phone.Tap("Salvar");
            Assert.Contains($"{label} precisa ter no mínimo 3 e máximo 150 caracteres", app.Phone.WaitFor("no mínimo 3"));
            app.Phone.Tap("Fechar");
            // The entry is found here by the text it now holds, AB, which is replaced by a name
            // that passes.
            app.Phone.Type("AB", $"{label} nova");
            app.Phone.Tap("Salvar");
            // Two items: the row seeded from the backend and the one just saved.
            app.Phone.WaitFor("<list 2 items>");
            var made = All(co, type).Single(o => J.S(o, "Name") == $"{label} nova");

            // Renaming edits the same row: its id still finds it under the new name, and the count
            // stays at two.
            app.Phone.Tap($"{label} nova");
            app.Phone.Type($"{label} nova", $"{label} renomeada");
            app.Phone.Tap("Salvar");
            Assert.Contains($"{label} renomeada", app.Phone.WaitFor("renomeada"));
            Assert.Equal($"{label} renomeada", J.S(co.Find(type, J.G(made, type + "Id")), "Name"));
            Assert.Equal(2, All(co, type).Length);

            // A row added on the backend after sign-in only shows once the list is opened again.
            // Back leaves the list, and tapping the label reloads it with three items.
            Put(co, type, new { Name = "Outra do servidor", Active = true });
            app.Phone.Back();
            app.Phone.Tap(label);
            Assert.Contains("<list 3 items>", app.Phone.WaitFor("Outra do servidor"));
            // The new row must also reach the local repository the app reads from, not only the
            // screen.
            Assert.Contains("Outra do servidor", type == "Brand"
                ? new Repository<Brand>().GetAll("Name").Select(b => b.Name) : new Repository<Category>().GetAll("Name").Select(c => c.Name));
        }

        [Fact]
        public void ClientListPagesSearchesShowsOnlyActivesAndFilters()
        {
            var email = Email("clients");
            var co = NewCompany(email);
            // Twenty active clients, Cliente 01 to Cliente 20, plus three inactive ones that the
            // first listing must hide.
            for (int n = 1; n <= 20; n++)
                Put(co, "Client", new { Name = $"Cliente {n:00}", ClientType = 2, Active = true });
            for (int n = 1; n <= 3; n++)
                Put(co, "Client", new { Name = $"Inativo {n}", ClientType = 2, Active = false });
            using var app = SignedIn(email);

            app.Phone.Tap("Comercial");
            app.Phone.Tap("Clientes");
            var screen = app.Phone.WaitFor("Cliente 20");
            // Twenty items is the whole active set, and no inactive name appears.
            Assert.Contains("LW <list 20 items>", screen);
            Assert.DoesNotContain("Inativo 1", screen);

            // Unticking the box brings in the inactive rows, so the list grows from 20 to 23.
            app.Phone.Tap("Mostrar somente ativos");
            Assert.Contains("LW <list 23 items>", app.Phone.WaitFor("Inativo 3"));

            // The icon is tapped by the glyph text it shows. It opens the bar whose EntrySearch is
            // typed into next.
            app.Phone.Tap("\\uE8B6");
            // Cliente 1 matches Cliente 10 to Cliente 19, ten names. Neither Cliente 01 nor
            // Cliente 20 contains that text, and no inactive name matches.
            app.Phone.Type("EntrySearch", "Cliente 1");
            screen = app.Phone.WaitFor("<list 10 items>");
            Assert.Contains("Cliente 19", screen);
            Assert.DoesNotContain("Cliente 20", screen);
            app.Phone.Tap("\\uE317");

            // The filter's client picker narrows the list to the one client chosen.
            app.Phone.Tap("\\uE152");
            app.Phone.Tap("LabelSelectClient");
            app.Phone.WaitFor("Cliente 07");
            app.Phone.Tap("Cliente 07");
            app.Phone.Tap("Filtrar");
            screen = app.Phone.WaitFor("<list 1 items>");
            Assert.Contains("Cliente 07", screen);
        }

        [Fact]
        public void ClientDetailLooksUpCnpjAndPostalCodeAndSavesBothKindsOfPerson()
        {
            var email = Email("client");
            var co = NewCompany(email);
            // A salesman user in the company gives the client form's salesman picker someone to
            // choose.
            var salesman = J.G(Put(co, "ApplicationUser", new { FirstName = "Bruno", LastName = "Lima", Email = Email("bruno"), Profile = 1, IsSalesman = true, IsAdmin = false, IsActive = true }), "ApplicationUserId");
            using var app = SignedIn(email);
            app.Phone.Tap("Comercial");
            app.Phone.Tap("Clientes");
            app.Phone.WaitFor("ImageNew");

            // An empty client form reports both the legal name and the trade name as required.
            app.Phone.Tap("ImageNew");
            app.Phone.Tap("Salvar");
            var alert = app.Phone.WaitFor("obrigatório");
            Assert.Contains("Razão social é obrigatório", alert);
            Assert.Contains("Nome fantasia é obrigatório", alert);
            app.Phone.Tap("Fechar");
            // The CNPJ is typed as bare digits. Tapping ImageCNPJ looks it up and fills the
            // address, which is awaited before saving.
            app.Phone.Type("EntryCNPJ", "11222333000181");
            app.Phone.Tap("ImageCNPJ");
            Assert.Contains("AVENIDA PAULISTA", app.Phone.WaitFor("AVENIDA PAULISTA"));
            app.Phone.Tap("Salvar");
            app.Phone.WaitFor("Comercial Exemplo LTDA");
            // Single holds because this is the only client so far. The stored fields hold digits
            // only, without the mask the entry shows.
            var company = All(co, "Client").Single();
            Assert.Equal(("11222333000181", "Comercial Exemplo", "SP", "01310100"),
                (J.S(company, "CPFCNPJ"), J.S(company, "NameFantasy"), J.S(company, "StateInitials"), J.S(company, "PostalCode")));

            app.Phone.Tap("ImageNew");
            app.Phone.Tap("Pessoa física");
            app.Phone.Type("Nome do cliente", "Joana Prado");
            // 12345678900 fails the CPF check digits, so saving is refused. The entry now shows it
            // masked, which is how the next Type finds it and replaces it with a CPF whose digits
            // check.
            app.Phone.Type("CPF", "12345678900");
            app.Phone.Tap("Salvar");
            Assert.Contains("CPF inválido", app.Phone.WaitFor("CPF inválido"));
            app.Phone.Tap("Fechar");
            app.Phone.Type("123.456.789-00", "52998224725");
            // The address is typed without a lookup. The state is picked from a list and saved as
            // its initials.
            app.Phone.Tap("Informar endereço manualmente");
            app.Phone.Type("Endereço", "Rua da Bahia");
            app.Phone.Type("EntryCity", "Belo Horizonte");
            app.Phone.Tap("LabelSelectState");
            app.Phone.Tap("MINAS GERAIS");
            app.Phone.Tap("LabelSelectSalesman");
            app.Phone.Tap("Bruno Lima");
            app.Phone.Tap("Salvar");
            app.Phone.WaitFor("Joana Prado");
            var person = All(co, "Client").Single(o => J.S(o, "Name") == "Joana Prado");
            // The natural person is stored with ClientType 2, the initials MG and the id of the
            // salesman picked.
            Assert.Equal(("52998224725", 2, "MG", salesman), (J.S(person, "CPFCNPJ"), J.I(person, "ClientType"), J.S(person, "StateInitials"), J.G(person, "ApplicationUserId")));

            // An existing company opens with its CNPJ, and saving it again keeps it.
            app.Phone.Tap("Comercial Exemplo LTDA");
            // Reopened, the stored digits are shown with the CNPJ mask.
            Assert.Contains("EntryCNPJ <entry \"11.222.333/0001-81\"", app.Phone.WaitFor("EntryCNPJ"));
            app.Phone.Tap("Salvar");
            app.Phone.WaitFor("== ListClient");
            // Saving without changes still leaves the bare digits in the backend row.
            Assert.Equal("11222333000181", J.S(co.Find("Client", J.G(company, "ClientId")), "CPFCNPJ"));
        }

        [Fact]
        public void ClientEmailsAreCopiedTickedAndSaved()
        {
            var email = Email("mails");
            var co = NewCompany(email);
            // The main email here is the one the copy button puts into the sales order entry.
            var client = J.G(Put(co, "Client", new { Name = "Mercearia Sol", ClientType = 2, Email = "compras@sol.example", Active = true }), "ClientId");
            using var app = SignedIn(email);
            app.Phone.Tap("Comercial");
            app.Phone.Tap("Clientes");
            app.Phone.WaitFor("Mercearia Sol");
            app.Phone.Tap("Mercearia Sol");

            // What is typed and then cancelled is not kept.
            app.Phone.Tap("E-mails para envio de pedidos, boletos e notas");
            // Typed into the fiscal invoice entry and then cancelled, so it must not survive.
            app.Phone.Type("email que irá as NFe", "errado@sol.example");
            app.Phone.Tap("Cancelar");
            app.Phone.Tap("E-mails para envio de pedidos, boletos e notas");
            // On reopening, the fiscal invoice entry is empty again.
            Assert.Contains("<entry \"\" (email que irá as NFe)>", app.Phone.Screen());
            // Tapping [ ] ticks a box. The final assert shows it is the sales order one, since
            // SendMailSales is the only flag saved as true.
            app.Phone.Tap("[ ]");
            app.Phone.Tap("Copiar o e-mail principal");
            Assert.Contains("<entry \"compras@sol.example\" (email que irá receber o(s) pedido(s))>", app.Phone.Screen());
            // The address typed for bank slips is kept, but its box stays unticked. So
            // EmailBankSlip holds the address while SendMailBankSlip is saved false.
            app.Phone.Type("email que irá receber o(s) boleto(s)", "financeiro@sol.example");
            app.Phone.Tap("Confirmar");
            app.Phone.Tap("Salvar");
            app.Phone.WaitFor("== ListClient");

            var saved = co.Find("Client", client);
            // EmailFiscalInvoice stays null, because what was typed for it was cancelled.
            Assert.Equal((true, "compras@sol.example", false, "financeiro@sol.example", null),
                (J.B(saved, "SendMailSales"), J.S(saved, "EmailSales"), J.B(saved, "SendMailBankSlip"), J.S(saved, "EmailBankSlip"), J.S(saved, "EmailFiscalInvoice")));
        }

        [Fact]
        public void ClientWhoseReceivableFallsPastDueShowsItsPendencyAfterTheNextSync()
        {
            var email = Email("pendency");
            var co = NewCompany(email);
            // Due today, the receivable is not yet late, so the client starts without a pendency.
            var client = Debtor(co, "Padaria Devedora", DateTime.Today, 150m);
            using var app = SignedIn(email);
            // RepositoryClient reads the client row the app stored locally when it synced at
            // sign-in.
            Assert.False(new RepositoryClient().GetById(client).HasPendency);
            // The backend row is moved ten days into the past under the gate. The app only learns
            // of this on the next sync.
            lock (AppHarness.Store.Gate)
                co.All("AccountsReceivableRelease").Single()["DateScheduled"] = J.Str(DateTime.Today.AddDays(-10));
            app.Phone.Tap("Sincronizar");
            app.Phone.WaitFor("Sincronizado com sucesso");
            app.Phone.Tap("Fechar");

            app.Phone.Tap("Comercial");
            app.Phone.Tap("Clientes");
            app.Phone.WaitFor("Padaria Devedora");
            // After the sync, the local row carries the pendency.
            Assert.True(new RepositoryClient().GetById(client).HasPendency);
            app.Phone.Tap("\\uE263");

            Assert.Contains("R$ 150,00", app.Phone.WaitFor("== PopUpAccountsReceivableReleasePendency"));
        }

        [Fact]
        public void ReceivablesAfterSigningOutAndInAsAnotherCompanyAreThatCompanys()
        {
            var (first, second) = (Email("first"), Email("second"));
            // Each email gets its own company with one debtor owing 80. The names differ, so the
            // list shows whose data is on screen.
            foreach (var (email, name) in new[] { (first, "Padaria Antiga"), (second, "Padaria Nova") })
                Debtor(NewCompany(email), name, DateTime.Today, 80m);
            using var app = SignedIn(first);
            app.Phone.Tap("Financeiro");
            app.Phone.Tap("Contas a receber");
            // The receivables list shows client names upper-cased.
            app.Phone.WaitFor("PADARIA ANTIGA");
            app.Phone.Tap(@"\uE5CD");
            app.Phone.WaitFor("== ListMenus");
            app.Phone.Tap(@"\uE5CD");
            app.Phone.Tap("belleNo");
            app.Phone.Tap("Sair");
            app.Phone.Tap("Sim");
            app.Phone.WaitFor("== Login");
            // The second company signs in on the same device. The test waits for its sync to
            // finish before opening the list.
            app.Phone.Type("EntryEmail", second);
            app.Phone.Tap("Fechar");
            app.Phone.Type("EntryPassword", "segredo");
            app.Phone.WaitFor("Sincronizado com sucesso");
            app.Phone.Tap("Fechar");

            app.Phone.Tap("Financeiro");
            app.Phone.Tap("Contas a receber");
            var list = app.Phone.WaitFor("PADARIA NOVA");
            Assert.Contains("PADARIA NOVA", list);
            // The first company's client must be gone: nothing kept from the earlier session shows
            // in this one.
            Assert.DoesNotContain("PADARIA ANTIGA", list);
        }

        [Fact]
        public void ProductListPagesSearchesAndShowsPhotos()
        {
            var email = Email("products");
            var co = NewCompany(email);
            var (brand, category, unit) = Catalog(co);
            // Eighteen numbered products, plus one with a photo whose URLs point at the local
            // host.
            for (int n = 1; n <= 18; n++)
                Put(co, "Product", new { Name = $"Produto {n:00}", Price = 10m + n, BrandId = brand, CategoryId = category, TypeUnitId = unit, Active = true });
            var photo = J.G(Put(co, "Product", new { Name = "Vitrine", Price = 5m, BrandId = brand, CategoryId = category, TypeUnitId = unit, Active = true, Photo1 = "http://127.0.0.1/vitrine.jpg", PhotoThumbnail1 = "http://127.0.0.1/vitrine.jpg" }), "ProductId");
            using var app = SignedIn(email);

            app.Phone.Tap("Comercial");
            app.Phone.Tap("Produto");
            // 19 items: the 18 numbered products and Vitrine.
            Assert.Contains("LW <list 19 items>", app.Phone.WaitFor("Vitrine"));

            // The photo is tapped by the product's id, and its popup holds the single photo given.
            app.Phone.Tap(photo.ToString());
            Assert.Contains("ScrollViewPhotos <list 1 items>", app.Phone.WaitFor("== PopUpPhoto"));
            app.Phone.Back();

            app.Phone.Tap("\\uE8B6");
            // Produto 1 matches Produto 10 to Produto 18, nine rows. Vitrine doesn't match.
            app.Phone.Type("EntrySearch", "Produto 1");
            var screen = app.Phone.WaitFor("<list 9 items>");
            Assert.Contains("Produto 18", screen);
            Assert.DoesNotContain("Vitrine", screen);
        }

        [Fact]
        public void ProductSearchKeepsItsResultsWhenTheActivesBoxIsToggled()
        {
            var email = Email("productsearch");
            var co = NewCompany(email);
            var (brand, category, unit) = Catalog(co);
            // Produto 18 is the only inactive product.
            for (int n = 1; n <= 18; n++)
                Put(co, "Product", new { Name = $"Produto {n:00}", Price = 10m + n, BrandId = brand, CategoryId = category, TypeUnitId = unit, Active = n != 18 });
            using var app = SignedIn(email);
            // Tapping Online switches the app offline, so the list and search below run on local
            // data.
            app.Phone.Tap("Online");
            app.Phone.WaitFor("Você alterou o status para Offline");
            app.Phone.Tap("Fechar");
            app.Phone.Tap("Comercial");
            app.Phone.Tap("Produto");
            app.Phone.WaitFor("Produto 17");

            // Offline, a product saved while the search bar is open brings the header back beside the bar.
            app.Phone.Tap("\\uE8B6");
            app.Phone.Tap("Produto 05");
            app.Phone.Tap("Salvar");
            // The actives box appearing is what shows that the header is back.
            app.Phone.WaitFor("Mostrar somente ativos");
            // Among active products, Produto 1 matches Produto 10 to Produto 17: eight rows.
            app.Phone.Type("EntrySearch", "Produto 1");
            Assert.Contains("LW <list 8 items>", app.Phone.WaitFor("<list 8 items>"));

            // Unticking actives keeps the search text. Produto 18 joins for nine rows, and Produto
            // 05 still doesn't match.
            app.Phone.Tap("Mostrar somente ativos");
            var screen = app.Phone.WaitFor("CheckBoxActives [ ]");
            Assert.Contains("LW <list 9 items>", screen);
            Assert.Contains("Produto 18", screen);
            Assert.DoesNotContain("Produto 05", screen);

            app.Phone.Tap("\\uE317");
            Assert.Contains("LW <list 18 items>", app.Phone.WaitFor("Produto 18"));
        }

        [Fact]
        public void ProductIsMadeWithItsPickersPhotoAndTaxData()
        {
            // A temporary folder holds one small PNG. BELLENO_GALLERY, set for the whole process,
            // points the app's gallery at it, so Escolher da galeria below picks cha.png.
            var gallery = Directory.CreateTempSubdirectory("belleno-gallery").FullName;
            File.WriteAllBytes(Path.Combine(gallery, "cha.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            Environment.SetEnvironmentVariable("BELLENO_GALLERY", gallery);
            var email = Email("product");
            var co = NewCompany(email);
            var (brand, category, unit) = Catalog(co);
            // An NCM row gives the fiscal picker an entry to choose.
            var ncm = J.G(Put(co, "TributeNCM", new { NCM = "21069090", Description = "Preparações alimentícias", Active = true }), "TributeNCMId");
            using var app = SignedIn(email);
            app.Phone.Tap("Comercial");
            app.Phone.Tap("Produto");
            app.Phone.WaitFor("ImageNew");

            app.Phone.Tap("ImageNew");
            app.Phone.Tap("Salvar");
            // The required messages come in this order, one per line. Replace drops carriage
            // returns so the match works with either line ending.
            Assert.Contains("Nome do produto/serviço é obrigatório\"\n  \"Marca obrigatório\"\n  \"Categoria obrigatório\"\n  \"Informe o Valor de venda\"\n  \"Tipo de unidade obrigatório",
                app.Phone.WaitFor("obrigatório").Replace("\r", ""));
            app.Phone.Tap("Fechar");
            app.Phone.Type("EntryName", "Chá verde 100 g");
            app.Phone.Tap("LabelTypeProductSelected");
            app.Phone.Tap("Serviço");
            app.Phone.Tap("LabelSelecionarBrand");
            app.Phone.Tap("Serra Azul");
            app.Phone.Tap("LabelCategorySelected");
            app.Phone.Tap("Mercearia");
            app.Phone.Tap("LabelSelecionarTypeUnit");
            app.Phone.Tap("UN - Unidade");
            // The price entry is found by what it shows, R$ 0,00. It is given 12,50, which is
            // stored as 12.5.
            app.Phone.Type("R$ 0,00", "12,50");
            app.Phone.Tap("CachedImagePhoto1");
            app.Phone.Tap("Escolher da galeria");
            app.Phone.Tap("Dados fiscais (NCM, CFOP, alíquotas)");
            app.Phone.Tap("LabelSelectNCM");
            app.Phone.Tap("21069090");
            app.Phone.Type("CFOP dentro do estado", "5102");
            // Salvar is tapped twice: once for the fiscal data popup opened above the product,
            // then once for the product.
            app.Phone.Tap("Salvar");
            app.Phone.Tap("Salvar");

            Assert.Contains("== ListProduct", app.Phone.WaitFor("Chá verde 100 g"));
            var saved = All(co, "Product").Single();
            // Picking Serviço stores TypeProduct 1. The NCM code is copied onto the product beside
            // its id, and the CFOP is stored as an integer.
            Assert.Equal((1, brand, category, unit, ncm, "21069090", 5102, 12.5m),
                (J.I(saved, "TypeProduct"), J.G(saved, "BrandId"), J.G(saved, "CategoryId"), J.G(saved, "TypeUnitId"), J.G(saved, "TributeNCMId"), J.S(saved, "NCM"), J.I(saved, "CFOPInState"), J.M(saved, "Price")));
            // The photo was uploaded: Photo1 holds a served file URL ending in the gallery file
            // name, and the local row records HasPhoto1.
            Assert.Matches("^https://127.0.0.1:[0-9]+/files/.+/cha.png$", J.S(saved, "Photo1"));
            Assert.True(new RepositoryProduct().GetById(J.G(saved, "ProductId")).HasPhoto1);

            // Opened again, it shows what was picked.
            app.Phone.Tap("Chá verde 100 g");
            var screen = app.Phone.WaitFor("== PopUpDetailProduct");
            // On the reopened form, the unit is shown by its initials, UN.
            foreach (var shown in new[] { "LabelTypeProductSelected \"Serviço\"", "LabelSelecionarBrand \"Serra Azul\"", "LabelCategorySelected \"Mercearia\"", "LabelSelecionarTypeUnit \"UN\"" })
                Assert.Contains(shown, screen);

            // Edited, it saves again and keeps its photo.
            app.Phone.Type("EntryName", "Chá verde 200 g");
            app.Phone.Tap("Salvar");
            app.Phone.WaitFor("• Chá verde 200 g");
            // There is still a single product. The edit changed the name in place, and the photo
            // URL is the one saved first.
            var edited = All(co, "Product").Single();
            Assert.Equal(("Chá verde 200 g", J.S(saved, "Photo1")), (J.S(edited, "Name"), J.S(edited, "Photo1")));
        }

        [Fact]
        public void CatalogLinkGoesToTheShareSheet()
        {
            var email = Email("catalog");
            var co = NewCompany(email);
            var (brand, category, unit) = Catalog(co);
            Put(co, "Product", new { Name = "Café 500 g", Price = 18.9m, BrandId = brand, CategoryId = category, TypeUnitId = unit, Active = true });
            using var app = SignedIn(email);
            app.Phone.Tap("Comercial");
            app.Phone.Tap("Produto");
            app.Phone.WaitFor("Café 500 g");

            // DeviceLines is created before the tap so that the share line is captured.
            using var device = new DeviceLines();
            app.Phone.Tap("ImageCatalog");

            // Of the captured output, only the one line starting with [device] share is kept.
            var link = device.WaitFor("share").Split('\n').Single(l => l.StartsWith("[device] share")).Trim();
            Assert.StartsWith("[device] share \"Nosso catálogo de produtos\": Acesse aqui o nosso catálogo: http", link);
            // The link must name the PDF, and a file called catalogo.pdf must exist among the
            // store's files.
            Assert.Contains(AppHarness.Store.Files.Values, f => f.Name == "catalogo.pdf" && link.Contains("catalogo.pdf"));
        }

        [Fact]
        public void StockListsTheActiveProductsPageByPage()
        {
            var email = Email("stock");
            var co = NewCompany(email);
            var (brand, category, unit) = Catalog(co);
            // Seventeen products whose stock equals their number. Item 03 alone is inactive.
            for (int n = 1; n <= 17; n++)
                Put(co, "Product", new { Name = $"Item {n:00}", Price = 1m, QuantityStock = n, BrandId = brand, CategoryId = category, TypeUnitId = unit, Active = n != 3 });
            using var app = SignedIn(email);

            app.Phone.Tap("Estoque");
            var screen = app.Phone.WaitFor("Item 17");

            // Sixteen rows: seventeen less the inactive one.
            Assert.Contains("LW <list 16 items>", screen);
            Assert.DoesNotContain("Item 03", screen);
            // Each row shows unit, brand and category, then the stock quantity, which is 17 for
            // Item 17.
            Assert.Contains("\"UN | Serra Azul | Mercearia\"\n    \"17\"", screen.Replace("\r", ""));
        }

        [Fact]
        public void ScheduledVisitsAreMadeListedEditedVisitedAndDeleted()
        {
            var email = Email("visits");
            var co = NewCompany(email);
            var client = J.G(Put(co, "Client", new { Name = "Empório Lima", ClientType = 2, Street = "Rua A", Number = "10", Active = true }), "ClientId");
            var salesman = J.G(Put(co, "ApplicationUser", new { FirstName = "Bruno", LastName = "Lima", Email = Email("bruno"), Profile = 1, IsSalesman = true, IsAdmin = false, IsActive = true }), "ApplicationUserId");
            // The names are indexed like DayOfWeek, where Sunday is 0. So days[today] is today's
            // name, and (today + 1) % 7 wraps Saturday round to Sunday.
            var days = new[] { "Domingo", "Segunda-feira", "Terça-feira", "Quarta-feira", "Quinta-feira", "Sexta-feira", "Sábado" };
            var today = (int)DateTime.Today.DayOfWeek;
            using var app = SignedIn(email);

            app.Phone.Tap("ImageScheduled");
            app.Phone.Tap("Novo agendamento");
            app.Phone.WaitFor("Empório Lima");
            app.Phone.Tap("Empório Lima");
            app.Phone.Tap("LabelSelectDayWeek");
            app.Phone.Tap(days[(today + 1) % 7]);
            app.Phone.Tap("Salvar");
            // A weekday other than the start date's is refused. The message quotes the chosen name
            // in lower case.
            Assert.Contains($"Escolha no calendário um dia que seja {days[(today + 1) % 7].ToLower()}", app.Phone.WaitFor("Escolha no calendário"));
            app.Phone.Tap("Fechar");
            app.Phone.Tap("LabelSelectDayWeek");
            app.Phone.Tap(days[today]);
            // Weekly from today up to 14 days ahead gives three visits: today, today + 7 and today
            // + 14. That is the count of three checked below.
            app.Phone.Type("DatePickerEnd", DateTime.Today.AddDays(14).ToString("yyyy-MM-dd"));
            app.Phone.Type("TimePickerScheduled", "23:30");
            app.Phone.Tap("LabelSelectSalesman");
            app.Phone.Tap("Bruno Lima");
            app.Phone.Type("Observações (opcional)", "Levar catálogo");
            app.Phone.Tap("Salvar");

            // The list first shows one visit, today's, while the store holds all three for this
            // client and salesman.
            var screen = app.Phone.WaitFor("1 agendamento(s)");
            Assert.Contains($"{DateTime.Today:dd/MM/yyyy} 23:30 - Semanal", screen);
            Assert.Contains("Vendedor: Bruno Lima", screen);
            Assert.Equal(3, All(co, "Scheduled").Count(s => J.G(s, "ApplicationUserId") == salesman && J.G(s, "ClientId") == client));

            // Filtering up to 14 days ahead brings the other two visits into the list.
            app.Phone.Tap("\\uE152");
            app.Phone.Type("DatePickerEnd", DateTime.Today.AddDays(14).ToString("yyyy-MM-dd"));
            app.Phone.Tap("Filtrar");
            app.Phone.WaitFor("3 agendamento(s)");

            app.Phone.Tap("\\uE3C9");
            app.Phone.Type("Levar catálogo", "Levar amostras");
            app.Phone.Tap("Salvar");
            app.Phone.WaitFor("3 agendamento(s)");
            var first = All(co, "Scheduled").OrderBy(s => J.D(s, "DateScheduled")).First();
            Assert.Equal("Levar amostras", J.S(first, "Observation"));

            app.Phone.Tap("\\uE177");
            app.Phone.Tap("Salvar");
            app.Phone.WaitFor("== PopUpScheduledDetail");
            Assert.Equal(2, J.I(co.Find("Scheduled", J.G(first, "ScheduledId")), "StatusScheduled"));

            app.Phone.Tap("\\uE5CD");
            app.Phone.Tap("Comercial");
            app.Phone.Tap("Clientes");
            app.Phone.WaitFor("Empório Lima");
            app.Phone.Tap("Empório Lima");
            app.Phone.Tap("Agendamentos");
            app.Phone.WaitFor("== PopUpScheduledDetail");
            Assert.Contains("LW <list 3 items>", app.Phone.Screen());
            // From the client's own visits, a single confirmed delete removes all three, both from
            // the list and from the store.
            app.Phone.Tap("\\uEA4C");
            app.Phone.Tap("Sim");
            Assert.Contains("LW <list 0 items>", app.Phone.WaitFor("<list 0 items>"));
            Assert.Empty(All(co, "Scheduled"));
        }

        [Fact]
        public void ScheduledVisitsFilterAgainAfterAListingFails()
        {
            var email = Email("visitsretry");
            var co = NewCompany(email);
            // The one visit lies three days ahead, outside the first listing, which shows none.
            var client = J.G(Put(co, "Client", new { Name = "Empório Lima", ClientType = 2, Active = true }), "ClientId");
            Put(co, "Scheduled", new { ClientId = client, DateScheduled = DateTime.Today.AddDays(3).AddHours(10), TypeScheduled = 3, StatusScheduled = 0 });
            using var app = SignedIn(email);
            app.Phone.Tap("ImageScheduled");
            app.Phone.WaitFor("0 agendamento(s)");

            // The session expires, so the listing that the filter asks for fails once.
            System.Collections.Generic.Dictionary<string, Guid> tokens;
            // The tokens are copied under the gate and then cleared, so the app's session is
            // refused and the next listing fails.
            lock (AppHarness.Store.Gate)
            {
                tokens = new(AppHarness.Store.Tokens);
                AppHarness.Store.Tokens.Clear();
            }
            app.Phone.Tap("\\uE152");
            // An end date seven days ahead covers the visit at three days.
            app.Phone.Type("DatePickerEnd", DateTime.Today.AddDays(7).ToString("yyyy-MM-dd"));
            app.Phone.Tap("Filtrar");
            app.Phone.WaitFor("Erro ao tentar listar a agenda");
            app.Phone.Tap("Fechar");
            // Putting the copied tokens back under the gate restores the session.
            lock (AppHarness.Store.Gate)
                foreach (var (token, user) in tokens)
                    AppHarness.Store.Tokens[token] = user;

            // The filter runs again without retyping the date. It now lists the one visit, so the
            // failed attempt left the filter usable.
            app.Phone.Tap("\\uE152");
            app.Phone.Tap("Filtrar");
            Assert.Contains("Empório Lima", app.Phone.WaitFor("1 agendamento(s)"));
        }

    }

    // The rules the product screens rest on.
    [Collection("app")]
    public class CommercialRulesTests
    {
        /// <summary>
        /// Joining the app collection means xUnit runs these tests apart from, not in parallel
        /// with, the collection's other classes. The shared AppStorage fixture comes in through the
        /// constructor.
        /// </summary>
        public CommercialRulesTests(AppStorage storage)
        {
        }

        /// <summary>
        /// Attributes can't hold decimal, so the price arrives as a double and is cast. With a
        /// valid name and brand, category and unit all set, there are no errors and the joined
        /// string is empty. Ca has two characters and a price of 0, so five messages come back in
        /// the validator's order.
        /// </summary>
        [Theory]
        [InlineData("Café 500 g", true, 18.9, "")]
        [InlineData("Ca", false, 0, "Nome do produto/serviço precisa ter no mínimo 3 e máximo 150 caracteres|Marca obrigatório|Categoria obrigatório|Informe o Valor de venda|Tipo de unidade obrigatório")]
        public void ProductNeedsNameBrandCategoryPriceAndUnit(string name, bool registers, double price, string errors)
        {
            // A CompanyId is always set, so the error lists depend only on the fields the case
            // varies.
            var product = new Product { Name = name, Price = (decimal)price, CompanyId = Guid.NewGuid() };
            if (registers)
                (product.BrandId, product.CategoryId, product.TypeUnitId) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());

            Assert.Equal(errors, string.Join("|", new ProductFluentValidation().Validate(product).Errors.Select(e => e.ErrorMessage)));
        }
    }
}
