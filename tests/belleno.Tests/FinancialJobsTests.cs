/*
 * Runs the financial screens through the phone harness against the one company the store is seeded
 * with, not a new company per test. AnaData writes the rows a job starts from into that company
 * under AppHarness.Store.Gate, and reads them back as clones once the app's requests have run.
 * OpenMenu, OpenSale, OpenSlip and OpenLooseSlips bring the app to the screen a test works on.
 * Because the tests share the company, each names its rows with AnaData.Tag(), so searches and
 * asserts can pick out its own rows. FinancialRulesTests checks the validators directly, outside
 * the app.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using _belleno.FluentValidation;
using _belleno.Model.Financial;
using _belleno.Model.Financial.Resume;
using _belleno.View.Financial;
using Backend;
using Xunit;
using static _belleno.Common.Enums;

namespace belleno.Tests
{
    // The financial jobs (receivables, bank slips and their defaults, expenses, PIX keys, payment conditions) on the
    // Phone against the backend stand-in. Where a job needs a sale or a settled slip to exist, the rows are added to the
    // seeded company in-process before the app signs in (AnaData); the job itself goes through the app.
    public class FinancialJobsTests
    {
        /// <summary>
        /// Month names as the app shows them, indexed from zero, so a month is looked up as
        /// Months[Month - 1].
        /// </summary>
        static readonly string[] Months = { "janeiro", "fevereiro", "março", "abril", "maio", "junho", "julho", "agosto", "setembro", "outubro", "novembro", "dezembro" };
        /// <summary>
        /// The day is set in the current month first, so it must exist there. AddMonths then moves
        /// it, keeping the day or clamping it to the end of a shorter month. Day(1, 15) is the 15th
        /// of next month.
        /// </summary>
        static DateTime Day(int monthsAhead, int day) => new DateTime(DateTime.Today.Year, DateTime.Today.Month, day).AddMonths(monthsAhead);

        static AppHarness OpenMenu(string item, string section = "Financeiro")
        {
            // Signs in with the default account and opens the section and then the item. WaitIdle
            // lets the screen's first loads finish before the caller looks.
            var app = new AppHarness();
            app.SignIn();
            app.Phone.Tap(section);
            app.Phone.Tap(item);
            app.Phone.WaitIdle();
            return app;
        }

        // Fills the bank owner account form (PopUpDetailAccountBankOwnerBankSlip) with a Sicoob account of Ana's CNPJ.
        static void FillOwnerAccount(AppHarness app, string holder)
        {
            app.Phone.Type("nome do titular", holder);
            app.Phone.Type("cpf ou cnpj", "11444777000161");
            app.Phone.Tap("LabelSeletecBank");
            // The bank list must have loaded before Sicoob can be tapped.
            app.Phone.WaitFor("Sicoob");
            app.Phone.Tap("Sicoob");
            app.Phone.Type("agência", "3030");
            app.Phone.Type("conta", "778899");
            app.Phone.Type("dígito da conta", "1");
        }

        #region Receivables

        [Fact]
        public void ReceivablesListTheMonthGroupedByClientMoveBetweenMonthsAndFilter()
        {
            // Two installments of 100: one on the 15th of this month and one on the 15th of next
            // month.
            var client = AnaData.Client("Receber Mensal " + AnaData.Tag());
            AnaData.Sale(client.Name, 100m, Day(0, 15), Day(1, 15));
            using var app = OpenMenu("Contas a receber");

            var screen = app.Phone.WaitFor(client.Name.ToUpper());
            // The header names the current month, capitalised, followed by the year.
            Assert.Contains($"LabelMesAtual \"{Capital(Months[DateTime.Today.Month - 1])} {DateTime.Today.Year}\"", screen);
            Assert.Contains(Day(0, 15).ToString("dd/MM/yyyy"), screen);
            Assert.InRange(PagesAsked(app), 2, 3);

            // The next month shows only the second installment.
            app.Phone.Tap("LabelMesNext");
            screen = app.Phone.WaitFor(Day(1, 15).ToString("dd/MM/yyyy"));
            Assert.Contains(client.Name.ToUpper(), screen);
            Assert.DoesNotContain(Day(0, 15).ToString("dd/MM/yyyy"), screen);

            app.Phone.Tap("Filtrar");
            app.Phone.Type("EntryFilter", client.Name);
            // With the name filter and all period ticked, both installments show, and the balance
            // is their sum: 100 + 100 = 200.
            app.Phone.Tap("CheckBoxAllPeriod");
            app.Phone.Tap("Filtrar");
            screen = app.Phone.WaitFor("Filtrado: todo o período");
            Assert.Contains("Saldo a receber: R$ 200,00", screen);
            Assert.Contains(Day(0, 15).ToString("dd/MM/yyyy"), screen);
            Assert.Contains(Day(1, 15).ToString("dd/MM/yyyy"), screen);
            Assert.InRange(PagesAsked(app), 2, 3);
        }

        // Drawn again and again, the list's last row appears once: one more page is asked, which brings no rows, and
        // no page after it. Gives the next page the list would ask.
        static int PagesAsked(AppHarness app)
        {
            // Redraws the screen every 50 ms for three seconds, so each load the list triggers
            // while drawn has run before the counter is read.
            for (var end = DateTime.Now.AddSeconds(3); DateTime.Now < end; Thread.Sleep(50))
                app.Phone.Screen();
            // _page is private to ListAccountsReceivable. It is read by reflection from the top
            // page on the UI thread. If the field is renamed, GetField returns null and this line
            // throws.
            return app.Phone.Ui.Invoke(() => (int)typeof(ListAccountsReceivable).GetField("_page", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app.Phone.TopPage));
        }

        [Fact]
        public void FutureMonthsListWhatIsStillToReceiveAhead()
        {
            var client = AnaData.Client("Receber Futuro " + AnaData.Tag());
            // One installment, two months ahead.
            AnaData.Sale(client.Name, 80m, Day(2, 10));
            using var app = OpenMenu("Contas a receber");
            app.Phone.WaitFor("LabelMesAtual");

            app.Phone.Tap("Próximos meses");

            // The future months popup lists that month by name along with its year.
            var screen = app.Phone.WaitFor(Months[Day(2, 10).Month - 1]);
            Assert.Contains("== PopUpAccountsReceivableFutureMonths", screen);
            Assert.Contains($"\"{Day(2, 10).Year}\"", screen);
        }

        [Fact]
        public void PartialReleaseAsksTheDateOfTheBalanceWhichIsThenSettledInFull()
        {
            var client = AnaData.Client("Receber Parcial " + AnaData.Tag());
            // One installment of 100 this month. Its unpaid part will move to the 20th of next
            // month.
            var sale = AnaData.Sale(client.Name, 100m, Day(0, 5));
            var balanceDate = Day(1, 20);
            using var app = OpenMenu("Contas a receber");
            app.Phone.WaitFor(client.Name.ToUpper());

            app.Phone.Tap(sale.Document(1));
            app.Phone.WaitFor("== PopUpAccountsReceivableReleaseEdit");
            // The money entry reads digits as cents: 6000 is R$ 60,00, leaving R$ 40,00 open.
            app.Phone.Type("EntryValueReceived", "6000");
            app.Phone.Tap("LabelSave");
            var screen = app.Phone.WaitFor("Saldo pendente");
            Assert.Contains("EntryValue <entry \"R$ 40,00\"", screen);
            // The date entry is found by the date it shows, the installment's own date, and set to
            // the balance date.
            app.Phone.Type(Day(0, 5).ToString("dd/MM/yyyy"), balanceDate.ToString("yyyy-MM-dd"));
            app.Phone.Tap("Confirmar");
            app.Phone.WaitFor("Lançamento realizado com sucesso");
            app.Phone.Tap("Fechar");
            app.Phone.Tap("\\uE5CD");

            var rows = AnaData.Installments(sale);
            // The paid part keeps its row, with 60 received and status 5, the code AnaData.Receive
            // sets for a partial receipt. The balance is a new row whose origin id points back to
            // it: 40, due on the chosen date, status 3 like the seeded open rows.
            var first = rows.Single(r => J.G(r, "AccountsReceivableReleaseId") == sale.Installments[0]);
            var carried = rows.Single(r => J.G(r, "AccountsReceivableReleaseOriginId") == sale.Installments[0]);
            Assert.Equal((60m, 5), (J.M(first, "ValueReceived"), J.I(first, "StatusAccountPayableReceivable")));
            Assert.Equal((40m, balanceDate, 3), (J.M(carried, "Value"), J.D(carried, "DateScheduled").Date, J.I(carried, "StatusAccountPayableReceivable")));

            app.Phone.Tap("LabelMesNext");
            // The carried row keeps the document number n/1, so next month it is tapped by the
            // same text.
            app.Phone.WaitFor(balanceDate.ToString("dd/MM/yyyy"));
            app.Phone.Tap(sale.Document(1));
            app.Phone.WaitFor("== PopUpAccountsReceivableReleaseEdit");
            app.Phone.Tap("LabelSelecFormaPayment");
            app.Phone.Tap("Dinheiro");
            app.Phone.Tap("Baixar total");
            app.Phone.WaitFor("Lançamento realizado com sucesso");

            carried = AnaData.Installments(sale).Single(r => J.G(r, "AccountsReceivableReleaseOriginId") == sale.Installments[0]);
            // Settled in full in cash: 40 received and status 1, the code Receive sets for a full
            // receipt.
            Assert.Equal((40m, 1), (J.M(carried, "ValueReceived"), J.I(carried, "StatusAccountPayableReceivable")));
        }

        [Fact]
        public void DeletingAReceiptReopensTheEntryAndDeletingTheEntryDropsItsBalance()
        {
            var client = AnaData.Client("Receber Excluir " + AnaData.Tag());
            // Two installments of 50. The first is received in full before the app opens.
            var sale = AnaData.Sale(client.Name, 50m, Day(0, 6), Day(0, 7));
            AnaData.Receive(sale.Installments[0], 50m);
            using var app = OpenMenu("Contas a receber");
            app.Phone.WaitFor(client.Name.ToUpper());

            app.Phone.Tap(sale.Document(1));
            app.Phone.WaitFor("Lançamento já baixado");
            // Deleting the receipt of a settled entry reopens it. The second installment is then
            // opened and deleted itself.
            app.Phone.Tap("Excluir recebimento");
            app.Phone.WaitFor("Lançamento excluído com sucesso");
            app.Phone.Tap("Fechar");
            app.Phone.WaitFor(sale.Document(2));

            app.Phone.Tap(sale.Document(2));
            app.Phone.WaitFor("== PopUpAccountsReceivableReleaseEdit");
            app.Phone.Tap("Excluir lançamento");
            app.Phone.WaitFor("Lançamento excluído com sucesso");

            var rows = AnaData.Installments(sale);
            // The first row is back to nothing received and status 3. The deleted second row is
            // still returned, now with status 6.
            Assert.Equal((0m, 3), (J.M(rows[0], "ValueReceived"), J.I(rows[0], "StatusAccountPayableReceivable")));
            Assert.Equal(6, J.I(rows[1], "StatusAccountPayableReceivable"));
        }

        [Fact]
        public void ReceiptIsMailedToTheClientAndShared()
        {
            var client = AnaData.Client("Receber Recibo " + AnaData.Tag());
            var sale = AnaData.Sale(client.Name, 70m, Day(0, 8));
            AnaData.Receive(sale.Installments[0], 70m);
            using var app = OpenMenu("Contas a receber");
            app.Phone.WaitFor(client.Name.ToUpper());
            app.Phone.Tap(sale.Document(1));
            app.Phone.WaitFor("== PopUpAccountsReceivableReleaseEdit");

            // The receipt goes through the store's outbox to the client's email with that subject,
            // and the popup stays open after the alert.
            app.Phone.Tap("Enviar e-mail");
            app.Phone.WaitFor("Enviado e-mail");
            app.Phone.Tap("Fechar");
            Assert.Contains("== PopUpAccountsReceivableReleaseEdit", app.Phone.Screen());
            Assert.Contains(AppHarness.Store.Outbox.ToList(), m => J.S(m, "To") == client.Email && J.S(m, "Subject") == "Recibo de pagamento");

            // Created before the share tap so the share line is captured.
            using var device = new DeviceLines();
            app.Phone.Tap("Compartilhar");
            Assert.Contains("[device] share \"Segue comprovante\"", device.WaitFor("share"));
        }

        [Fact]
        public void ClientPendencyShowsItsFourTabsAndSendsTheSummary()
        {
            var client = AnaData.Client("Receber Pendencia " + AnaData.Tag());
            // Three dates: ten days late, twenty days ahead and forty days past. The third is
            // received, so the pendency, next and paid tabs each hold one entry.
            var sale = AnaData.Sale(client.Name, 90m, DateTime.Today.AddDays(-10), DateTime.Today.AddDays(20), DateTime.Today.AddDays(-40));
            AnaData.Receive(sale.Installments[2], 90m);
            using var app = OpenMenu("Clientes", "Comercial");
            app.Phone.WaitFor("\\uE8B6");
            app.Phone.Tap("\\uE8B6");
            app.Phone.Type("EntrySearch", client.Name);
            app.Phone.WaitFor(client.Name);

            app.Phone.Tap("\\uE263");

            var screen = app.Phone.WaitFor("== PopUpAccountsReceivableReleasePendency");
            // Only the unpaid late installment counts as overdue: R$ 90,00.
            Assert.Contains("Em atraso: R$ 90,00", screen);
            app.Phone.Tap("LabelPendency");
            Assert.Contains("Agendado para " + DateTime.Today.AddDays(-10).ToString("dd/MM/yyyy"), app.Phone.WaitFor("LWPendency"));
            app.Phone.Tap("LabelNext");
            Assert.Contains("Agendado para " + DateTime.Today.AddDays(20).ToString("dd/MM/yyyy"), app.Phone.WaitFor("LWNext"));
            app.Phone.Tap("LabelPaid");
            Assert.Contains("Agendado para " + DateTime.Today.AddDays(-40).ToString("dd/MM/yyyy"), app.Phone.WaitFor("LWPaid"));
            app.Phone.Tap("LabelBankSlip");
            // The slip tab has nothing, since no slips are generated for this sale.
            Assert.Contains("Sem boletos em aberto", app.Phone.WaitFor("LabelLWBankSlip"));

            app.Phone.Tap("LabelPendency");
            // The summary is mailed from the pendency tab.
            app.Phone.Tap("Enviar ao cliente");
            app.Phone.WaitFor("Enviado e-mail");
            Assert.Contains(AppHarness.Store.Outbox.ToList(), m => J.S(m, "To") == client.Email && J.S(m, "Subject") == "Resumo de pendências");
        }

        [Fact]
        public void DueDatesOfTheCurrentSaleAreEditedBeforeItIsConcluded()
        {
            var client = AnaData.Client("Receber Vencimentos " + AnaData.Tag());
            // A Crediário sale with installments 30, 60 and 90 days ahead.
            var sale = AnaData.Sale(client.Name, "Crediário", 100m, DateTime.Today.AddDays(30), DateTime.Today.AddDays(60), DateTime.Today.AddDays(90));
            using var app = OpenSale(sale, client);
            app.Phone.Tap("Editar");
            app.Phone.WaitFor("ImageDueDate");

            app.Phone.Tap("ImageDueDate");
            app.Phone.WaitFor("2º recebimento");
            app.Phone.Tap("\\uE3C9");
            app.Phone.WaitFor("1º recebimento");
            app.Phone.Type(DateTime.Today.AddDays(30).ToString("dd/MM/yyyy"), DateTime.Today.AddDays(45).ToString("yyyy-MM-dd"));
            app.Phone.Tap("Confirmar");
            Assert.Contains(DateTime.Today.AddDays(45).ToString("dd/MM/yyyy"), app.Phone.WaitFor("== PopUpEditDueDate"));
            app.Phone.Tap("Confirmar");
            // Concluding saves the edited date, and the other two are unchanged.
            app.Phone.Tap("Concluir");
            app.Phone.WaitFor("== PopUpOptionsSaleComplete");

            Assert.Equal(new[] { DateTime.Today.AddDays(45), DateTime.Today.AddDays(60), DateTime.Today.AddDays(90) },
                AnaData.Installments(sale).Select(a => J.D(a, "DateScheduled").Date));
        }

        [Fact]
        public void DueDateEditedTwiceIsRestoredByCancel()
        {
            var client = AnaData.Client("Receber Cancelar " + AnaData.Tag());
            var sale = AnaData.Sale(client.Name, "Crediário", 100m, DateTime.Today.AddDays(30), DateTime.Today.AddDays(60), DateTime.Today.AddDays(90));
            using var app = OpenSale(sale, client);
            app.Phone.Tap("Editar");
            app.Phone.WaitFor("ImageDueDate");
            app.Phone.Tap("ImageDueDate");
            app.Phone.WaitFor("2º recebimento");

            // Edited twice, 30 to 45 and then 45 to 50, each time found by the date the entry
            // shows at that moment.
            foreach (var (from, to) in new[] { (30, 45), (45, 50) })
            {
                app.Phone.Tap("\\uE3C9");
                app.Phone.WaitFor("1º recebimento");
                app.Phone.Type(DateTime.Today.AddDays(from).ToString("dd/MM/yyyy"), DateTime.Today.AddDays(to).ToString("yyyy-MM-dd"));
                app.Phone.Tap("Confirmar");
                app.Phone.WaitFor(DateTime.Today.AddDays(to).ToString("dd/MM/yyyy"));
            }
            // Cancelar drops both edits, so concluding keeps the 30-day date.
            app.Phone.Tap("Cancelar");
            app.Phone.Tap("Concluir");
            app.Phone.WaitFor("== PopUpOptionsSaleComplete");

            Assert.Equal(new[] { DateTime.Today.AddDays(30), DateTime.Today.AddDays(60), DateTime.Today.AddDays(90) },
                AnaData.Installments(sale).Select(a => J.D(a, "DateScheduled").Date));
        }

        // The options of a sale reopened from the commercial history.
        static AppHarness OpenSale(AnaData.SaleRow sale, AnaData.ClientRow client)
        {
            // The history row is tapped by sale number and client name, as the list shows them.
            var app = OpenMenu("Histórico comercial", "Comercial");
            app.Phone.WaitFor("LabelTotal");
            app.Phone.Tap($"• Nº {sale.Number} {client.Name}");
            app.Phone.WaitFor("== PopUpOptionsSaleComplete");
            return app;
        }

        #endregion

        #region Bank slips

        [Fact]
        public void LooseSlipsKeepTheValueBetweenTenReaisAndTheCompanyMaximumAndAreShared()
        {
            // The same loose slip flow as OpenLooseSlips, with the value checks along the way.
            var client = AnaData.Client("Boleto Avulso " + AnaData.Tag());
            using var app = OpenMenu("Acesse seus boletos");
            app.Phone.WaitFor("ImageNew");
            app.Phone.Tap("ImageNew");
            app.Phone.WaitFor("Selecione o cliente");
            app.Phone.Tap("\\uE8B6");
            app.Phone.Type("EntrySearch", client.Name);
            app.Phone.Tap(client.Document);
            app.Phone.WaitFor("Quando será pago");
            app.Phone.Tap("30/60/90");
            app.Phone.WaitFor("EntrySystemValue");

            // Digits are cents: 900 is R$ 9,00, below the R$ 10,00 minimum per slip.
            app.Phone.Type("EntrySystemValue", "900");
            app.Phone.Tap("Gerar boleto(s)");
            Assert.Contains("Valor mínimo por boleto R$10,00", app.Phone.WaitFor("Valor mínimo"));
            app.Phone.Tap("Fechar");
            // 500100 is R$ 5.001,00, just above the company's maximum of R$ 5.000,00.
            app.Phone.Type("EntrySystemValue", "500100");
            app.Phone.Tap("Gerar boleto(s)");
            Assert.Contains("Você pode gerar boletos até R$ 5.000,00", app.Phone.WaitFor("acima do permitido"));
            app.Phone.Tap("Fechar");
            // 30000 is R$ 300,00, which 30/60/90 splits into three slips of 100. The last is shown
            // as Parcela 3 de 3.
            app.Phone.Type("EntrySystemValue", "30000");
            app.Phone.Tap("Gerar boleto(s)");
            var screen = app.Phone.WaitFor("Salvar boleto(s)");
            Assert.Contains("Parcela 3 de 3", screen);
            app.Phone.Tap("Salvar boleto(s)");
            app.Phone.WaitFor("ImageShareBankSlip");

            var slips = AnaData.SlipsOf(client);
            Assert.Equal(new[] { 100m, 100m, 100m }, slips.Select(s => J.M(s, "Value")));
            // The three slips share one LooseId, and each barcode is 44 digits.
            Assert.Single(slips.Select(s => J.S(s, "LooseId")).Distinct());
            Assert.All(slips, s => Assert.Matches("^[0-9]{44}$", J.S(s, "Barcode")));

            // Printed, all at once: the slips' condition reaches the print.
            var prints = FiscalPrintJobsTests.PrintFolder();
            FiscalPrintJobsTests.PrintThroughPrinters(app, "Imprimir");
            app.Phone.WaitFor("Imprimir boletos");
            app.Phone.Tap("Todos");
            // One print file is awaited and its raster decoded as ITF, the interleaved 2 of 5
            // symbology of bank slip barcodes. It must give the first slip's barcode.
            var print = FiscalPrintJobsTests.Raster(FiscalPrintJobsTests.Prints(prints, 1)[0]);
            Assert.Equal(J.S(slips[0], "Barcode"), FiscalPrintJobsTests.Decode(print, ZXing.BarcodeFormat.ITF));
            app.Phone.Tap("Fechar");

            app.Phone.Tap("Compartilhar");
            app.Phone.WaitFor("== PopUpBankSlipPrintAndShare");
            using var device = new DeviceLines();
            app.Phone.Tap("Todos");
            Assert.Contains("[device] share \"Segue boleto(s)\"", device.WaitFor("share"));
        }

        [Fact]
        public void LooseSlipsRefusedByTheServerStayOnTheDevice()
        {
            // The client's document lacks two digits: the app makes the slips, the backend refuses them.
            var client = AnaData.Client("Boleto Recusado " + AnaData.Tag());
            // The stored CNPJ keeps only 12 of its 14 digits, written under the gate.
            lock (AppHarness.Store.Gate)
                AnaData.Co.Find("Client", client.Id)["CPFCNPJ"] = "114447770001";
            // The client is then found in the picker by those 12 digits, as they are shown.
            using var app = OpenLooseSlips(client, "114447770001", false);
            // The sale the popup builds is read from the session, so its local slips can be found
            // after the backend refuses them.
            var saleId = _belleno.Common.Session.SaleCurrent.SaleId;
            // A due date changed by hand: the slips made again keep the first due date and default instructions.
            app.Phone.Tap("Parcela 2 de 3");
            app.Phone.Type("DatePickerDueDate", DateTime.Today.AddDays(70).ToString("yyyy-MM-dd"));
            // The slip list is captured before saving so that its instructions can be compared
            // after the refusal.
            var slips = _belleno.Common.Session.SaleCurrent.BankSlip;
            app.Phone.Tap("Salvar boleto(s)");
            app.Phone.WaitFor("precisa de CPF/CNPJ válido");

            // Nothing reaches the backend, but all three slips stay in the local repository, each
            // with the session's first due date. Each slip carries the company's default
            // instructions in their stored order.
            Assert.Empty(AnaData.SlipsOf(client));
            var stored = new _belleno.Repository.RepositoryBankSlip().GetAll().Where(s => s.SaleId == saleId).ToList();
            Assert.Equal(3, stored.Count);
            Assert.All(stored, s => Assert.Equal(_belleno.Common.Session.BankSlipInterest.DueDateFirst.Date, s.DueDateFirst.Date));
            var instructions = AnaData.Co.All("BankSlipDefaultInstructions").Select(i => J.S(i, "Instruction")).ToList();
            Assert.All(slips, s => Assert.Equal(instructions, s.Instructions.Select(i => i.Instruction)));
        }

        [Fact]
        public void OfflineLooseSlipsOnAFixedDayAreSavedOnlyWithAValidDay()
        {
            var client = AnaData.Client("Boleto Dia Fixo " + AnaData.Tag());
            // Offline, the slips can only be saved on the device.
            using var app = OpenLooseSlips(client, client.Document, true);
            var saleId = _belleno.Common.Session.SaleCurrent.SaleId;
            app.Phone.Tap("Vencimento em dia fixo");
            app.Phone.Tap("Salvar boleto(s)");
            // With no day typed, saving is refused and nothing is offered for sharing.
            app.Phone.WaitFor("Verifique o dia de vencimento");
            app.Phone.Tap("Fechar");
            app.Phone.WaitIdle();
            Assert.DoesNotContain("Compartilhar", app.Phone.Screen());

            // Day 10 puts the slips on the 10th of each of the next three months. A Saturday moves
            // two days and a Sunday one day, both landing on Monday.
            app.Phone.Type("EntryDaySelected", "10");
            app.Phone.Tap("Salvar boleto(s)");
            app.Phone.WaitFor("Compartilhar");
            var days = Enumerable.Range(1, 3).Select(i => Day(i, 10)).Select(d => d.AddDays(d.DayOfWeek == DayOfWeek.Saturday ? 2 : d.DayOfWeek == DayOfWeek.Sunday ? 1 : 0));
            // Compared in installment order with this sale's local slips.
            Assert.Equal(days, new _belleno.Repository.RepositoryBankSlip().GetAll().Where(s => s.SaleId == saleId).OrderBy(s => s.InstallmentsNumber).Select(s => s.DueDate.Date));
        }

        // The loose slip popup for the client (found by the document shown), online or offline, with R$ 300,00 in three
        // slips generated.
        static AppHarness OpenLooseSlips(AnaData.ClientRow client, string document, bool offline)
        {
            // document is the text the client's row shows in the picker: the masked document, or
            // the cut CNPJ as stored. When offline is requested, Online is tapped first to switch
            // the app off.
            var app = new AppHarness();
            app.SignIn();
            if (offline)
            {
                app.Phone.Tap("Online");
                app.Phone.WaitFor("Você alterou o status para Offline");
                app.Phone.Tap("Fechar");
            }
            app.Phone.Tap("Financeiro");
            app.Phone.Tap("Acesse seus boletos");
            app.Phone.WaitFor("ImageNew");
            app.Phone.Tap("ImageNew");
            app.Phone.WaitFor("Selecione o cliente");
            app.Phone.Tap("\\uE8B6");
            app.Phone.Type("EntrySearch", client.Name);
            app.Phone.Tap(document);
            app.Phone.WaitFor("Quando será pago");
            app.Phone.Tap("30/60/90");
            app.Phone.Type("EntrySystemValue", "30000");
            app.Phone.Tap("Gerar boleto(s)");
            app.Phone.WaitFor("Salvar boleto(s)");
            return app;
        }

        [Fact]
        public void SlipsOfASaleTakeTheirInterestFineAndDueDatesWhenGenerated()
        {
            var client = AnaData.Client("Boleto Venda " + AnaData.Tag());
            // Three installments of 100 at 30, 60 and 90 days.
            var sale = AnaData.Sale(client.Name, 100m, DateTime.Today.AddDays(30), DateTime.Today.AddDays(60), DateTime.Today.AddDays(90));
            using var app = OpenSale(sale, client);

            app.Phone.Tap("Boleto");
            app.Phone.WaitFor("Juros, multa e vencimentos");
            // The percent entry reads digits as hundredths: 300 becomes 3, which is read back from
            // PercentInterest on every slip.
            app.Phone.Type("Multa para pagamento em atraso (%)", "300");
            app.Phone.Type("Instrução", "Não receber após 10 dias");
            app.Phone.Tap("Parcela 2 de 3");
            // Only the second slip's due date moves, to 70 days ahead.
            app.Phone.Type("DatePickerDueDate", DateTime.Today.AddDays(70).ToString("yyyy-MM-dd"));
            app.Phone.Tap("Salvar");
            app.Phone.WaitFor("== PopUpOptionsSaleComplete");

            var slips = AnaData.Co.All("BankSlip").Where(b => J.G(b, "SaleId") == sale.Id).OrderBy(b => J.I(b, "InstallmentsNumber")).ToList();
            Assert.Equal(3, slips.Count);
            Assert.All(slips, b => Assert.Equal((3m, "Não receber após 10 dias"), (J.M(b, "PercentInterest"), J.S(b, "Instruction"))));
            Assert.Equal(DateTime.Today.AddDays(70), J.D(slips[1], "DueDate").Date);
        }

        [Fact]
        public void SlipsOfASaleRefusedByTheServerStayOnTheDeviceWithTheirFirstDueDate()
        {
            var client = AnaData.Client("Boleto Venda Recusado " + AnaData.Tag());
            var sale = AnaData.Sale(client.Name, 100m, DateTime.Today.AddDays(30), DateTime.Today.AddDays(60), DateTime.Today.AddDays(90));
            // The client's stored CNPJ is cut to 12 digits, so the backend refuses the slips.
            lock (AppHarness.Store.Gate)
                AnaData.Co.Find("Client", client.Id)["CPFCNPJ"] = "114447770001";
            using var app = OpenSale(sale, client);

            app.Phone.Tap("Boleto");
            app.Phone.WaitFor("Juros, multa e vencimentos");
            app.Phone.Tap("Parcela 2 de 3");
            app.Phone.Type("DatePickerDueDate", DateTime.Today.AddDays(70).ToString("yyyy-MM-dd"));
            app.Phone.Tap("Salvar");
            app.Phone.WaitFor("precisa de CPF/CNPJ válido");

            // All three slips stay on the device, each keeping the session's first due date.
            var stored = new _belleno.Repository.RepositoryBankSlip().GetAll().Where(s => s.SaleId == sale.Id).ToList();
            Assert.Equal(3, stored.Count);
            Assert.All(stored, s => Assert.Equal(_belleno.Common.Session.BankSlipInterest.DueDateFirst.Date, s.DueDateFirst.Date));
        }

        [Fact]
        public void SlipHistoryFiltersByClient()
        {
            var client = AnaData.Client("Boleto Historico " + AnaData.Tag());
            // Two slips of 45, on the 10th of each of the next two months.
            AnaData.Slips(client, 45m, Day(1, 10), Day(2, 10));
            using var app = OpenMenu("Acesse seus boletos");
            app.Phone.WaitFor("LabelTotal");

            app.Phone.Tap("\\uE8B6");
            app.Phone.Type("EntryFilter", client.Name);
            app.Phone.Tap("CheckBoxAllPeriod");
            app.Phone.Tap("Filtrar");

            // The total label reads 2 of 2 once the filter applies.
            var screen = app.Phone.WaitFor("Exibindo 2 de 2");
            Assert.Contains("Parcela 1 de 2 | Vencimento: " + Day(1, 10).ToString("dd/MM/yyyy"), screen);
            Assert.Contains("Parcela 2 de 2 | Vencimento: " + Day(2, 10).ToString("dd/MM/yyyy"), screen);
        }

        [Fact]
        public void SlipHistoryFilteredBeforeItsFirstPageShowsOnlyTheFilter()
        {
            var other = AnaData.Client("Boleto Outro " + AnaData.Tag());
            // Another client's slip exists, so the filter has something to leave out.
            AnaData.Slips(other, 30m, Day(1, 5));
            var client = AnaData.Client("Boleto Filtro Cedo " + AnaData.Tag());
            AnaData.Slips(client, 45m, Day(1, 10), Day(2, 10));
            using var app = OpenMenu("Acesse seus boletos");

            // The search opens before the first page is awaited, so the filter may run while that
            // page is still loading. The rows shown must still be only the filter's.
            app.Phone.Tap("\\uE8B6");
            app.Phone.Type("EntryFilter", client.Name);
            app.Phone.Tap("CheckBoxAllPeriod");
            app.Phone.Tap("Filtrar");

            var screen = app.Phone.WaitFor("LabelTotal \"Exibindo 2 de 2\"");
            Assert.Contains("Parcela 2 de 2 | Vencimento: " + Day(2, 10).ToString("dd/MM/yyyy"), screen);
            Assert.DoesNotContain(other.Name, screen);
        }

        [Fact]
        public void SlipIsCancelledOnlyWithAReasonOfFifteenCharacters()
        {
            var client = AnaData.Client("Boleto Cancelar " + AnaData.Tag());
            // One slip, so the filtered history shows Parcela 1 de 1.
            var slip = AnaData.Slips(client, 60m, Day(1, 12))[0];
            using var app = OpenSlip(client);

            app.Phone.Tap("Cancelar boleto");
            app.Phone.Type("EntryReason", "desistiu");
            // The counter shows eight characters against the 15 needed.
            Assert.Contains("LabelCount \"8/15 (mínimo)\"", app.Phone.Screen());
            // Tap throws while the reason is short, so the cancellation can't be confirmed.
            Assert.Throws<InvalidOperationException>(() => app.Phone.Tap("Sim"));
            // Twenty-six characters clears the minimum.
            app.Phone.Type("EntryReason", "Cliente desistiu da compra");
            app.Phone.Tap("Sim");

            app.Phone.WaitFor("Boleto cancelado com sucesso");
            var row = AnaData.Slip(slip);
            Assert.Equal("Cliente desistiu da compra", J.S(row, "ReasonCancellation"));
            // The backend row records both the reason and the cancellation date.
            Assert.NotNull(J.T(row, "DateCancellation"));
        }

        [Fact]
        public void SlipDetailMailsDownloadsSharesAndSettlesByHand()
        {
            var client = AnaData.Client("Boleto Detalhe " + AnaData.Tag());
            var slip = AnaData.Slips(client, 75m, Day(1, 14))[0];
            using var app = OpenSlip(client);
            // Created before any tap, so both the open and the share lines are captured.
            using var device = new DeviceLines();

            app.Phone.Tap("Enviar e-mail");
            app.Phone.WaitFor("Enviado e-mail");
            Assert.Contains(AppHarness.Store.Outbox.ToList(), m => J.S(m, "To") == client.Email && J.S(m, "Subject") == "Boletos");
            app.Phone.Tap("Fechar");
            app.Phone.Tap("Baixar PDF");
            var opened = device.WaitFor("open");
            // The opened PDF's path holds the company CNPJ, then a four-digit part, three
            // capitals, two digits, and an 11-digit number ending in a digit or P.
            Assert.Matches(@"\[device\] open http://127\.0\.0\.1:\d+/clients/11444777000161/bankslip/\d{4}/[A-Z]{3}/\d{2}/\d{11}-[0-9P]\.pdf", opened);
            app.Phone.Tap("Compartilhar");
            Assert.Contains("[device] share \"Segue boleto(s)\"", device.WaitFor("share"));

            app.Phone.Tap("Baixa manual");
            app.Phone.WaitFor("Confirma a baixa manual");
            app.Phone.Tap("Sim");
            app.Phone.WaitFor("Baixa manual realizada com sucesso");
            // The manual settlement sets ManualPaid on the backend row.
            Assert.True(J.B(AnaData.Slip(slip), "ManualPaid"));
        }

        [Fact]
        public void BalanceOfSettledSlipsIsWithdrawnToTheChosenAccountWithItsReceipt()
        {
            var client = AnaData.Client("Boleto Saldo " + AnaData.Tag());
            // One slip due five days ago, paid in full through the store the day after.
            var slip = AnaData.Slips(client, 150m, DateTime.Today.AddDays(-5))[0];
            AppHarness.Store.PayBankSlip(AnaData.Co.CompanyId, slip, 150m, DateTime.Now.AddDays(-4));
            var account = AnaData.OwnerAccount("Resgate " + AnaData.Tag());
            using var app = OpenMenu("Saldo e resgate dos boletos pagos");
            app.Phone.WaitFor("Seu saldo atual a receber");
            app.Phone.Tap("Ver detalhes");
            // The balance lists the client with 147,50, which is R$ 2,50 below the 150 paid.
            Assert.Contains("147,50", app.Phone.WaitFor(client.Name));
            app.Phone.Tap("\\uE5CD");

            app.Phone.Tap("Resgatar");
            app.Phone.WaitFor("Confirmar resgate");
            app.Phone.Tap("\\uE5C5");
            app.Phone.WaitFor(account);
            // An account added from the choice is chosen, and the transfer stays open under it.
            app.Phone.Tap("FrameNew");
            FillOwnerAccount(app, "Nova " + account);
            app.Phone.Tap("Salvar");
            // The new account is selected at once, and the confirmation stays open under it.
            Assert.Contains("Confirmar resgate", app.Phone.WaitFor($"LabelSeletecAccountToTransfer \"Nova {account} - Sicoob\""));
            app.Phone.Tap("\\uE5C5");
            app.Phone.WaitFor(account);
            // The seeded account is the one chosen for the transfer itself.
            app.Phone.Tap(account);
            app.Phone.Tap("Confirmar");
            Assert.Contains("Valor final a ser transferido R$ 147,50", app.Phone.WaitFor("Transferência solicitada"));
            app.Phone.Tap("Fechar");

            // The transfer is found by the slip it includes. Its value is the 147,50 shown, and
            // its description names the account.
            var transfer = AnaData.Co.All("BankSlipTransferToOwner").Single(t => J.List(t, "BankSlips").Any(x => J.G(x, "BankSlipId") == slip));
            Assert.Equal(147.50m, J.M(transfer, "Value"));
            Assert.Contains(account, J.S(transfer, "Description"));
            app.Phone.WaitFor("Resgate para " + account);
            app.Phone.Tap("Resgate para " + account);
            app.Phone.WaitFor("Visualizar comprovante");
            using var device = new DeviceLines();
            app.Phone.Tap("Visualizar comprovante");
            Assert.Contains("comprovante-resgate.pdf", device.WaitFor("open"));
            app.Phone.Tap("Enviar por e-mail");
            app.Phone.WaitFor("Resumo enviado por e-mail");
            // The mailed receipt's body is the transfer's description.
            Assert.Contains(AppHarness.Store.Outbox.ToList(), m => J.S(m, "Subject") == "Comprovante de resgate" && J.S(m, "Body") == J.S(transfer, "Description"));
        }

        // The slip's detail, from the history filtered by its client.
        static AppHarness OpenSlip(AnaData.ClientRow client)
        {
            // With all period ticked, filtering on the client's name leaves only its one slip.
            var app = OpenMenu("Acesse seus boletos");
            app.Phone.WaitFor("LabelTotal");
            app.Phone.Tap("\\uE8B6");
            app.Phone.Type("EntryFilter", client.Name);
            app.Phone.Tap("CheckBoxAllPeriod");
            app.Phone.Tap("Filtrar");
            app.Phone.WaitFor("Exibindo 1 de 1");
            app.Phone.Tap("Parcela 1 de 1");
            app.Phone.WaitFor("== PopUpBankSlipDetail");
            return app;
        }

        #endregion

        #region Slip defaults and accounts

        [Fact]
        public void DefaultInstructionsStopAtThree()
        {
            using var app = OpenMenu("Boletos instruções padrão");
            app.Phone.WaitFor("ImageNew");
            var added = new List<string>();
            // The company is shared, so instructions may already exist. Rows are added only until
            // three are stored.
            while (AnaData.Co.All("BankSlipDefaultInstructions").Count() < 3)
            {
                added.Add("Instrução " + AnaData.Tag());
                app.Phone.Tap("ImageNew");
                app.Phone.Type("EntrySystemPlaceHolder", added[^1]);
                app.Phone.Tap("Salvar");
                app.Phone.WaitFor(added[^1]);
            }

            app.Phone.Tap("ImageNew");
            // A fourth instruction is refused as soon as ImageNew is tapped.
            Assert.Contains("Permitido apenas 3 instruções adicionais", app.Phone.WaitFor("Permitido apenas"));
            app.Phone.Tap("Fechar");

            // The last stored instruction is deleted through the app, leaving two.
            var last = J.S(AnaData.Co.All("BankSlipDefaultInstructions").Last(), "Instruction");
            app.Phone.Tap(last);
            app.Phone.Tap("Excluir");
            Assert.DoesNotContain(last, app.Phone.WaitFor("LW <list 2 items>"));
            Assert.Equal(2, AnaData.Co.All("BankSlipDefaultInstructions").Count());
        }

        [Fact]
        public void DefaultInterestFineAndDiscountAreSaved()
        {
            using var app = OpenMenu("Boletos juros, multa e desconto padrão");
            app.Phone.WaitFor("EntryDaysToProtest");

            // The entries read digits as hundredths: 250 and 150 are stored as 2.5 and 1.5.
            app.Phone.Type("multa pagamento em atraso (%)", "250");
            app.Phone.Type("desconto para pagamento (%)", "150");
            // Closing with Fechar saves the values, as the stored row then shows.
            app.Phone.Tap("Fechar");

            app.Phone.WaitFor("== ListMenus");
            var saved = AnaData.Co.All("BankSlipDefaultInterestFineDiscount").Single();
            Assert.Equal((2.5m, 1.5m), (J.M(saved, "PercentInterest"), J.M(saved, "PercentDiscount")));
        }

        [Fact]
        public void DefaultPaymentNotificationNeedsDaysForEachNoticeOn()
        {
            using var app = OpenMenu("Boletos avisos de cobrança padrão");
            app.Phone.WaitFor("Agradecimento pelo pagamento");

            // The entry found by dias is the mail-before-due-date days, which is the field the
            // final assert reads.
            app.Phone.Type("dias", "0");
            app.Phone.Tap("Salvar");
            Assert.Contains("Dias para enviar e-mail de cobrança, deve ser maior que zero", app.Phone.WaitFor("maior que zero"));
            app.Phone.Tap("Fechar");
            app.Phone.Type("dias", "7");
            app.Phone.Tap("Salvar");

            app.Phone.WaitFor("== ListMenus");
            Assert.Equal(7, J.I(AnaData.Co.All("BankSlipDefaultPaymentNotification").Single(), "SendMailBeforeDueDateDays"));
        }

        [Fact]
        public void AccountForWithdrawalsTakesItsBankAndPixKeyFromThePickers()
        {
            var holder = "Titular " + AnaData.Tag();
            using var app = OpenMenu("Contas para recebimento");
            app.Phone.WaitFor("ImageNew");

            app.Phone.Tap("ImageNew");
            FillOwnerAccount(app, holder);
            app.Phone.Tap("LabelSeletecTypeKeyPIX");
            app.Phone.Tap("E-mail");
            app.Phone.Type("EntrySystemEmail", "resgate@lojadaana.example");
            app.Phone.Tap("Salvar");

            // The list shows the bank, the agency, and the account with its digit.
            Assert.Contains("Sicoob Ag. 3030- C/C 778899-1", app.Phone.WaitFor("• " + holder));
            var saved = AnaData.Co.All("AccountBankOwnerBankSlip").Single(a => J.S(a, "Name") == holder);
            // BankId is that of the Sicoob row picked. E-mail is stored as TypeKeyPIX 4, the value
            // the PIX key test also expects.
            Assert.Equal(("a1000000-0000-0000-0000-000000000756", 4, "resgate@lojadaana.example"), (J.S(saved, "BankId"), J.I(saved, "TypeKeyPIX"), J.S(saved, "KeyPix")));
        }

        #endregion

        #region Expenses, PIX keys, payment conditions

        [Fact]
        public void ExpensesOfTheMonthAreAddedEditedAndDeleted()
        {
            var details = "Despesa " + AnaData.Tag();
            using var app = OpenMenu("Despesas");
            app.Phone.WaitFor("ImageNew");

            app.Phone.Tap("ImageNew");
            // Confirming an empty expense is refused for its zero value.
            app.Phone.Tap("Confirmar");
            Assert.Contains("O Valor da despesa deve ser maior que zero", app.Phone.WaitFor("maior que zero"));
            app.Phone.Tap("Fechar");
            app.Phone.Tap("\\uE5C5");
            app.Phone.WaitFor("Combustível");
            app.Phone.Tap("Combustível");
            // 25990 is R$ 259,90.
            app.Phone.Type("0,00", "25990");
            app.Phone.Type("Detalhes", details);
            // A day whose day and month differ: the date picker reads its dd/MM/yyyy binding back in the phone's culture.
            var day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Month == 1 ? 2 : 1);
            // In January the day is the 2nd, since 1 January has equal day and month. In any other
            // month it is the 1st.
            app.Phone.Type(DateTime.Today.ToString("dd/MM/yyyy"), day.ToString("yyyy-MM-dd"));
            app.Phone.Tap("Confirmar");
            app.Phone.WaitFor("LabelValueMonth");
            var expense = AnaData.Co.All("Expense").Single(e => J.S(e, "Details") == details);
            Assert.Equal(259.90m, J.M(expense, "Value"));

            app.Phone.Tap("Combustível");
            app.Phone.WaitFor("\\uE872");
            // 31000 is R$ 310,00.
            app.Phone.Type("0,00", "31000");
            app.Phone.Tap("LabelSelectSalesman");
            app.Phone.WaitFor("Bruno Lima");
            app.Phone.Tap("Bruno Lima");
            app.Phone.Tap("Confirmar");
            app.Phone.WaitFor("Lançado por/para: Bruno Lima");
            expense = AnaData.Co.All("Expense").Single(e => J.S(e, "Details") == details);
            // After the edit, the expense keeps its chosen date, and its user is the salesman
            // picked.
            Assert.Equal((310m, "bruno@example.com", day), (J.M(expense, "Value"), J.S(AnaData.Co.Find("ApplicationUser", J.GN(expense, "ApplicationUserId")), "Email"), J.D(expense, "ReleaseDate").Date));

            app.Phone.Tap("Lançado por/para: Bruno Lima");
            app.Phone.Tap("\\uE872");
            app.Phone.WaitFor("LabelMesAtual");
            Assert.DoesNotContain(AnaData.Co.All("Expense"), e => J.S(e, "Details") == details);
        }

        [Fact]
        public void ExpenseTypeIsAdded()
        {
            var name = "Tipo " + AnaData.Tag();
            using var app = OpenMenu("Despesas");
            app.Phone.WaitFor("ImageNew");
            app.Phone.Tap("ImageNew");
            app.Phone.Tap("\\uE5C5");
            app.Phone.WaitFor("FrameNew");

            // The type is added from the expense form's own picker, not from the type list.
            app.Phone.Tap("FrameNew");
            app.Phone.Type("tipo", name);
            app.Phone.Tap("Salvar");

            app.Phone.WaitFor(name);
            Assert.Contains(AnaData.Co.All("TypeExpense"), t => J.S(t, "Name") == name);
        }

        [Fact]
        public void ExpenseTypeIsAddedFromItsList()
        {
            var name = "Tipo " + AnaData.Tag();
            using var app = OpenMenu("Tipo de despesas");
            app.Phone.WaitFor("ImageNew");

            app.Phone.Tap("ImageNew");
            app.Phone.Type("tipo", name);
            app.Phone.Tap("Salvar");

            app.Phone.WaitFor(name);
            Assert.Contains(AnaData.Co.All("TypeExpense"), t => J.S(t, "Name") == name);
        }

        [Fact]
        public void PixKeyOfTheChosenTypeIsAdded()
        {
            var key = $"pix.{AnaData.Tag()}@lojadaana.example";
            using var app = OpenMenu("Chaves PIX");
            app.Phone.WaitFor("ImageNew");

            app.Phone.Tap("ImageNew");
            app.Phone.Tap("LabelSeletecTypeKeyPIX");
            app.Phone.Tap("E-mail");
            // Typed in capitals, the key is stored and shown in lower case.
            app.Phone.Type("EntrySystemEmail", key.ToUpperInvariant());
            app.Phone.Tap("Salvar");

            Assert.Contains("Tipo da chave: E-mail", app.Phone.WaitFor("• " + key));
            Assert.Contains(AnaData.Co.All("KeyPIX"), k => J.S(k, "Key") == key && J.I(k, "TypeKeyPIX") == 4);
        }

        [Fact]
        public void PaymentConditionsAreAddedByInstallmentsOrByDays()
        {
            var byDays = "Dias " + AnaData.Tag();
            var byInstallments = "Parcelas " + AnaData.Tag();
            using var app = OpenMenu("Condição de pagamento");
            app.Phone.WaitFor("ImageNew");

            // Saved first without a name: refused, and the days stay apart when it is saved again with one.
            app.Phone.Tap("ImageNew");
            app.Phone.Tap("LabelSelectTypePaymentCondiction");
            app.Phone.Tap("por intervalo de dias");
            // 28.56 is typed with a dot and comes back, shown and stored, as 28,56.
            app.Phone.Type("EntrySystemPlaceHolder", "28.56");
            app.Phone.Tap("Salvar");
            app.Phone.WaitFor("Nome é obrigatório");
            app.Phone.Tap("Fechar");
            app.Phone.Type("nome da condição de pagamento", byDays);
            app.Phone.Tap("Salvar");
            // The name alone was missing: after the refusal, the days typed are kept and saved
            // unchanged.
            Assert.Contains("Intervalor de dias 28,56", app.Phone.WaitFor("• " + byDays));

            app.Phone.Tap("ImageNew");
            app.Phone.Type("nome da condição de pagamento", byInstallments);
            app.Phone.Tap("LabelSelectInstallments");
            app.Phone.Tap("4 parcelas");
            app.Phone.Tap("Salvar");
            Assert.Contains("por parcelas | 4 parcelas", app.Phone.WaitFor("• " + byInstallments));

            // The day interval is stored as text with type 0. The installments condition stores
            // its count, 4, in the same field with type 1.
            Assert.Equal(("28,56", 0), (J.S(AnaData.Co.All("PaymentCondition").Single(c => J.S(c, "Name") == byDays), "IntervalDays"), J.I(AnaData.Co.All("PaymentCondition").Single(c => J.S(c, "Name") == byDays), "TypePaymentCondition")));
            Assert.Equal(("4", 1), (J.S(AnaData.Co.All("PaymentCondition").Single(c => J.S(c, "Name") == byInstallments), "IntervalDays"), J.I(AnaData.Co.All("PaymentCondition").Single(c => J.S(c, "Name") == byInstallments), "TypePaymentCondition")));
        }

        #endregion

        /// <summary>
        /// Upper-cases the first character. It throws on an empty string, which Months never holds.
        /// </summary>
        static string Capital(string s) => char.ToUpper(s[0]) + s[1..];
    }

    /// <summary>Rows added in-process to the seeded company ("Loja da Ana"), read back after the app's requests.</summary>
    static class AnaData
    {
        public record ClientRow(Guid Id, string Name, string Email, string Document);
        public record SaleRow(Guid Id, int Number, List<Guid> Installments)
        {
            /// <summary>
            /// The receivables' document number, sale number first: installment 1 of sale 12 is
            /// 12/1.
            /// </summary>
            public string Document(int installment) => $"{Number}/{installment}";
        }

        /// <summary>
        /// Looked up again by the seeded account's email on every access.
        /// </summary>
        public static CompanyData Co => AppHarness.Store.CompanyByEmail("ana@example.com");
        /// <summary>
        /// Six hex characters from a new GUID, enough to keep names apart within the shared
        /// company.
        /// </summary>
        public static string Tag() => Guid.NewGuid().ToString("N")[..6];

        // A company document of its own for each client, with its two check digits.
        static string Cnpj()
        {
            // Eight random digits (the upper bound is exclusive), followed by 0001.
            var digits = Random.Shared.Next(10000000, 99999999) + "0001";
            foreach (var weights in new[] { "543298765432", "6543298765432" })
            {
                // Each pass weights the digits, takes the sum mod 11, and appends 0 if the rest is
                // under 2, else 11 minus the rest. For 114447770001 the sums are 214 and 230, with
                // rests 5 and 10, so the digits 6 and 1 give 11444777000161.
                var sum = digits.Select((d, i) => (d - '0') * (weights[i] - '0')).Sum() % 11;
                digits += sum < 2 ? 0 : 11 - sum;
            }
            return digits;
        }

        /// <summary>
        /// The first row of that type with the given name. It throws if there is none.
        /// </summary>
        static Guid Id(string type, string name) => J.G(Co.All(type).First(o => J.S(o, "Name") == name), type + "Id");

        public static ClientRow Client(string name)
        {
            // Spaces become dots and the name is lowercased, giving each tagged client an address
            // of its own.
            var email = $"{name.Replace(" ", ".").ToLowerInvariant()}@clientes.example";
            var cnpj = Cnpj();
            lock (AppHarness.Store.Gate)
            {
                var row = Co.Put("Client", J.Obj(new
                {
                    ClientId = Guid.NewGuid(), Name = name, NameFantasy = name, ClientType = 1, CPFCNPJ = cnpj, Email = email, CellPhone = "11955550000",
                    Street = "Rua Augusta", Number = "100", Neighborhood = "Consolação", PostalCode = "01305000", CityName = "São Paulo", CityCode = 3550308,
                    State = "SP", StateInitials = "SP", StateCode = 35, Active = true
                }));
                // The document as the app shows it: 11444777000161 becomes 11.444.777/0001-61.
                return new ClientRow(J.G(row, "ClientId"), name, email, $"{cnpj[..2]}.{cnpj[2..5]}.{cnpj[5..8]}/{cnpj[8..12]}-{cnpj[12..]}");
            }
        }

        /// <summary>A sale to the client (first product, paid by slip, or the form named, on 30/60/90) with one receivable per due date.</summary>
        public static SaleRow Sale(string clientName, decimal installment, params DateTime[] dueDates) => Sale(clientName, "BOLETO", installment, dueDates);

        public static SaleRow Sale(string clientName, string formPayment, decimal installment, params DateTime[] dueDates)
        {
            lock (AppHarness.Store.Gate)
            {
                var clientId = J.G(Co.All("Client").First(c => J.S(c, "Name") == clientName), "ClientId");
                // Total is the installment times the number of dates: 100 with two dates gives
                // 200. That total is both the item price and every sale total.
                var total = installment * dueDates.Length;
                var product = Product();
                // ++Co.SaleNumber runs under the gate, so each sale takes the company's next
                // number.
                var sale = Co.Put("Sale", J.Obj(new
                {
                    SaleId = Guid.NewGuid(), Number = ++Co.SaleNumber, ClientId = clientId, CreatedAt = DateTime.Now, TypeSaleId = Id("TypeSale", "Venda"),
                    ApplicationUserId = J.G(AppHarness.Store.UserByEmail("ana@example.com"), "ApplicationUserId"),
                    ValueFinalSale = total, ValueFinalSaleWithDiscount = total, ValueFinalSaleWithDiscountAndOthersValues = total,
                    SaleItem = new[] { new { SaleItemId = Guid.NewGuid(), ProductId = J.G(product, "ProductId"), Quantity = 1m, Price = total, PriceSold = total, PriceSoldWithDiscount = total } },
                    SaleFormPayment = new[] { new { FormPaymentId = Id("FormPayment", formPayment) } },
                    SalePaymentCondition = new[] { new { PaymentConditionId = Id("PaymentCondition", "30/60/90") } }
                }));
                // One receivable per date, numbered from 1 and open with nothing received. Each
                // has document Number/i, which is what SaleRow.Document builds.
                var ids = dueDates.Select((due, i) => J.G(Co.Put("AccountsReceivableRelease", J.Obj(new
                {
                    AccountsReceivableReleaseId = Guid.NewGuid(), SaleId = J.G(sale, "SaleId"), ClientId = clientId, InstallmentsNumber = i + 1, Installments = dueDates.Length,
                    DateScheduled = due, Value = installment, ValueReceived = 0m, StatusAccountPayableReceivable = 3, NumberDocument = $"{J.I(sale, "Number")}/{i + 1}"
                })), "AccountsReceivableReleaseId")).ToList();
                return new SaleRow(J.G(sale, "SaleId"), J.I(sale, "Number"), ids);
            }
        }

        // A product the app lists for sale (with the brand and category its product query joins).
        static JsonObject Product()
        {
            // Finds the brand or category by name, or creates it with a new id on first use.
            JsonObject Named(string type, string name) => Co.All(type).FirstOrDefault(o => J.S(o, "Name") == name)
                ?? Co.Put(type, new JsonObject { [type + "Id"] = Guid.NewGuid().ToString(), ["Name"] = name, ["Description"] = name, ["Active"] = true });
            // The product with code FIN01 is made once and reused by every later sale.
            return Co.All("Product").FirstOrDefault(p => J.S(p, "Code") == "FIN01") ?? Co.Put("Product", J.Obj(new
            {
                ProductId = Guid.NewGuid(), Name = "Serviço financeiro", Code = "FIN01", Price = 100m, PurchasePrice = 0m, QuantityStock = 0m, TypeProduct = 1, Active = true,
                BrandId = J.G(Named("Brand", "Marca Financeiro"), "BrandId"), CategoryId = J.G(Named("Category", "Categoria Financeiro"), "CategoryId"),
                TypeUnitId = J.G(Co.All("TypeUnit").First(t => J.S(t, "Initials") == "UN"), "TypeUnitId")
            }));
        }

        /// <summary>A receipt taken before the app opens the entry (as a settled one is found).</summary>
        public static void Receive(Guid installmentId, decimal value)
        {
            lock (AppHarness.Store.Gate)
            {
                var a = Co.Find("AccountsReceivableRelease", installmentId);
                // Replaces any earlier receipts with this single one.
                a["Receipts"] = new JsonArray(J.Obj(new { ReceiptId = Guid.NewGuid(), Value = value, DateReceived = DateTime.Now }));
                a["ValueReceived"] = value;
                a["DateReceived"] = J.Now;
                // Status 1 when the value covers the installment, 5 when it covers only part.
                a["StatusAccountPayableReceivable"] = value >= J.M(a, "Value") ? 1 : 5;
            }
        }

        /// <summary>Slips of one loose issue to the client, registered (our number, barcode and line of the company's account).</summary>
        public static List<Guid> Slips(ClientRow client, decimal value, params DateTime[] dueDates)
        {
            lock (AppHarness.Store.Gate)
            {
                // The slips use the company's first bank account.
                var account = Co.All("AccountBank").First();
                var looseId = Guid.NewGuid();
                return dueDates.Select((due, i) =>
                {
                    // A random number, padded with zeros to 11 digits.
                    var ourNumber = Random.Shared.NextInt64(1, 99999999999).ToString("D11");
                    // Febraban.Make builds the barcode and digitable line from the account, our
                    // number, due date and value.
                    var (barcode, line) = Febraban.Make(J.S(account, "CodeBank"), J.S(account, "NumberAgency"), J.S(account, "TypeWallet"), ourNumber, J.S(account, "Account"), due, value);
                    // NumberDocument is the last six digits of our number. All slips of the call
                    // share the one looseId.
                    return J.G(Co.Put("BankSlip", J.Obj(new
                    {
                        BankSlipId = Guid.NewGuid(), LooseId = looseId, ClientId = client.Id, DueDate = due, DateDocument = DateTime.Today, Value = value,
                        Installments = dueDates.Length, InstallmentsNumber = i + 1, OurNumber = ourNumber, DVOurNumber = Febraban.OurNumberDigit(J.S(account, "TypeWallet"), ourNumber),
                        Barcode = barcode, DigitableLine = line, NumberDocument = ourNumber[^6..], AccountBankId = J.G(account, "AccountBankId"), BankSlipStatus = 1
                    })), "BankSlipId");
                }).ToList();
            }
        }

        public static JsonObject Slip(Guid id)
        {
            lock (AppHarness.Store.Gate)
                return (JsonObject)J.Clone(Co.Find("BankSlip", id));
        }

        public static List<JsonObject> SlipsOf(ClientRow client)
        {
            lock (AppHarness.Store.Gate)
                return Co.All("BankSlip").Where(s => J.G(s, "ClientId") == client.Id).OrderBy(s => J.I(s, "InstallmentsNumber")).Select(s => (JsonObject)J.Clone(s)).ToList();
        }

        /// <summary>An account of the owner that may receive withdrawals; returns the holder's name.</summary>
        public static string OwnerAccount(string holder)
        {
            lock (AppHarness.Store.Gate)
                Co.Put("AccountBankOwnerBankSlip", J.Obj(new
                {
                    AccountBankOwnerBankSlipId = Guid.NewGuid(), Name = holder, Document = "11444777000161", BankId = J.G(AppHarness.Store.Data["Banks"].AsArray()[5], "BankId"),
                    NumberAgency = "0001", Account = "12345", DvAccount = "6", TypeKeyPIX = 99, Active = true, IsDefault = false
                }));
            return holder;
        }

        public static List<JsonObject> Installments(SaleRow sale)
        {
            lock (AppHarness.Store.Gate)
                return Co.All("AccountsReceivableRelease").Where(a => J.G(a, "SaleId") == sale.Id).OrderBy(a => J.I(a, "InstallmentsNumber")).ThenBy(a => J.D(a, "CreatedAt"))
                    .Select(a => (JsonObject)J.Clone(a)).ToList();
        }
    }
}

namespace belleno.Tests
{
    // The rules the financial screens check before they send anything.
    [Collection("app")]
    public class FinancialRulesTests
    {
        /// <summary>
        /// Joins the app collection, so these run apart from its other classes and share its
        /// AppStorage fixture.
        /// </summary>
        public FinancialRulesTests(AppStorage storage)
        {
        }

        // The holder's document is read as a CPF up to 14 characters (masked) and as a CNPJ above; the key follows
        // the PIX type chosen.
        [Theory]
        [InlineData("529.982.247-25", ETypeKeyPIX.Without, null, "")]
        [InlineData("529.982.247-24", ETypeKeyPIX.Without, null, "CPF inválido")]
        [InlineData("11.444.777/0001-62", ETypeKeyPIX.LegalEntity, "11.444.777/0001-61", "CNPJ inválido")]
        [InlineData("11.444.777/0001-61", ETypeKeyPIX.LegalEntity, "11.444.777/0001-62", "CNPJ inválido")]
        [InlineData("11.444.777/0001-61", ETypeKeyPIX.NaturalPerson, "123", "CPF precisa ter 11 digitos")]
        [InlineData("11.444.777/0001-61", ETypeKeyPIX.Mail, "ana@", "E-mail inválido")]
        [InlineData("11.444.777/0001-61", ETypeKeyPIX.Random, "", "Chave é obrigatório|Chave precisa ter no mínimo 3 e máximo 150 caracteres")]
        public void AccountForWithdrawalsChecksTheHolderDocumentAndItsPixKey(string document, ETypeKeyPIX type, string key, string errors)
        {
            // 529.982.247-25 is 14 characters, so it is checked as a CPF. 11.444.777/0001-61 is
            // 18, so it is checked as a CNPJ.
            var account = new AccountBankOwnerBankSlip { Name = "Ana Souza", NumberAgency = "1234", Account = "5678", BankId = Guid.NewGuid(), Document = document, TypeKeyPIX = type, KeyPix = key };

            Assert.Equal(errors, Messages(new AccountBankOwnerBankSlipFluentValidation().Validate(account)));
        }

        // A notice's days count only while the notice is on.
        [Theory]
        [InlineData(true, 0, false, 0, "Dias para enviar e-mail de cobrança, deve ser maior que zero")]
        [InlineData(false, 0, true, 2, "")]
        [InlineData(false, 0, true, 0, "Dias pós vencido para enviar SMS de cobrança - primeiro aviso,  deve ser maior que zero")]
        public void PaymentNotificationNeedsDaysForEachNoticeOn(bool mailBefore, int mailDays, bool smsAfter, int smsDays, string errors)
        {
            // The first mail after the due date is always off, so only the two notices each case
            // varies can add errors.
            var notification = new BankSlipDefaultPaymentNotification
            {
                SendMailBeforeDueDate = mailBefore, SendMailBeforeDueDateDays = mailDays, SendMailFirstAfterDueDate = false,
                SendSMSFirstAfterDueDate = smsAfter, SendSMSFirstAfterDueDateDays = smsDays
            };

            Assert.Equal(errors, Messages(new PaymentNotificationFluentValidation().Validate(notification)));
        }

        // An expense needs a value above zero, its type and a date; a receipt needs its date and a short note.
        [Fact]
        public void ExpenseAndReceiptReportWhatIsMissing()
        {
            // 251 characters is one over the limit. The zero value and missing type add their own
            // messages, and DateTime.MinValue counts as no date.
            var expense = new ExpenseListView { Details = new string('x', 251), ReleaseDate = DateTime.MinValue };
            var receipt = new AccountsReceivableRelease { Description = new string('x', 151) };

            Assert.Equal("Detalhes da despesa no máximo 250 caracteres|Valor da despesa|O Valor da despesa deve ser maior que zero|Verificar tipo da despesas |Verificar date da lançamento ",
                Messages(new ExpenseFluentValidation().Validate(expense)));
            // A receipt with no date and a 151-character note gets the two messages in this order.
            Assert.Equal("Data de recebimento obrigatório|Observação deve ser até 150 caracteres", Messages(new AccountsReceivableReleaseFluentValidation().Validate(receipt)));
        }

        /// <summary>
        /// Joins the messages with | in the validator's order. A valid object gives the empty
        /// string.
        /// </summary>
        static string Messages(FluentValidation.Results.ValidationResult result) => string.Join("|", result.Errors.Select(e => e.ErrorMessage));
    }
}
