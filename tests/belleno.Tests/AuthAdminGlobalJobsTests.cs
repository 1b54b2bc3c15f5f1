/*
 * Authentication, administration and global-screen tests that each prepare data in the backend
 * store, drive the app with taps and typing, then check three places: the screen text, the app's
 * own SQLite tables read through the app's repositories, and the store's records, such as the
 * outbox, passwords, tokens and company JSON. Every test opens a fresh AppHarness with its own
 * data folder, but all of them share the single in-process backend, so new accounts get unique
 * emails. Store reads and writes take Store.Gate because the backend answers the app's requests on
 * other threads. Restart quits and starts the app again on the same data folder, which shows what
 * persists.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using _belleno.Model.Commercial;
using _belleno.Repository;
using Backend;
using Xamarin.Forms;
using Xunit;

namespace belleno.Tests
{
    // Jobs of the authentication, administration and global screens, each driven on the device from the start.
    public class AuthAdminGlobalJobsTests
    {
        /// <summary>
        /// Every account made by NewAccount signs in with this password, not the seed's "segredo"
        /// that AppHarness.SignIn defaults to, so tests on their own accounts pass it explicitly.
        /// </summary>
        const string Password = "segredo1";

        // A company of its own (the administrator signs in with Password), for jobs that change the account,
        // the company or its subscription; guest companies see the "Assinar plano" frame.
        static CompanyData NewAccount(string email, bool guest = false, Guid? plan = null)
        {
            lock (AppHarness.Store.Gate)
                return AppHarness.Store.CreateAccount(null, "Conta " + email.Split('@')[0], email, "11987650000", Password, plan, guest, 30).Co;
        }

        /// <summary>
        /// The name is padded with hex digits of a new Guid and cut to 16 characters. "lembrete" (8
        /// characters) gets 8 random digits and "avulso" gets 10. Emails stay distinct in the
        /// shared store, which CompanyByEmail and UserByEmail search by address.
        /// </summary>
        static string Email(string name) => $"{name}{Guid.NewGuid():N}".Substring(0, 16) + "@example.com";

        /// <summary>
        /// Runs the read under the store's lock and returns what it produced. The returned value is
        /// taken inside the lock, but any store object it refers to may still change afterwards.
        /// </summary>
        static T Locked<T>(Func<T> read) { lock (AppHarness.Store.Gate) return read(); }

        static void SetUsersActive(CompanyData co, bool active)
        {
            // The app only learns the new state at its next synchronization, which is why callers
            // tap "Sincronizar" after this.
            lock (AppHarness.Store.Gate)
                foreach (var user in co.All("ApplicationUser"))
                    user["IsActive"] = active;
        }

        // Signs in and closes the synchronization, whatever the start shows next.
        static void SignInOwnAccount(AppHarness app, string email)
        {
            app.Phone.Type("EntryEmail", email);
            // Typing the email alone makes the app show a message, which the logoff test checks
            // reads "Informe os dados...". It must be closed before the password field can be
            // reached.
            app.Phone.Tap("Fechar");
            app.Phone.Type("EntryPassword", Password);
            app.Phone.WaitFor("Sincronizado com sucesso");
            // Unlike AppHarness.SignIn, this does not wait for the dashboard, because a guest's
            // start shows the welcome carousel instead.
            app.Phone.Tap("Fechar");
        }

        // Taps "Próximo" through the welcome carousel and explores the app.
        static void CloseWelcome(AppHarness app)
        {
            app.Phone.WaitFor("== PopWelcomGuest");
            // The screen is read again on each pass, so the loop stops as soon as the carousel's
            // last page offers "Explorar o 360".
            while (!app.Phone.Screen().Contains("Explorar o 360"))
                app.Phone.Tap("Próximo");
            app.Phone.Tap("Explorar o 360");
        }

        [Fact]
        public void PasswordReminderAsksForTheEmailThenMailsANewPasswordThatSignsIn()
        {
            var email = Email("lembrete");
            NewAccount(email);
            using var app = new AppHarness();

            // With the email field still empty, the reminder only asks for an address and mails
            // nothing.
            app.Phone.Tap("Esqueceu a senha?");
            Assert.Contains("Informe seu e-mail para receber uma nova senha", app.Phone.WaitFor("Informe seu e-mail"));
            app.Phone.Tap("Fechar");
            app.Phone.Type("EntryEmail", email);
            app.Phone.Tap("Fechar");
            app.Phone.Tap("Esqueceu a senha?");

            Assert.Contains($"Uma nova senha foi enviado para {email}", app.Phone.WaitFor("Uma nova senha"));
            app.Phone.Tap("Fechar");
            // Last picks the newest mail to this address, since other tests may have mailed
            // others. The test then takes the new password from the body's final word.
            var mail = Locked(() => AppHarness.Store.Outbox.Last(m => (string)m["To"] == email));
            Assert.Contains("LabelNameFantasy", app.SignIn(email, mail["Body"].ToString().Split(' ').Last()));
        }

        [Fact]
        public void SynchronizeFromTheDashboardBringsWhatTheBackendGained()
        {
            using var app = new AppHarness();
            app.SignIn();
            // The random suffix keeps this client apart from those left by other tests in the seed
            // company, which every run shares.
            var name = "Cliente Sync " + Guid.NewGuid().ToString("N").Substring(0, 6);
            lock (AppHarness.Store.Gate)
                AppHarness.Store.CompanyByEmail("ana@example.com").Put("Client", new JsonObject
                {
                    ["Name"] = name, ["NameFantasy"] = name, ["ClientType"] = 1, ["CPFCNPJ"] = "11222333000181", ["Active"] = true
                });

            app.Phone.Tap("Sincronizar");
            app.Phone.WaitFor("Sincronizado com sucesso");
            app.Phone.Tap("Fechar");

            Assert.Contains("== MainPage", app.Phone.WaitFor("LabelNameFantasy"));
            // The client is read from the app's local database, so it proves the synchronization
            // stored it and not only showed it.
            Assert.Contains(new Repository<Client>().GetAll(), c => c.Name == name);
        }

        [Fact]
        public void BlockedUserLandsOnAccessBlockedAndGetsBackInOnceReactivated()
        {
            var email = Email("bloqueio");
            var co = NewAccount(email);
            using var app = new AppHarness();
            app.SignIn(email, Password);

            // Users are deactivated only in the store. The app sees the block after the
            // synchronization that follows.
            SetUsersActive(co, false);
            app.Phone.Tap("Sincronizar");
            app.Phone.WaitFor("Sincronizado com sucesso");
            app.Phone.Tap("Fechar");
            app.Phone.WaitFor("== AccessBlocked");
            // Back must not leave the blocked screen.
            app.Phone.Back();
            Assert.Contains("== AccessBlocked", app.Phone.Screen());
            // After a restart the app opens on the blocked screen again, so the block is kept in
            // the app's local data.
            app.Restart();
            Assert.Contains("== AccessBlocked", app.Phone.WaitFor("== AccessBlocked"));

            app.Phone.Tap("Toque aqui para tentar novamente");
            // Retrying while users are still inactive keeps the app blocked. After
            // SetUsersActive(co, true), the same retry reaches the dashboard.
            Assert.Contains("Seu acesso continua bloqueado", app.Phone.WaitFor("Seu acesso continua bloqueado"));
            app.Phone.Tap("Fechar");
            SetUsersActive(co, true);
            app.Phone.Tap("Toque aqui para tentar novamente");

            Assert.Contains("== MainPage", app.Phone.WaitFor("LabelNameFantasy"));
        }

        [Fact]
        public void DashboardShowsTheBackendFiguresAndKeepsTheDarkThemeAcrossARestart()
        {
            var email = Email("painel");
            var co = NewAccount(email);
            // One client, one product and one sale, so each dashboard counter should read "1".
            lock (AppHarness.Store.Gate)
            {
                co.Put("Client", new JsonObject { ["Name"] = "Cliente Painel", ["ClientType"] = 1, ["Active"] = true });
                co.Put("Product", new JsonObject { ["Name"] = "Produto Painel", ["Price"] = 150, ["QuantityStock"] = 7, ["TypeProduct"] = 0, ["Active"] = true });
                co.Put("Sale", new JsonObject { ["Number"] = 1, ["ValueFinalSaleWithDiscount"] = 150 });
            }
            using var app = new AppHarness();
            app.SignIn(email, Password);

            var screen = app.Phone.WaitFor("LabelQuantityProduct");
            Assert.Contains("LabelQuantityClientsActives \"1\"", screen);
            Assert.Contains("LabelQuantityProduct \"1\"", screen);
            Assert.Contains("LabelQuantitySalesHistoric \"1\"", screen);
            app.Phone.Tap("Gráfico");
            // The sale's 150 shows as "150,00" because the app's UI thread runs with pt-BR, whose
            // decimal separator is a comma.
            Assert.Contains("LabelToday \"150,00\"", app.Phone.Screen());

            // Application resources are read on the app's UI thread through Ui.Invoke, which waits
            // for the result. Both sides go through ToHex so the colors compare in one format.
            string Background() => app.Phone.Ui.Invoke(() => ((Color)Application.Current.Resources["BackgroundColorDefault"]).ToHex());
            app.Phone.Tap("Tema");
            Assert.Equal(Color.FromHex("#394148").ToHex(), Background());
            app.Restart();
            app.Phone.WaitFor("LabelNameFantasy");
            // The dark color comes back after the restart, so the theme choice is stored by the
            // app.
            Assert.Equal(Color.FromHex("#394148").ToHex(), Background());
        }

        // Cancelling a sale from its summary builds the main page to open the sales history: it opens once, so one back
        // returns to the dashboard.
        [Fact]
        public void MainPageBuiltForTheSalesHistoryOpensItOnce()
        {
            using var app = new AppHarness();
            app.SignIn();

            // The page is built on the UI thread the way a cancelled sale builds it, asking to
            // open the sales history directly.
            app.Phone.Ui.Invoke(() => Application.Current.MainPage = new _belleno.View.Global.MainPage(_belleno.Common.Enums.EDirectTo.ListaHistorySales, false));
            app.Phone.WaitFor("== ListHistoryCommercial");
            // One back must return to the dashboard. If the history had been pushed twice, this
            // would land on a second copy of it.
            app.Phone.Back();

            Assert.Contains("== MainPage", app.Phone.WaitFor("LabelNameFantasy"));
        }

        [Fact]
        public void GuestOfTheLooseBankSlipPlanGetsTheLooseHomeAtEveryStart()
        {
            var email = Email("avulso");
            using var app = new AppHarness();

            app.Phone.Tap("Cadastre-se e teste grátis");
            app.Phone.WaitFor("Informe seu nome");
            // The fields are found by their placeholders. Through PhoneDevice these are plain
            // strings, and only the Phone's command line needs quotes around names with spaces.
            app.Phone.Type("Informe seu nome", "Dora Avulsa");
            app.Phone.Type("Seu e-mail", email);
            app.Phone.Type("(xx) x xxxx-xxxx", "11987651111");
            app.Phone.Tap("LabelSelectPlan");
            app.Phone.Tap("Boleto Avulso");
            app.Phone.Tap("Entrar e testar grátis");
            app.Phone.WaitFor("Sincronizado com sucesso");
            app.Phone.Tap("Fechar");
            // The trial's end date is read from the store's company record, so the welcome text is
            // checked against the backend's own value in dd/MM/yyyy form.
            var trialEnd = Locked(() => J.D(AppHarness.Store.CompanyByEmail(email).Company, "DateExpireIn"));
            Assert.Contains($"Seu período de testes vai até {trialEnd:dd/MM/yyyy}", app.Phone.WaitFor("== PopWelcomGuest"));
            CloseWelcome(app);

            var screen = app.Phone.WaitFor("LabelBalanceBankSlip");
            Assert.Contains("== MainPageLooseBankSlip", screen);
            Assert.Contains("LabelPlan \"Assinar plano\"", screen);
            Assert.Contains("LabelBalanceBankSlip \"R$ 0,00\"", screen);
            app.Phone.Tap("Mais");
            Assert.Contains("Saldo e transferência dos boletos pagos", app.Phone.WaitFor("Boletos avulso"));
            // The loose bank-slip home must come back at the next start as well, not only right
            // after sign-up.
            app.Restart();
            Assert.Contains("== MainPageLooseBankSlip", app.Phone.WaitFor("LabelNameFantasy"));
        }

        [Theory]
        [InlineData("ana@example.com", "segredo", true)]
        [InlineData("bruno@example.com", "vendas1", false)]
        public void MenusListWhatTheUserMaySee(string email, string password, bool admin)
        {
            using var app = new AppHarness();
            // Only the administrator's dashboard shows the "Administração" menu, as the admin
            // column of the data rows says.
            Assert.Equal(admin, app.SignIn(email, password).Contains("\"Administração\""));

            app.Phone.Tap("Comercial");
            var commercial = app.Phone.WaitFor("Histórico comercial");

            // Brand and category entries are for administrators only, while every user sees
            // products.
            Assert.Equal(admin, commercial.Contains("Marca"));
            Assert.Equal(admin, commercial.Contains("Categoria"));
            Assert.Contains("Produto", commercial);
            app.Phone.Tap("Histórico comercial");
            Assert.Contains("== ListHistoryCommercial", app.Phone.WaitFor("== ListHistoryCommercial"));
        }

        [Fact]
        public void ReportListShowsAsManyReportsAsTheDashboardCountsAndOpensOne()
        {
            using var app = new AppHarness();
            // The count comes from the dashboard line holding LabelQuantityReports, taken as the
            // text between its first pair of quotes. For example, LabelQuantityReports "12" gives
            // "12", and the list must then read LW <list 12 items>.
            var count = app.SignIn().Split('\n').First(l => l.Contains("LabelQuantityReports")).Split('"')[1];

            app.Phone.Tap("Relatórios");
            var screen = app.Phone.WaitFor("Relatórios geral");

            Assert.Contains($"LW <list {count} items>", screen);
            app.Phone.Tap("Top 30 clientes");
            Assert.Contains("== ReportTopClients", app.Phone.WaitFor("== ReportTopClients"));
        }

        [Fact]
        public void MyAccountChangesThePasswordOnlyWhenTheConfirmationMatchesAndRefreshesTheToken()
        {
            var email = Email("conta");
            NewAccount(email);
            using var app = new AppHarness();
            app.SignIn(email, Password);

            app.Phone.Tap("LabelSalesman");
            // The screen prints the label, a line break, two spaces and the value in quotes. This
            // checks that the account screen shows the signed-in email as its login.
            Assert.Contains($"\"Login\"\n  \"{email}\"", app.Phone.WaitFor("Trocar minha senha"));
            app.Phone.Tap("\\uE5CD");

            // Reopens the account screen each time, because a failed attempt is closed before the
            // next one starts.
            void ChangePassword(string confirmation)
            {
                app.Phone.Tap("LabelSalesman");
                app.Phone.WaitFor("Trocar minha senha");
                app.Phone.Type("Senha atual", Password);
                app.Phone.Type("Nova senha", "novasenha9");
                app.Phone.Type("Confirme a nova senha", confirmation);
                app.Phone.Tap("Trocar minha senha");
            }
            ChangePassword("outrasenha");
            // A confirmation that differs from the new password is refused, and the store's
            // password is only checked after the matching attempt.
            Assert.Contains("Nova senha e confirma nova senha não conferem", app.Phone.WaitFor("não conferem"));
            app.Phone.Tap("Fechar");
            app.Phone.Tap("\\uE5CD");
            ChangePassword("novasenha9");
            Assert.Contains("Senha atualizada com sucesso", app.Phone.WaitFor("Senha atualizada"));
            app.Phone.Tap("Fechar");
            // The user id comes from the app's local table, and the store must then hold the new
            // password under that same id.
            var userId = new RepositoryApplicationUser().GetFirst().ApplicationUserId;
            Assert.Equal("novasenha9", Locked(() => AppHarness.Store.Passwords[userId]));

            var token = new RepositoryApplicationUser().GetFirst().AccessToken;
            app.Phone.Tap("LabelSalesman");
            app.Phone.WaitFor("Atualizar Token");
            app.Phone.Tap("Atualizar Token");
            Assert.Contains("Token atualizado com sucesso", app.Phone.WaitFor("Token atualizado"));
            var refreshed = new RepositoryApplicationUser().GetFirst().AccessToken;
            // The refresh must change the local token, and the store must map the new token to the
            // same user.
            Assert.NotEqual(token, refreshed);
            Assert.Equal(userId, Locked(() => AppHarness.Store.Tokens[refreshed]));
        }

        [Fact]
        public void UsersScreenAddsAnAdministratorWithTheChosenProfile()
        {
            var email = Email("usuario");
            using var app = new AppHarness();
            app.SignIn();
            app.Phone.Tap("Administração");
            app.Phone.Tap("Usuários 360");
            app.Phone.WaitFor("bruno@example.com");

            app.Phone.Tap("ImageNew");
            // Saving an empty form must be refused before any field is filled.
            app.Phone.Tap("Salvar");
            Assert.Contains("Nome  obrigatório", app.Phone.WaitFor("obrigatório"));
            app.Phone.Tap("Fechar");
            app.Phone.Type("Nome", "Carlos");
            app.Phone.Type("Sobrenome", "Pereira");
            app.Phone.Type("E-mail", email);
            app.Phone.Type("Celular", "11988887777");
            app.Phone.Tap("LabelSeletecProfile");
            app.Phone.Tap("Administrador(a)");
            app.Phone.Tap("Salvar");

            Assert.Contains(email, app.Phone.WaitFor(email));
            var user = Locked(() => AppHarness.Store.UserByEmail(email));
            // The chosen "Administrador(a)" profile reaches the store as Profile 0 with IsAdmin
            // set.
            Assert.Equal(0, (int)user["Profile"]);
            Assert.True((bool)user["IsAdmin"]);
            app.Phone.Tap(email);
            app.Phone.Tap("Enviar nova senha");
            Assert.Contains($"Nova senha enviado com sucesso para {email}", app.Phone.WaitFor("Nova senha enviado"));
            // Two mails in this order go to the new user: the first on creation and the second
            // from "Enviar nova senha".
            Assert.Equal(new[] { "Seu acesso", "Nova senha" }, Locked(() => AppHarness.Store.Outbox.Where(m => (string)m["To"] == email).Select(m => (string)m["Subject"]).ToArray()));
        }

        [Fact]
        public void MyCompanyLooksUpTheCepPicksTheTaxesTakesAGalleryPhotoAndSaves()
        {
            var email = Email("empresa");
            var co = NewAccount(email);
            var gallery = Directory.CreateTempSubdirectory("belleno-gallery").FullName;
            File.WriteAllBytes(Path.Combine(gallery, "logo.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
            // The variable is set before the app starts and stays set for the rest of the process.
            // The gallery then offers the logo.png file written above.
            Environment.SetEnvironmentVariable("BELLENO_GALLERY", gallery);
            using var app = new AppHarness();
            app.SignIn(email, Password);

            app.Phone.Tap("LabelNameFantasy");
            app.Phone.WaitFor("EntryPostalCode");
            app.Phone.Tap("LabelSelectState");
            app.Phone.Tap("MINAS GERAIS");
            // The state is picked before the postal code is typed and looked up. The lookup must
            // then fill the street.
            app.Phone.Type("EntryPostalCode", "30130010");
            app.Phone.Tap("ImagePostalCode");
            Assert.Contains("AVENIDA AFONSO PENA", app.Phone.WaitFor("AVENIDA AFONSO PENA"));
            app.Phone.Tap("LabelSelectTaxRegime");
            app.Phone.Tap("Lucro Presumido");
            app.Phone.Tap("LabelSelectTypeTribute");
            app.Phone.Tap("Tributável fora do município");
            app.Phone.Tap("LabelSelectNatureTax");
            app.Phone.Tap("Fixo");
            app.Phone.Tap("Alterar foto");
            app.Phone.Tap("Escolher da galeria");
            app.Phone.Type("EntryDocument", "11444777000161");
            app.Phone.Type("Número", "1500");
            app.Phone.Type("Telefone", "1133334444");
            app.Phone.Tap("Salvar");

            app.Phone.WaitFor("== MainPage");
            // The company is deep-cloned under the lock, so the asserts below read a fixed copy
            // rather than the live store object.
            var company = Locked(() => (JsonObject)co.Company.DeepClone());
            // The hyphen is removed before comparing, so the check holds whether or not the saved
            // postal code is formatted.
            Assert.Equal("30130010", ((string)company["PostalCode"]).Replace("-", ""));
            Assert.Equal("MG", (string)company["StateInitials"]);
            Assert.Equal(8, (int)company["TaxRegime"]);
            // The saved photo is a web address, not the local gallery file.
            Assert.StartsWith("http", (string)company["Photo"]);
        }

        [Fact]
        public void CancellingMyPlanBlocksTheAccess()
        {
            var email = Email("cancela");
            var co = NewAccount(email);
            using var app = new AppHarness();
            app.SignIn(email, Password);

            app.Phone.Tap("LabelNameFantasy");
            app.Phone.Tap("Meu plano");
            app.Phone.Tap("Cancelar plano");
            app.Phone.Tap("Sim");
            Assert.Contains("Cancelamento solicitado", app.Phone.WaitFor("Cancelamento solicitado"));
            app.Phone.Tap("Fechar");

            Assert.Contains("== AccessBlocked", app.Phone.WaitFor("== AccessBlocked"));
            // Cancelling deactivates every user of the company in the store. That is what the
            // blocked screen reflects.
            Assert.False(Locked(() => co.All("ApplicationUser").Any(u => (bool)u["IsActive"])));
            app.Phone.Tap("Sair do obdelor");
            app.Phone.WaitFor("== Login");
            // After leaving from the blocked screen, the login screen works normally again.
            app.Phone.Tap("Esqueceu a senha?");
            Assert.Contains("Informe seu e-mail para receber uma nova senha", app.Phone.WaitFor("Informe seu e-mail"));
        }

        [Fact]
        public void GuestBuysAPlanByBankSlipWithACouponWhichTakesEffectOnlyOncePaid()
        {
            var email = Email("assina");
            // A guest account is created with a fixed plan id from the store, so it signs in
            // through SignInOwnAccount and meets the welcome carousel.
            var co = NewAccount(email, guest: true, plan: Guid.Parse("6f1c8a52-2f6b-4b0e-9a55-0c1d2e3f4a02"));
            using var app = new AppHarness();
            SignInOwnAccount(app, email);
            CloseWelcome(app);

            app.Phone.Tap("Assinar plano");
            app.Phone.WaitFor("Controle Completo");
            app.Phone.Tap("Controle Completo");
            app.Phone.WaitFor("Assinatura do plano");
            app.Phone.Type("EntryCouponCode", "BEMVINDO10");
            app.Phone.Tap("Validar cupom");
            Assert.Contains("R$ 89,91", app.Phone.WaitFor("R$ 89,91"));
            app.Phone.Tap("Fechar");
            app.Phone.Tap("Pagar com boleto");
            app.Phone.Type("CNPJ/CPF", "11111111111");
            app.Phone.Tap("Confirmar");
            // A CPF made of one repeated digit is refused before any slip is generated.
            Assert.Contains("CPF inválido", app.Phone.WaitFor("inválido"));
            app.Phone.Tap("Fechar");
            // The document field is addressed by part of the text it now holds, because the first
            // Type used its placeholder. The value typed this time is a CNPJ.
            app.Phone.Type("111.111", "11444777000161");
            app.Phone.Tap("Confirmar");

            Assert.Contains("Boleto gerado", app.Phone.WaitFor("Boleto gerado"));
            Assert.Contains("compensação do pagamento", app.Phone.Screen());
            var (paid, status) = Locked(() => (co.Paid, (string)co.Signature["StatusSignature"]));
            Assert.False(paid);
            Assert.Equal("Aguardando pagamento do boleto", status);
            // Until the slip is paid, the signature waits for payment and the company's bank-slip
            // feature stays off in the store.
            Assert.False(Locked(() => J.B(co.Company, "EnableBankSlip")));

            AppHarness.Store.MarkPaid(co.CompanyId);
            app.Phone.Tap("Acessar o 360");
            CloseWelcome(app);
            app.Phone.Tap("Sincronizar");
            app.Phone.WaitFor("Sincronizado com sucesso");
            // Only after MarkPaid and a synchronization does the local company show the feature
            // enabled.
            Assert.True(new RepositoryCompany().GetFirst().EnableBankSlip);
        }

        [Fact]
        public void TrialEndingSendsTheCompanyToThePlansScreenWhichAnUnpaidPurchaseDoesNotLeave()
        {
            var email = Email("expirou");
            var co = NewAccount(email);
            using var app = new AppHarness();
            app.SignIn(email, Password);

            lock (AppHarness.Store.Gate)
                co.Company["DateExpireIn"] = J.Str(DateTime.Now);
            app.Phone.Tap("Sincronizar");
            app.Phone.WaitFor("Sincronizado com sucesso");
            app.Phone.Tap("Fechar");
            Assert.Contains("Seu período de testes no 360 expirou", app.Phone.WaitFor("== PlansSignature"));
            app.Phone.Back();
            Assert.Contains("== PlansSignature", app.Phone.Screen());
            app.Restart();
            var screen = app.Phone.WaitFor("MEI Simples");
            Assert.Contains("Seu período de testes no 360 expirou", screen);
            // After a restart the plans screen offers no close image, and back still keeps it on
            // screen.
            Assert.DoesNotContain("ImagemClose", screen);
            app.Phone.Back();
            Assert.Contains("== PlansSignature", app.Phone.Screen());

            app.Phone.Tap("MEI Simples");
            app.Phone.Tap("Pagar com boleto");
            app.Phone.Type("CNPJ/CPF", "11444777000161");
            app.Phone.Tap("Confirmar");
            app.Phone.WaitFor("Acessar o 360");
            app.Phone.Tap("Acessar o 360");
            CloseWelcome(app);

            // An unpaid purchase lets the app run its welcome again, yet the company returns to
            // the plans screen and stays unpaid in the store.
            Assert.Contains("== PlansSignature", app.Phone.WaitFor("== PlansSignature"));
            Assert.False(Locked(() => co.Paid));
        }

        [Fact]
        public void AboutCallsAndSharesThroughTheDeviceAndLogsOffToLogin()
        {
            // DeviceLines must take over Console.Out before the app starts. Disposal runs in
            // reverse order, so the app quits before the console is restored.
            using var device = new DeviceLines();
            using var app = new AppHarness();
            app.SignIn();

            app.Phone.Tap("belleNo");
            app.Phone.Tap("Ligar para o suporte");
            // The dial and share actions only show up as "[device]" lines, never on the app's
            // screen.
            Assert.Contains("[device] dial", device.WaitFor("dial"));
            app.Phone.Tap("Compartilhar o app");
            Assert.Contains("[device] share", device.WaitFor("share"));
            app.Phone.Tap("Sair");
            app.Phone.Tap("Sim");

            Assert.Contains("== Login", app.Phone.WaitFor("== Login"));
            app.Phone.Type("EntryEmail", "ana@example.com");
            // After logoff, typing the email alone brings back the message shown on a fresh start.
            // The restart that follows confirms the session was not kept.
            Assert.Contains("Informe os dados e tente novamente", app.Phone.WaitFor("Informe os dados"));
            app.Restart();
            Assert.Contains("== Login", app.Phone.WaitFor("== Login"));
        }

        [Fact]
        public void AlertsListTheRefusedRequestAndMarkItReadOnceSeen()
        {
            using var app = new AppHarness();
            app.SignIn();
            app.Phone.Tap("Administração");
            app.Phone.Tap("Usuários 360");
            app.Phone.WaitFor("bruno@example.com");
            app.Phone.Tap("ImageNew");
            app.Phone.Type("Nome", "Bruno");
            app.Phone.Type("Sobrenome", "Repetido");
            // The seed user's email is reused, so the backend refuses this user and the app
            // records an alert.
            app.Phone.Type("E-mail", "bruno@example.com");
            app.Phone.Type("Celular", "11988887777");
            app.Phone.Tap("Salvar");
            app.Phone.WaitFor("E-mail já cadastrado");
            app.Phone.Tap("Fechar");
            app.Phone.Tap("\\uE5CD");
            // The two backs return from the user list to the dashboard, where "Avisos" is found.
            app.Phone.Back();
            app.Phone.Back();

            app.Phone.Tap("Avisos");
            var screen = app.Phone.WaitFor("E-mail já cadastrado");
            // An unread alert shows the "mark as read" frame.
            Assert.Contains("FrameMarkAsRead", screen);
            app.Phone.Tap("E-mail já cadastrado");
            Assert.Contains("== PopUpAlertDetail", app.Phone.WaitFor("== PopUpAlertDetail"));
            app.Phone.Tap("Fechar");

            // Once the detail has been seen and closed, the frame is gone from the list. Every
            // alert row in the app's table must then be marked read.
            Assert.DoesNotContain("FrameMarkAsRead", app.Phone.WaitFor("== Warning"));
            Assert.All(new RepositoryLogApp().GetAll("DataLog DESC", false), a => Assert.True(a.Read));
        }
    }
}
