/*
 * Drives the app's fiscal and printing screens end to end and checks what reaches the company
 * store, the local repositories, the mail outbox, the device log and the printer folder. Each test
 * seeds rows through the static helpers at the bottom: first a client, then a product with its NCM
 * tribute, then a sale, then an invoice, NFS-e, bank slip or installment on that sale. It then
 * starts an AppHarness, signs in and taps through the screens by text or element name. Store
 * writes and outbox reads are done under AppHarness.Store.Gate, because the running app uses the
 * same store. Printing tests first point BELLENO_PRINTS at a fresh folder, then decode the ESC/POS
 * raster found there with ZXing, while a second class calls GenerateFiscalInvoice and the NCM
 * validator directly on a session it builds itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using System.Threading;
using _belleno.Common;
using _belleno.FluentValidation;
using _belleno.ManagmentFiscalInvoice;
using _belleno.Model.Administration;
using _belleno.Model.Authentication;
using _belleno.Model.Commercial;
using _belleno.Model.Fiscal;
using _belleno.Repository;
using Backend;
using Xunit;
using ZXing;

namespace belleno.Tests
{
    // The fiscal jobs (NF-e, NFS-e, tributes, sequences, accountant) and the print jobs, on the device against the
    // backend stand-in; prints are read back from the printer folder (BELLENO_PRINTS).
    public class FiscalPrintJobsTests
    {
        /// <summary>
        /// The @ prefix keeps the backslash, so this constant is the six-character text as written,
        /// not a single Unicode character. It is tapped to close screens and popups.
        /// </summary>
        const string Close = @"\uE5CD";

        #region NF-e

        /// <summary>
        /// Seeds two invoices for one client, with status 100 and 95. With only the filter text,
        /// both show (2 of 2); with the authorised boxes ticked, only the status-100 one is left.
        /// </summary>
        [Fact]
        public void NFeHistoryFiltersAuthorisedOnly()
        {
            var client = SeedClient();
            var product = SeedProduct(10m);
            SeedInvoice(SeedSale(client, product, 1), 100);
            SeedInvoice(SeedSale(client, product, 2), 95);
            using var app = new AppHarness();
            app.SignIn();

            OpenFiscal(app, "Consulte todas as NF-e emitidas");
            app.Phone.WaitFor("Exibindo");
            // This first pass unticks the authorised boxes so both invoices count; the second pass
            // ticks them.
            Filter(app, client, false);
            Assert.Contains("LabelTotal \"Exibindo 2 de 2\"", app.Phone.WaitFor("Exibindo 2 de 2"));
            Filter(app, client, true);

            // The rejected invoice was seeded with a message starting "Rejeição", so its absence
            // shows that the filtered row is the authorised one.
            var screen = app.Phone.WaitFor("Exibindo 1 de 1");
            Assert.Contains("Autorizado o uso da NFe", screen);
            Assert.DoesNotContain("Rejeição", screen);
        }

        /// <summary>
        /// Starts from a rejected invoice (95) of one sale while a different sale is the session's
        /// current one. It checks that resending, mailing, downloading, sharing and the log all act
        /// on the invoice opened from history.
        /// </summary>
        [Fact]
        public void NFeDetailResendsMailsDownloadsSharesAndShowsTheLog()
        {
            var client = SeedClient();
            var sale = SeedSale(client, SeedProduct(10m), 1);
            var other = SeedSale(client, SeedProduct(10m), 2);
            SeedInvoice(sale, 95);
            using var app = new AppHarness();
            app.SignIn();
            // Making `other` the current sale and giving it a referenced key lets the asserts
            // below show that the resend neither took the session sale's references nor changed
            // that sale.
            OpenSale(app, other, client);
            // Forty-four '3' characters make a full-length key, which would pass a 44-digit check
            // if it leaked into the resent invoice.
            Session.SaleCurrent.FiscalInvoiceReferenced.Add(new FiscalInvoiceReferenced { KeyAccess = new string('3', 44) });
            OpenInvoice(app, "Consulte todas as NF-e emitidas", client);
            app.Phone.WaitFor("Chave de acesso");

            app.Phone.Tap("Reenviar");
            Assert.Contains("autorizada com sucesso", app.Phone.WaitFor("autorizada com sucesso"));
            app.Phone.Tap("Fechar");
            // Re-read from the store after the resend: the status moved from 95 to 100 and the
            // reference list stayed empty.
            var invoice = Ana.All("FiscalInvoice").Single(f => J.G(f, "SaleId") == sale);
            Assert.Equal(100, J.I(invoice, "FiscalInvoiceStatus"));
            Assert.Empty(J.List(invoice, "FiscalInvoiceReferenced"));
            Assert.Equal((other, false), (Session.SaleCurrent.SaleId, Session.SaleCurrent.FiscalInvoiceGenerated));
            Assert.NotEqual(J.S(invoice, "KeyAccess"), Session.SaleCurrent.FiscalInvoice?.KeyAccess);
            // The detail screen now shows the stored key next to the authorised message.
            Assert.Contains($"LabelKeyAccess \"{J.S(invoice, "KeyAccess")}\"", app.Phone.WaitFor("Autorizado o uso da NF-e"));

            app.Phone.Tap("Enviar por e-mail");
            app.Phone.WaitFor("Enviado e-mail");
            app.Phone.Tap("Fechar");
            // The mail is matched by the subject "NF-e " plus the stored number, and by the
            // client's seeded address.
            Assert.Contains(AppHarness.Store.Outbox, m => J.S(m, "Subject") == $"NF-e {J.S(invoice, "Number")}" && J.S(m, "To") == Email(client));

            // Device waits for a "share" line, so both taps run before it returns; the download
            // shows up as an "open http" line.
            var device = Device("share", () =>
            {
                app.Phone.Tap("Baixar PDF");
                app.Phone.Tap("Compartilhar");
            });
            Assert.Contains("[device] open http", device);
            // Group 1 is the file path between the colon and "(application/pdf)". The file must
            // start with the four ASCII bytes of a PDF header.
            var shared = Regex.Match(device, "\\[device\\] share \"Segue NF-e\": (.+?) \\(application/pdf\\)").Groups[1].Value;
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(shared)[..4]));

            app.Phone.Tap("Log");
            Assert.Contains("Autorizado o uso da NF-e", app.Phone.WaitFor("== PopUpAlertDetail"));
        }

        /// <summary>
        /// The reason box counts characters against a minimum of 15. "Erro no pedido" has 14, so
        /// Sim stays disabled; the 25-character reason is accepted and stored with status 101.
        /// </summary>
        [Fact]
        public void NFeCancelNeedsAReasonOfFifteenCharacters()
        {
            var client = SeedClient();
            var sale = SeedSale(client, SeedProduct(10m), 1);
            SeedInvoice(sale, 100);
            using var app = new AppHarness();
            app.SignIn();
            OpenInvoice(app, "Consulte todas as NF-e emitidas", client);
            app.Phone.WaitFor("Cancelar NF-e");
            app.Phone.Tap("Cancelar NF-e");

            app.Phone.Type("EntryReason", "Erro no pedido");
            Assert.Contains("LabelCount \"14/15 (mínimo)\"", app.Phone.Screen());
            // Tapping a disabled element throws, and the test only needs the message to say so.
            Assert.Contains("is disabled", Assert.ThrowsAny<Exception>(() => app.Phone.Tap("Sim")).Message);
            app.Phone.Type("EntryReason", "Erro no pedido do cliente");
            app.Phone.Tap("Sim");

            Assert.Contains("NF-e cancelada", app.Phone.WaitFor("NF-e cancelada"));
            var invoice = Ana.All("FiscalInvoice").Single(f => J.G(f, "SaleId") == sale);
            Assert.Equal(101, J.I(invoice, "FiscalInvoiceStatus"));
            Assert.Equal("Erro no pedido do cliente", J.S(invoice, "ReasonCancellation"));
        }

        /// <summary>
        /// Sells 3 units of a product stocked at 100 through the app, restarts, then cancels the
        /// invoice with the cancel-sale box ticked. It expects the online sale deleted, the stock
        /// back at 100 both locally and in the store, and the sale gone from history.
        /// </summary>
        [Fact]
        public void NFeCancelledWithItsOrderAfterARestartCancelsTheOnlineSaleAndGivesItsStockBack()
        {
            var client = SeedClient();
            var product = SeedProduct(10m);
            // The product's id is read from the store so the local repository can be polled for it
            // after the cancel.
            var productId = Id(Ana.All("Product").Single(p => J.S(p, "Name") == product.Name), "Product");
            using var app = new AppHarness();
            app.SignIn();
            Sell(app, client, product.Name, "3");
            var sale = Session.SaleCurrent.SaleId;
            // The invoice is seeded straight into the store after the sale is saved, so the
            // options popup still open from Sell can mail it.
            var invoice = SeedInvoice(sale, 100);
            // The options' e-mail "NF-e" sends the order and its invoice.
            app.Phone.Tap("Enviar e-mail");
            app.Phone.Tap("NF-e");
            // The outbox is filled from the app's side, so it is polled for up to 30 s under the
            // store's gate instead of being read once.
            Assert.True(SpinWait.SpinUntil(() => { lock (AppHarness.Store.Gate) return AppHarness.Store.Outbox.Any(m => J.S(m, "Subject") == $"NF-e {J.S(invoice, "Number")}" && J.S(m, "To") == Email(client)); }, 30000));
            lock (AppHarness.Store.Gate)
                Assert.Contains(AppHarness.Store.Outbox, m => J.S(m, "Subject").StartsWith($"Pedido {J.I(Ana.Find("Sale", sale), "Number")} - ") && J.S(m, "To") == Email(client));
            // The restart makes the cancel run from freshly loaded data, not from the session left
            // behind by the sale.
            app.Restart();

            OpenInvoice(app, "Consulte todas as NF-e emitidas", client);
            app.Phone.WaitFor("Cancelar NF-e");
            app.Phone.Tap("Cancelar NF-e");
            app.Phone.Tap("CheckBoxCancelSale");
            app.Phone.Type("EntryReason", "Pedido lançado em duplicidade");
            app.Phone.Tap("Sim");
            app.Phone.WaitFor("NF-e cancelada");

            // The sale took 3 of the 100 units, so seeing 100 again means those 3 came back.
            Assert.True(SpinWait.SpinUntil(() => new RepositoryProduct().GetById(productId).QuantityStock == 100, 30000));
            lock (AppHarness.Store.Gate)
                Assert.Equal((true, 100m), (J.B(Ana.Find("Sale", sale), "IsDeleted"), J.M(Ana.Find("Product", productId), "QuantityStock")));
            // Backs out of the popup and the four screens opened since, down to the main page
            // where the history is.
            foreach (var close in new[] { "Fechar", Close, Close, Close, Close })
                app.Phone.Tap(close);
            app.Phone.Tap("Histórico");
            Assert.DoesNotContain(client, app.Phone.WaitFor("Exibindo"));
        }

        /// <summary>
        /// Sells 3 units at 10.00 to a São Paulo client and opens NF-e issuing from the sale
        /// options. The number comes from the local parameters sequence when the screen opens, the
        /// key carries that number, and ICMS is 18 % of 30.00 = 5.40.
        /// </summary>
        [Fact]
        public void NFeOfASavedSaleTakesTheNextNumberTheKeyTheCarrierAndTheICMSOfTheClientsState()
        {
            var client = SeedClient();
            var product = SeedProduct(10m);
            using var app = new AppHarness();
            app.SignIn();
            // Read before the sale, so the expected number is this value plus one; for example, 12
            // gives 13.
            var sequence = new Repository<ParametersFiscalInvoiceFlexDocs>().GetFirst().FiscalInvoiceSequence;
            Sell(app, client, product.Name, "3");

            app.Phone.Tap("StackLayoutNFe");
            // A sale, unlike a stock entry, shows no field for referenced keys.
            Assert.DoesNotContain("Chave(s) de acesso", app.Phone.WaitFor("Emitir NF-e"));
            var local = Session.SaleCurrent;
            Assert.Equal(sequence + 1, local.FiscalInvoice.Number);
            // The sequence has already advanced once the screen is open, before anything is sent.
            Assert.Equal(sequence + 1, new Repository<ParametersFiscalInvoiceFlexDocs>().GetFirst().FiscalInvoiceSequence);
            // The key is: 35, four date digits, the company's document, 55001, the nine-digit
            // zero-padded number, a fixed nine-digit tail, and one check digit.
            Assert.Matches($"^35\\d{{4}}1144477700016155001{sequence + 1:000000000}520481632\\d$", local.FiscalInvoice.KeyAccess);
            Assert.Equal((5.40m, 30.00m), (local.ValueTotalICMS, local.ValueTotalBaseICMS));
            // Picks the freight option and then a carrier found by name. The stored invoice must
            // carry type 1 and that carrier's id.
            app.Phone.Tap("Por conta do destinatário");
            app.Phone.Tap("Por transportadora");
            app.Phone.Tap("LabelShipping");
            app.Phone.WaitFor("Transportadora");
            app.Phone.Type("EntrySearch", "Mercado Bom");
            app.Phone.WaitFor("Mercado Bom Preço");
            app.Phone.Tap("Mercado Bom Preço");
            app.Phone.Tap("Emitir NF-e");

            Assert.Contains("autorizada com sucesso", app.Phone.WaitFor("autorizada com sucesso"));
            var invoice = Ana.All("FiscalInvoice").Single(f => J.G(f, "SaleId") == local.SaleId);
            Assert.Matches("^\\d{44}$", J.S(invoice, "KeyAccess"));
            Assert.Equal((1, "c1000000-0000-0000-0000-000000000001"), (J.I(invoice, "TypeFreight"), J.S(invoice, "ShippingTransportId")));
            Assert.Equal((5.40m, 30.00m), (J.M(invoice, "ValueICMS"), J.M(invoice, "ValueBaseICMS")));
            // After authorisation the local sequence equals the stored invoice number, so no
            // number was skipped or used twice.
            Assert.Equal(J.I(invoice, "Number"), new Repository<ParametersFiscalInvoiceFlexDocs>().GetFirst().FiscalInvoiceSequence);
        }

        /// <summary>
        /// A stock entry ("Entrada") asks for the keys of returned invoices. A 40-digit key is
        /// refused with the 44-digit message, and the full key is stored as the invoice's only
        /// reference.
        /// </summary>
        [Fact]
        public void NFeOfAStockEntryReferencesTheReturnedKeys()
        {
            var client = SeedClient();
            var product = SeedProduct(10m);
            // The returned key comes from an authorised invoice of an earlier sale of the same
            // product.
            var returned = J.S(SeedInvoice(SeedSale(client, product, 1), 100), "KeyAccess");
            var entry = SeedSale(client, product, 1, "Entrada");
            using var app = new AppHarness();
            app.SignIn();
            app.Phone.Tap("Histórico");
            var row = $"Nº {J.I(Ana.Find("Sale", entry), "Number")} {client}";
            app.Phone.WaitFor(row);
            app.Phone.Tap(row);
            app.Phone.WaitFor("StackLayoutNFe");
            app.Phone.Tap("StackLayoutNFe");
            app.Phone.WaitFor("Chave(s) de acesso");

            // The first 40 characters of the key, four short of the minimum shown in the counter.
            app.Phone.Type("EntryReferenced", returned[..40]);
            Assert.Contains("LabelCount \"40/mínimo 44\"", app.Phone.Screen());
            app.Phone.Tap("Emitir NF-e");
            Assert.Contains("Ela deve conter 44 digitos", app.Phone.WaitFor("Ela deve conter 44 digitos"));
            app.Phone.Tap("Fechar");
            app.Phone.Type("EntryReferenced", returned);
            app.Phone.Tap("Emitir NF-e");

            Assert.Contains("autorizada com sucesso", app.Phone.WaitFor("autorizada com sucesso"));
            var invoice = Ana.All("FiscalInvoice").Single(f => J.G(f, "SaleId") == entry);
            Assert.Equal(returned, J.S(J.List(invoice, "FiscalInvoiceReferenced").Single(), "KeyAccess"));
        }

        #endregion

        #region NFS-e

        /// <summary>
        /// The NFS-e is seeded as not generated (4) on a sale of 2 services at 120.00. Mail stays
        /// disabled until it is sent, after which the store holds status 2 and value 240.
        /// </summary>
        [Fact]
        public void NFSeHistoryDetailSendsAndMails()
        {
            var client = SeedClient();
            // The second argument 1 makes it a service product; NF-e tests use the default 0.
            var sale = SeedSale(client, SeedProduct(120m, 1), 2);
            var other = SeedSale(client, SeedProduct(10m), 1);
            SeedNFSe(sale, 4);
            using var app = new AppHarness();
            app.SignIn();
            // As in the NF-e detail test, another sale is made current so the asserts can show
            // that sending left it alone.
            OpenSale(app, other, client);
            OpenInvoice(app, "Consulte todas as NFs-e emitidas", client);
            Assert.Contains("Não gerada", app.Phone.WaitFor("Enviar"));
            Assert.Contains("is disabled", Assert.ThrowsAny<Exception>(() => app.Phone.Tap("Enviar por e-mail")).Message);

            app.Phone.Tap("Enviar");
            Assert.Contains("autorizada com sucesso", app.Phone.WaitFor("autorizada com sucesso"));
            app.Phone.Tap("Fechar");
            var nfse = Ana.All("NFSe").Single(n => J.G(n, "SaleId") == sale);
            Assert.Equal((2, 240m), (J.I(nfse, "NFSeStatus"), J.M(nfse, "Value")));
            Assert.Equal((other, false), (Session.SaleCurrent.SaleId, Session.SaleCurrent.NFSeGenerated));
            Assert.Contains($"LabelKeyAccess \"{J.S(nfse, "KeyAccess")}\"", app.Phone.WaitFor("NFS-e autorizada"));
            app.Phone.Tap("Enviar por e-mail");
            app.Phone.WaitFor("Enviado e-mail");
            Assert.Contains(AppHarness.Store.Outbox, m => J.S(m, "Subject") == $"NFS-e {J.S(nfse, "Number")}" && J.S(m, "To") == Email(client));
        }

        /// <summary>
        /// Seeded as authorised (2); after the cancel the store holds status 5 and the typed
        /// reason.
        /// </summary>
        [Fact]
        public void NFSeCancelGoesToTheNFSeRoute()
        {
            var client = SeedClient();
            var sale = SeedSale(client, SeedProduct(120m, 1), 1);
            SeedNFSe(sale, 2);
            using var app = new AppHarness();
            app.SignIn();
            OpenInvoice(app, "Consulte todas as NFs-e emitidas", client);
            app.Phone.WaitFor("Cancelar NFS-e");
            app.Phone.Tap("Cancelar NFS-e");

            Assert.Contains("LabelReason \"Para cancelar a NFS-e informe o motivo\"", app.Phone.WaitFor("EntryReason"));
            app.Phone.Type("EntryReason", "Serviço não prestado");
            app.Phone.Tap("Sim");

            Assert.Contains("NFS-e cancelada", app.Phone.WaitFor("NFS-e cancelada"));
            var nfse = Ana.All("NFSe").Single(n => J.G(n, "SaleId") == sale);
            Assert.Equal((5, "Serviço não prestado"), (J.I(nfse, "NFSeStatus"), J.S(nfse, "ReasonCancellation")));
        }

        #endregion

        #region Tributes, sequences, accountant

        /// <summary>
        /// Creates a tribute for a fresh NCM with rates typed only for states 35 and 33. It expects
        /// one state row for each of 27 state codes, with untyped states such as 41 saved at 0.
        /// </summary>
        [Fact]
        public void NCMTributesKeepOneICMSAliquotPerState()
        {
            // Starts with 3 so it never matches a product NCM from SeedProduct, which starts with
            // 2; the seven random digits make an eight-character code.
            var ncm = "3" + Random.Shared.Next(1000000, 9999999);
            using var app = new AppHarness();
            app.SignIn();
            OpenFiscal(app, "Impostos NF-e por NCM");
            app.Phone.WaitFor("ImageNew");
            app.Phone.Tap("ImageNew");
            app.Phone.WaitFor("EntryAliquot35");
            // Decimal fields are typed with a comma; for example, "1,65" is stored as 1.65.
            foreach (var (entry, text) in new[] { ("EntryNCM", ncm), ("EntryCSTICMS", "102"), ("EntryCSTPISCOFINS", "01"), ("EntryAliquotPIS", "1,65"), ("EntryAliquot35", "18,00"), ("EntryAliquot33", "20,00") })
                app.Phone.Type(entry, text);
            app.Phone.Tap("Salvar");

            app.Phone.WaitFor("== ListTribute");
            var tribute = Ana.All("TributeNCM").Single(t => J.S(t, "NCM") == ncm);
            var states = Ana.All("TributeNCMState").Where(t => J.S(t, "TributeNCMId") == J.S(tribute, "TributeNCMId")).ToDictionary(t => J.I(t, "CodeState"), t => J.M(t, "AliquotICMS"));
            Assert.Equal(27, states.Count);
            Assert.Equal((18m, 20m, 0m, 1.65m), (states[35], states[33], states[41], J.M(tribute, "AliquotPIS")));
            app.Phone.Tap(ncm);
            // Reopening by NCM shows the saved 18 % back in the field's formatted text.
            Assert.Contains("EntryAliquot35 <entry \"18,00 %\"", app.Phone.WaitFor("EntryAliquot35"));
        }

        /// <summary>
        /// The NCM list in a new product's fiscal data comes from the tributes, so the seeded
        /// product's NCM can be picked there.
        /// </summary>
        [Fact]
        public void ProductTakesItsNCMFromTheTributes()
        {
            var product = SeedProduct(10m);
            using var app = new AppHarness();
            app.SignIn();
            app.Phone.Tap("Produtos");
            app.Phone.WaitFor("ImageNew");
            app.Phone.Tap("ImageNew");
            app.Phone.WaitFor("Dados fiscais");
            app.Phone.Tap("Dados fiscais");
            app.Phone.WaitFor("LabelSelectNCM");
            app.Phone.Tap("LabelSelectNCM");
            app.Phone.WaitFor(product.NCM);
            app.Phone.Tap(product.NCM);

            Assert.Contains($"LabelSelectNCM \"{product.NCM}\"", app.Phone.WaitFor("== PopUpDetailProductTribute"));
        }

        /// <summary>
        /// Runs once for each sequence screen. A number one below an already authorised document is
        /// refused, and one above it is saved.
        /// </summary>
        [Theory]
        [InlineData("Sequência NF-e (nota de produto)", "NF-e (nota de produto)")]
        [InlineData("Sequência NFS-e (nota de serviço)", "NFS-e (nota de serviço)")]
        public void SequenceNumberIsSetNotBelowAnAuthorisedNumber(string menu, string title)
        {
            var nfe = title.StartsWith("NF-e");
            // Services (type 1) for the NFS-e case, goods (0) for the NF-e case.
            var sale = SeedSale(SeedClient(), SeedProduct(10m, nfe ? 0 : 1), 1);
            var authorised = J.I(nfe ? SeedInvoice(sale, 100) : SeedNFSe(sale, 2), "Number");
            using var app = new AppHarness();
            app.SignIn();
            OpenFiscal(app, menu);
            Assert.Contains($"Informe o numero da última {title} emitida", app.Phone.WaitFor("EntrySystemSequence"));

            // For example, with an authorised number of 5003, typing 5002 is refused and 5004 is
            // then saved.
            app.Phone.Type("EntrySystemSequence", (authorised - 1).ToString());
            app.Phone.Tap("Atualizar");
            Assert.Contains("autorizada com número maior", app.Phone.WaitFor("autorizada com número maior"));
            app.Phone.Tap("Fechar");
            app.Phone.WaitFor("== ListMenus");
            app.Phone.Tap(menu);
            app.Phone.WaitFor("EntrySystemSequence");
            app.Phone.Type("EntrySystemSequence", (authorised + 1).ToString());
            app.Phone.Tap("Atualizar");

            Assert.Contains($"Sequência {title} atualizada", app.Phone.WaitFor("atualizada"));
            // For NF-e the value lands in the store's fiscal parameters and in the local
            // parameters; for NFS-e it lands in the company's NFS-e counter.
            Assert.Equal(authorised + 1, nfe ? J.I(Fiscal.Parameters(Ana), "FiscalInvoiceSequence") : Ana.NFSeNumber);
            if (nfe)
                Assert.Equal(authorised + 1, new Repository<ParametersFiscalInvoiceFlexDocs>().GetFirst().FiscalInvoiceSequence);
        }

        /// <summary>
        /// Fills the accountant's contact data, then tries a postal code the lookup finds (state
        /// and street filled) and one it doesn't (street cleared). It then picks the state by hand,
        /// saves, reopens and saves again unchanged.
        /// </summary>
        [Fact]
        public void AccountantAddressComesFromThePostalCodeOrTheStatePickerAndSavesAgain()
        {
            using var app = new AppHarness();
            app.SignIn();
            OpenFiscal(app, "Minha contabilidade");
            app.Phone.WaitFor("EntryPostalCode");
            foreach (var (entry, text) in new[] { ("EntryName", "Contábil Centro"), ("EntryDocument", "11.444.777/0001-61"), ("EntryEmail", "contador@example.com"), ("EntryPhoneNumber", "1133334444") })
                app.Phone.Type(entry, text);

            app.Phone.Type("EntryPostalCode", "20040-020");
            app.Phone.Tap("Buscar CEP");
            Assert.Contains("LabelSelectState \"RJ - RIO DE JANEIRO\"", app.Phone.WaitFor("RIO DE JANEIRO"));
            Assert.Contains("EntryStreet <entry \"AVENIDA RIO BRANCO\"", app.Phone.Screen());
            // The second lookup replaces the first code, so this is the code the save below
            // stores.
            app.Phone.Type("EntryPostalCode", "80000-000");
            app.Phone.Tap("Buscar CEP");
            Assert.Contains("CEP não localizado", app.Phone.WaitFor("CEP não localizado"));
            app.Phone.Tap("Fechar");
            // The failed lookup empties the street that the first lookup had filled.
            Assert.Contains("EntryStreet <entry \"\"", app.Phone.WaitFor("== PopUpDetailMyAccountant"));
            app.Phone.Tap("LabelSelectState");
            app.Phone.WaitFor("== PopUpSelectState");
            app.Phone.Tap("PARANA");
            foreach (var (entry, text) in new[] { ("EntryStreet", "Rua XV de Novembro"), ("EntryNumber", "100"), ("EntryNeighborhood", "Centro"), ("EntryCityName", "Curitiba") })
                app.Phone.Type(entry, text);
            app.Phone.Tap("LabelSave");

            app.Phone.WaitFor("== ListMenus");
            var accountant = Ana.All("Accountant").Single();
            // The saved code has no hyphen. The initials and state code come from the picked
            // state, and the city is the typed one.
            Assert.Equal(("80000000", "PR", 41, "Curitiba"), (J.S(accountant, "PostalCode"), J.S(accountant, "StateInitials"), J.I(accountant, "StateCode"), J.S(accountant, "CityName")));
            app.Phone.Tap("Minha contabilidade");
            Assert.Contains("EntryDocument <entry \"11.444.777/0001-61\"", app.Phone.WaitFor("EntryPostalCode"));
            // Saving an existing record without changes goes back to the menu, just like the first
            // save.
            app.Phone.Tap("LabelSave");
            Assert.Contains("== ListMenus", app.Phone.WaitFor("== ListMenus"));
        }

        #endregion

        #region Printing

        /// <summary>
        /// The first printer in the list becomes the default and its address is saved in the mobile
        /// parameters. Four test pages print, and after a restart the screen still has a printer.
        /// </summary>
        [Fact]
        public void PrintersScreenChoosesTheDefaultKeepsItAndPrintsTheTestPages()
        {
            var prints = PrintFolder();
            using var app = new AppHarness();
            app.SignIn();
            app.Phone.Tap("Impressoras");
            Assert.Contains("Nenhuma impressora selecionada", app.Phone.WaitFor("Impressora Bluetooth"));
            // Picks the first row of the list; selecting it is enough to store the default.
            app.Phone.Item("LW", 0);
            app.Phone.WaitFor("Faça alguns testes");
            Assert.Equal("00:11:22:33:44:55", new Repository<ParametersMobile>().GetFirst().AddressImpressoraBluetooth);

            foreach (var test in new[] { "Conectividade", "Venda", "NFe", "Boleto" })
                app.Phone.Tap(test);

            // Splits the four prints by the connectivity banner text: one plain-text print and
            // three rasters.
            var files = Prints(prints, 4).ToLookup(f => Encoding.ASCII.GetString(f).Contains("*** CONECTIVIDADE OK ****"));
            Assert.Single(files[true]);
            // 576 dots a row means 72 bytes a row in the raster header.
            Assert.Equal(new[] { 576, 576, 576 }, files[false].Select(f => Raster(f).Width));
            app.Phone.Tap(Close);
            // The restart checks that the default came from storage, not from the running session.
            app.Restart();
            app.Phone.WaitFor("== MainPage");
            app.Phone.Tap("Impressoras");
            Assert.DoesNotContain("Nenhuma impressora selecionada", app.Phone.WaitFor("Faça alguns testes"));
        }

        /// <summary>
        /// Sells 2 units at 12.50, prints from the options (choosing a printer on the way), then
        /// shares. The receipt must be a raster over 1000 rows high, and the share must be a PDF.
        /// </summary>
        [Fact]
        public void SaleReceiptPrintsAndSharesAsPdfFromTheOptionsAfterASale()
        {
            var prints = PrintFolder();
            var product = SeedProduct(12.5m);
            using var app = new AppHarness();
            app.SignIn();
            Sell(app, SeedClient(), product.Name, "2");

            PrintThroughPrinters(app, "Imprimir");
            var device = Device("share", () => app.Phone.Tap("Compartilhar"));

            var receipt = Raster(Prints(prints, 1)[0]);
            Assert.Equal(576, receipt.Width);
            Assert.True(receipt.Height > 1000);
            var shared = Regex.Match(device, "\\[device\\] share \"Segue venda nº \\d+\": (.+?) \\(application/pdf\\)").Groups[1].Value;
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(shared)[..4]));
        }

        /// <summary>
        /// The DANFE raster must contain the invoice's 44-digit key as a CODE 128 barcode that
        /// ZXing reads back exactly.
        /// </summary>
        [Fact]
        public void DanfePrintsTheAccessKeyAsCode128()
        {
            var prints = PrintFolder();
            var client = SeedClient();
            var key = J.S(SeedInvoice(SeedSale(client, SeedProduct(10m), 1), 100), "KeyAccess");
            using var app = new AppHarness();
            app.SignIn();
            OpenInvoice(app, "Consulte todas as NF-e emitidas", client);
            app.Phone.WaitFor("Chave de acesso");

            PrintThroughPrinters(app, "Imprimir");

            Assert.Equal(key, Decode(Raster(Prints(prints, 1)[0]), BarcodeFormat.CODE_128));
        }

        /// <summary>
        /// The seeded authorised NFS-e has a verification link, and the printed QR code must decode
        /// to that exact text.
        /// </summary>
        [Fact]
        public void NFSePrintsTheVerificationLinkAsQRCode()
        {
            var prints = PrintFolder();
            var client = SeedClient();
            var link = J.S(SeedNFSe(SeedSale(client, SeedProduct(120m, 1), 1), 2), "KeyAccessLink");
            using var app = new AppHarness();
            app.SignIn();
            OpenInvoice(app, "Consulte todas as NFs-e emitidas", client);
            app.Phone.WaitFor("Chave de acesso");

            PrintThroughPrinters(app, "Imprimir");

            Assert.Equal(link, Decode(Raster(Prints(prints, 1)[0]), BarcodeFormat.QR_CODE));
        }

        /// <summary>
        /// The printed slip must carry the barcode from Febraban.Make as an ITF barcode that ZXing
        /// can read.
        /// </summary>
        [Fact]
        public void BankSlipPrintsItsBarcode()
        {
            var prints = PrintFolder();
            var client = SeedClient();
            var barcode = J.S(SeedBankSlip(SeedSale(client, SeedProduct(45m), 2)), "Barcode");
            using var app = new AppHarness();
            app.SignIn();
            app.Phone.Tap("Boletos");
            app.Phone.WaitFor("Exibindo");
            Filter(app, client, false);
            app.Phone.WaitFor(client);
            app.Phone.Tap(client);
            app.Phone.WaitFor("== PopUpBankSlipDetail");

            PrintThroughPrinters(app, "Imprimir");

            var slip = Raster(Prints(prints, 1)[0]);
            Assert.Equal(576, slip.Width);
            Assert.Equal(barcode, Decode(slip, BarcodeFormat.ITF));
        }

        /// <summary>
        /// Opens the seeded installment from the receivables list by its document text "sale
        /// number/1" and prints it.
        /// </summary>
        [Fact]
        public void ReceivableReceiptPrintsFromTheInstallment()
        {
            var prints = PrintFolder();
            var client = SeedClient();
            var document = J.S(SeedInstallment(SeedSale(client, SeedProduct(30m), 1)), "NumberDocument");
            using var app = new AppHarness();
            app.SignIn();
            app.Phone.Tap("Financeiro");
            app.Phone.WaitFor("Contas a receber");
            app.Phone.Tap("Contas a receber");
            app.Phone.WaitFor(client.ToUpper());
            // The document text is the one SeedInstallment stored; the list shows the client name
            // in upper case.
            app.Phone.Tap(document);
            app.Phone.WaitFor("== PopUpAccountsReceivableReleaseEdit");

            PrintThroughPrinters(app, "Imprimir");

            Assert.Equal(576, Raster(Prints(prints, 1)[0]).Width);
        }

        /// <summary>
        /// Seeds 45 sales, each of a new product (5 units at 8.00), prints the load report, and
        /// checks that the page ends in blank rows.
        /// </summary>
        [Fact]
        public void LoadReportPrintsFromItsOptions()
        {
            var prints = PrintFolder();
            var client = SeedClient();
            // Each pass creates its own product and sale, so the report has 45 rows.
            foreach (var i in Enumerable.Range(0, 45))
                SeedSale(client, SeedProduct(8m), 5);
            using var app = new AppHarness();
            app.SignIn();
            app.Phone.Tap("Relatórios");
            app.Phone.WaitFor("Carga");
            app.Phone.Tap("Carga");
            app.Phone.WaitFor(client);
            app.Phone.Tap("ImageOptions");
            app.Phone.WaitFor("== PopUpOptionsReport");

            PrintThroughPrinters(app, "Imprimir via bluetooth");

            // The 45 rows and the footer end above the page's bottom edge, which stays blank.
            var report = Raster(Prints(prints, 1)[0]);
            Assert.Equal(576, report.Width);
            // The last 25 rows are 576 × 25 = 14,400 gray bytes, and none of them may be black
            // (0).
            Assert.DoesNotContain((byte)0, report.Gray[^(report.Width * 25)..]);
        }

        #endregion

        #region helpers

        /// <summary>
        /// Looked up again on every use, so every helper and test reaches the same company record
        /// in the store.
        /// </summary>
        static CompanyData Ana => AppHarness.Store.CompanyByEmail("ana@example.com");

        /// <summary>
        /// Appends the first six of the 32 hex digits of a new Guid, e.g. "Cliente 3f9a0c". Sell
        /// and the product code later use these six characters as a search key.
        /// </summary>
        static string Unique(string name) => $"{name} {Guid.NewGuid().ToString("N")[..6]}";

        static string Email(string client) => J.S(Ana.All("Client").Single(c => J.S(c, "Name") == client), "Email");

        /// <summary>
        /// Takes the store's gate so the app can't use the company data during the insert; returns
        /// the stored row.
        /// </summary>
        static JsonObject Put(string type, object row)
        {
            lock (AppHarness.Store.Gate)
                return Ana.Put(type, J.Obj(row));
        }

        /// <summary>
        /// Rows are keyed by the type name plus "Id"; for example, "Client" gives "ClientId".
        /// </summary>
        static Guid Id(JsonObject row, string type) => J.G(row, type + "Id");

        // A client of São Paulo with a CNPJ and an e-mail.
        static string SeedClient()
        {
            // The client is looked up by this unique name in every later helper.
            var name = Unique("Cliente");
            Put("Client", new
            {
                Name = name, NameFantasy = name, ClientType = 1, CPFCNPJ = "11222333000181", Email = $"{Guid.NewGuid():N}@example.com", Street = "Avenida Paulista",
                Number = "10", Neighborhood = "Bela Vista", PostalCode = "01310100", CityName = "São Paulo", CityCode = 3550308, State = "SP", StateInitials = "SP", StateCode = 35, Active = true
            });
            return name;
        }

        // A product with its brand, category, unit and an NCM taxed 18 % of ICMS in São Paulo.
        static (string Name, string NCM) SeedProduct(decimal price, int typeProduct = 0)
        {
            var name = Unique("Produto");
            // A leading 2 keeps seeded NCMs apart from the ones the tribute test creates with a
            // leading 3.
            var ncm = "2" + Random.Shared.Next(1000000, 9999999);
            var tribute = Put("TributeNCM", new { NCM = ncm, CSTICMS = "102", CSTPISCOFINS = "01", Active = true });
            // Only state 35 gets a rate row for this NCM.
            Put("TributeNCMState", new { TributeNCMId = Id(tribute, "TributeNCM"), CodeState = 35, AliquotICMS = 18m });
            // Stock starts at 100, which the cancel test relies on. Code is the six-character
            // suffix of the name, and the brand and category are created fresh for each product.
            Put("Product", new
            {
                Name = name, Code = name[^6..], Price = price, PurchasePrice = price / 2, QuantityStock = 100, NCM = ncm, TributeNCMId = Id(tribute, "TributeNCM"), TypeProduct = typeProduct,
                CodeService = "14.01", Active = true, BrandId = Id(Put("Brand", new { Name = Unique("Marca"), Active = true }), "Brand"),
                CategoryId = Id(Put("Category", new { Name = Unique("Categoria"), Active = true }), "Category"),
                TypeUnitId = Id(Ana.All("TypeUnit").First(t => J.S(t, "Initials") == "UN"), "TypeUnit")
            });
            return (name, ncm);
        }

        // A saved sale (or stock entry) of the client, paid in cash.
        static Guid SeedSale(string client, (string Name, string NCM) product, decimal quantity, string type = "Venda")
        {
            var p = Ana.All("Product").Single(x => J.S(x, "Name") == product.Name);
            // The line's discounted price and the sale totals are all price × quantity; for
            // example, 12.5 × 2 = 25.
            var total = J.M(p, "Price") * quantity;
            var sale = Guid.NewGuid();
            // The number counter is bumped inside the lock, so two seeded sales never share a
            // number.
            lock (AppHarness.Store.Gate)
                Ana.Put("Sale", J.Obj(new
                {
                    SaleId = sale, Number = ++Ana.SaleNumber, ClientId = Id(Ana.All("Client").Single(c => J.S(c, "Name") == client), "Client"),
                    TypeSaleId = Id(Ana.All("TypeSale").Single(t => J.S(t, "Name") == type), "TypeSale"), ValueFinalSale = total, ValueFinalSaleWithDiscount = total,
                    SaleItem = new[] { new { SaleItemId = Guid.NewGuid(), SaleId = sale, ProductId = Id(p, "Product"), Quantity = quantity, PriceSold = J.M(p, "Price"), PriceSoldWithDiscount = total } },
                    SaleFormPayment = new[] { new { SaleId = sale, FormPaymentId = Id(Ana.All("FormPayment").Single(f => J.S(f, "Name") == "Dinheiro"), "FormPayment") } },
                    SalePaymentCondition = new[] { new { SaleId = sale, PaymentConditionId = Id(Ana.All("PaymentCondition").Single(f => J.S(f, "Name") == "À vista"), "PaymentCondition") } },
                    DateDelivery = DateTime.Today, ApplicationUserId = J.G(AppHarness.Store.UserByEmail("ana@example.com"), "ApplicationUserId")
                }));
            return sale;
        }

        // An NF-e of the sale as the tax office left it: 100 authorised (now), 95 rejected.
        static JsonObject SeedInvoice(Guid sale, int status)
        {
            lock (AppHarness.Store.Gate)
            {
                // The store counter plus 5000; for example, a counter of 3 gives number 5003.
                var number = ++Ana.FiscalInvoiceNumber + 5000;
                // The key is built from the same number, so the printed key and the number agree.
                var key = Fiscal.AccessKey(35, DateTime.Now, "11444777000161", 1, number, 12345678);
                return Ana.Put("FiscalInvoice", J.Obj(new
                {
                    SaleId = sale, Number = number, Serie = "1", KeyAccess = key, CNF = "12345678", FiscalInvoiceStatus = status, DateProtocol = DateTime.Now,
                    MessageResult = status == 100 ? "Autorizado o uso da NF-e" : "Rejeição: falha no schema XML"
                }));
            }
        }

        // An NF-S-e of the sale: 2 authorised, 4 not yet generated.
        static JsonObject SeedNFSe(Guid sale, int status)
        {
            lock (AppHarness.Store.Gate)
            {
                var s = Ana.Find("Sale", sale);
                var client = Ana.Find("Client", J.GN(s, "ClientId"));
                // Only authorised NFS-e take a number; the others keep 0 and get no key or link.
                var number = status == 2 ? ++Ana.NFSeNumber : 0;
                // Key and link share the code "AB" plus the number padded to six digits; for
                // example, 7 gives AB000007.
                return Ana.Put("NFSe", J.Obj(new
                {
                    SaleId = sale, Number = number, Serie = "1", Client = J.S(client, "Name"), Document = J.S(client, "CPFCNPJ"), Value = J.M(s, "ValueFinalSaleWithDiscount"),
                    NFSeStatus = status, NFSeStatusDescription = status == 2 ? "Autorizada" : "Não gerada", MessageResult = status == 2 ? "NFS-e autorizada" : "NFS-e não gerada",
                    KeyAccess = status == 2 ? $"AB{number:000000}" : null, KeyAccessLink = status == 2 ? $"https://nfse.example/verificar?codigo=AB{number:000000}" : null
                }));
            }
        }

        // The sale's one bank slip, due today, with its FEBRABAN barcode and line.
        static JsonObject SeedBankSlip(Guid sale)
        {
            lock (AppHarness.Store.Gate)
            {
                var s = Ana.Find("Sale", sale);
                var account = Ana.All("AccountBank").First();
                // The bank's own number is a store counter padded to eleven digits; for example,
                // 42 gives "00000000042".
                var (value, due, ourNumber) = (J.M(s, "ValueFinalSaleWithDiscount"), DateTime.Today, (++Ana.OurNumber).ToString("00000000000"));
                // Barcode and digitable line are built from the account's bank, agency, wallet and
                // account, plus the due date and value. The print test decodes this barcode.
                var (barcode, line) = Febraban.Make(J.S(account, "CodeBank"), J.S(account, "NumberAgency"), J.S(account, "TypeWallet"), ourNumber, J.S(account, "Account"), due, value);
                return Ana.Put("BankSlip", J.Obj(new
                {
                    SaleId = sale, ClientId = J.G(s, "ClientId"), AccountBankId = Id(account, "AccountBank"), InstallmentsNumber = 1, Installments = 1, Value = value, DueDate = due, OurNumber = ourNumber,
                    DVOurNumber = Febraban.OurNumberDigit(J.S(account, "TypeWallet"), ourNumber), Barcode = barcode, DigitableLine = line, NumberDocument = $"{J.I(s, "Number")}/1", BankSlipStatus = 1
                }));
            }
        }

        // The sale's one receivable installment, due today.
        static JsonObject SeedInstallment(Guid sale)
        {
            var s = Ana.Find("Sale", sale);
            // The document text "sale number/1" is what the receivables test taps.
            return Put("AccountsReceivableRelease", new
            {
                SaleId = sale, ClientId = J.G(s, "ClientId"), InstallmentsNumber = 1, Installments = 1, DateScheduled = DateTime.Today, Value = J.M(s, "ValueFinalSaleWithDiscount"),
                ValueReceived = 0m, StatusAccountPayableReceivable = 3, NumberDocument = $"{J.I(s, "Number")}/1"
            });
        }

        // A sale of the product to the client, paid in cash, made through the sale flow; ends on the options after it.
        static void Sell(AppHarness app, string client, string product, string quantity)
        {
            // Each step waits for the next screen's text before tapping, since a tap acts on
            // whatever is shown at that moment.
            app.Phone.Tap("Nova venda");
            app.Phone.WaitFor("Selecione o cliente");
            app.Phone.Tap(@"\uE8B6");
            // Searches by the six-character Unique suffix, which picks out this test's client
            // among others with the same prefix.
            app.Phone.Type("EntrySearch", client[^6..]);
            app.Phone.WaitFor(client);
            app.Phone.Tap(client);
            app.Phone.WaitFor("Qual tipo de lançamento");
            app.Phone.Tap("Venda");
            app.Phone.WaitFor("ImageSeach");
            app.Phone.Tap("ImageSeach");
            app.Phone.Type("EntrySearch", product[^6..]);
            app.Phone.WaitFor(product);
            app.Phone.Tap(product);
            app.Phone.WaitFor("EntryQuantity");
            app.Phone.Type("EntryQuantity", quantity);
            app.Phone.Tap("Confirmar");
            app.Phone.Tap(@"\uE317");
            app.Phone.WaitFor(@"\uEAAA");
            app.Phone.Tap(@"\uEAAA");
            app.Phone.WaitFor("Dinheiro");
            app.Phone.Tap("Dinheiro");
            app.Phone.WaitFor("Concluir");
            app.Phone.Tap("Concluir");
            // Ends with the options popup open; callers continue from there.
            app.Phone.WaitFor("== PopUpOptionsSaleComplete");
        }

        /// <summary>
        /// Opens the fiscal menu and then one of its entries, waiting for the entry to appear
        /// first.
        /// </summary>
        static void OpenFiscal(AppHarness app, string menu)
        {
            app.Phone.Tap("Fiscal");
            app.Phone.WaitFor(menu);
            app.Phone.Tap(menu);
        }

        // Opens the sale's options from the commercial history and goes back to the main page; the sale stays the
        // session's current one.
        static void OpenSale(AppHarness app, Guid sale, string client)
        {
            // History rows read "Nº <number> <client>".
            app.Phone.Tap("Histórico");
            var row = $"Nº {J.I(Ana.Find("Sale", sale), "Number")} {client}";
            app.Phone.WaitFor(row);
            app.Phone.Tap(row);
            app.Phone.WaitFor("== PopUpOptionsSaleComplete");
            app.Phone.Tap(Close);
            app.Phone.WaitFor("== ListHistoryCommercial");
            app.Phone.Tap(Close);
            // The main page is reached once the company's fantasy-name label shows.
            app.Phone.WaitFor("LabelNameFantasy");
        }

        // Opens the client's invoice from the invoice history of the menu.
        static void OpenInvoice(AppHarness app, string menu, string client)
        {
            // The invoice list is reached through the fiscal menu, and the client's row is tapped
            // once it is listed.
            OpenFiscal(app, menu);
            app.Phone.WaitFor(client);
            app.Phone.Tap(client);
        }

        static void Filter(AppHarness app, string text, bool authorisedOnly)
        {
            // Opens the filter popup from the list.
            app.Phone.Tap(@"\uE8B6");
            var screen = app.Phone.WaitFor("== PopUpFilter");
            app.Phone.Type("EntryFilter", text);
            // Checks the screen captured when the popup opened. A box shown as "[ ]" is tapped
            // only when authorised-only is asked for, and "[x]" only when it isn't, so each box
            // ends in the wanted state. A box not on the screen is left alone.
            foreach (var box in new[] { "CheckBoxFiscalInvoiceAuthorized", "CheckBoxNFSeAuthorized" })
                if (screen.Contains($"{box} [{(authorisedOnly ? " " : "x")}]"))
                    app.Phone.Tap(box);
            app.Phone.Tap("Filtrar");
        }

        // A fresh printer folder for the test's prints.
        internal static string PrintFolder()
        {
            // A new temp subdirectory for each call keeps one test's prints out of another's
            // count.
            var folder = Directory.CreateTempSubdirectory("belleno-prints").FullName;
            // Set for the whole process; every printing test calls this before creating its
            // AppHarness.
            Environment.SetEnvironmentVariable("BELLENO_PRINTS", folder);
            return folder;
        }

        // Taps a print button with no printer chosen: the Printers screen opens, the default is chosen, then the print.
        internal static void PrintThroughPrinters(AppHarness app, string print)
        {
            // The first tap lands on the Printers screen because no printer is stored yet.
            app.Phone.Tap(print);
            app.Phone.WaitFor("== Printers");
            app.Phone.Item("LW", 0);
            app.Phone.WaitFor("Faça alguns testes");
            app.Phone.Tap(Close);
            // The second tap, now with a default printer, sends the print.
            app.Phone.Tap(print);
        }

        // The prints the printer received, oldest first, once the given number of connections have closed.
        internal static List<byte[]> Prints(string folder, int count)
        {
            // Polls every 100 ms for up to 30 s.
            for (var end = DateTime.Now.AddSeconds(30); DateTime.Now < end; Thread.Sleep(100))
            {
                var files = Directory.GetFiles(folder).OrderBy(f => f).ToList();
                // Waits until at least count files exist; any files beyond count are returned too.
                if (files.Count < count)
                    continue;
                try
                {
                    // FileShare.None fails with IOException while a file is still held open
                    // elsewhere, so a half-written print is retried on the next pass instead of
                    // being read.
                    return files.Select(f => { using var s = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.None); using var m = new MemoryStream(); s.CopyTo(m); return m.ToArray(); }).ToList();
                }
                catch (IOException) { }
            }
            // Reached only when 30 s pass without count readable files.
            throw new TimeoutException($"fewer than {count} prints in {folder}");
        }

        // The first GS v 0 raster image of a print (8 dots a byte, high bit first, a set bit prints black) as gray pixels.
        internal static (int Width, int Height, byte[] Gray) Raster(byte[] print)
        {
            // Finds the first GS v 0 header (1D 76 30). The range stops 8 bytes short of the end
            // so the header's bytes at+4 to at+7 exist, and First throws if no raster is present.
            var at = Enumerable.Range(0, print.Length - 8).First(i => print[i] == 0x1D && print[i + 1] == 0x76 && print[i + 2] == 0x30);
            // Byte at+3 is skipped. Bytes per row and height are little-endian 16-bit values; for
            // example, 72 and 0 give 72 bytes, which is a width of 576 dots.
            int rowBytes = print[at + 4] + print[at + 5] * 256, height = print[at + 6] + print[at + 7] * 256, width = rowBytes * 8;
            var gray = new byte[width * height];
            // Pixel x of row y is bit x % 8 of byte x / 8, counted from the high bit; for example,
            // x = 10 tests byte 1 with mask 0x20.
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    gray[y * width + x] = (print[at + 8 + y * rowBytes + x / 8] & (0x80 >> (x % 8))) != 0 ? (byte)0 : (byte)255;
            return (width, height, gray);
        }

        internal static string Decode((int Width, int Height, byte[] Gray) raster, BarcodeFormat format)
        {
            // Limiting the reader to the expected format while letting it try harder and rotate
            // stops it from reading some other symbol on the print.
            var reader = new BarcodeReaderGeneric { AutoRotate = true, Options = { TryHarder = true, PossibleFormats = new List<BarcodeFormat> { format } } };
            // Gray8 takes one byte a pixel, matching Raster's output; the result is null when
            // nothing decodes.
            return reader.Decode(new RGBLuminanceSource(raster.Gray, raster.Width, raster.Height, RGBLuminanceSource.BitmapFormat.Gray8))?.Text;
        }

        // What the device shows outside the app's screen ("[device] open ...", shares) from the action until a line
        // starts with the awaited text (or 30 s pass).
        static string Device(string awaited, Action action)
        {
            // Created before the action so the lines the action produces are caught, and disposed
            // when the method returns.
            using var device = new DeviceLines();
            action();
            // Keeps only the "[device]" lines, each up to its line end, joined with \n.
            return string.Join("\n", Regex.Matches(device.WaitFor(awaited), @"\[device\][^\r\n]*").Select(m => m.Value));
        }

        #endregion
    }
}

namespace belleno.Tests
{
    // The rules the NF-e rests on: number, access key, ICMS per item, and the NCM tributes' validation.
    [Collection("app")]
    public class FiscalRulesTests
    {
        /// <summary>
        /// xUnit supplies the "app" collection's AppStorage. Tests in one collection don't run in
        /// parallel, which these need because they replace Session state and local repository rows.
        /// </summary>
        public FiscalRulesTests(AppStorage storage)
        {
        }

        /// <summary>
        /// Three cases: with no own sequence, the number is 1 from the parameters sequence 0; an
        /// own sequence of 41 gives 42, stored on the user; and a user serie of "1" still yields
        /// serie "001".
        /// </summary>
        [Theory]
        [InlineData(null, 1, "001")]
        [InlineData(41, 42, "001")]
        [InlineData(null, 1, "1")]
        public void NFeTakesTheNextNumberTheAccessKeyAndTheICMSOfEachItem(int? ownSequence, int next, string serie)
        {
            // The returned sale is unused; the session's current sale is what Generate is checked
            // against.
            var sale = SaleOfTwoItems(35, ownSequence, serie);

            Assert.True(new GenerateFiscalInvoice().Generate());

            var invoice = Session.SaleCurrent.FiscalInvoice;
            // 35, year and month, the company document, 55001, the nine-digit number, then 5 and
            // the security key 18005127; CheckDigit appends the 44th digit.
            var body = $"35{DateTime.Now:yyMM}9999909091027055001{next:000000000}518005127";
            Assert.Equal(body + CheckDigit(body), invoice.KeyAccess);
            Assert.Equal((next, "001", "18005127"), (invoice.Number, invoice.Serie, invoice.CNF));
            // Each item is 18 % of its line total rounded to cents: 33.33 × 0.18 = 5.9994 → 6.00,
            // and 66.67 × 0.18 = 12.0006 → 12.00. The invoice sums to 18.00 on a base of 100.00.
            Assert.Equal(new[] { (6.00m, 33.33m), (12.00m, 66.67m) }, Session.SaleCurrent.SaleItem.Select(i => (i.ValueICMS, i.ValueBaseICMS)));
            Assert.Equal((18.00m, 100.00m), (invoice.ValueICMS, invoice.ValueBaseICMS));
            // The number advances the sequence it came from: the user's own when there is one,
            // otherwise the parameters'.
            Assert.Equal(next, ownSequence.HasValue ? new Repository<ApplicationUser>().GetFirst().FiscalInvoiceSequence : new Repository<ParametersFiscalInvoiceFlexDocs>().GetFirst().FiscalInvoiceSequence);
        }

        [Fact]
        public void NFeIsNotBuiltWhenTheClientsStateHasNoTributeAndKeepsTheNumber()
        {
            // The client's state 33 has no ICMS row for the NCM, which only has a rate for 35.
            SaleOfTwoItems(33, null);

            Assert.False(new GenerateFiscalInvoice().Generate());

            // Assert.Single also requires exactly one error, and that error must name the product.
            Assert.Contains("Verifique se o produto Café 500 g está parametrizado", Assert.Single(Session.SaleCurrent.Errors));
            // A failed generation leaves the parameters sequence at 0.
            Assert.Equal(0, new Repository<ParametersFiscalInvoiceFlexDocs>().GetFirst().FiscalInvoiceSequence);
        }

        [Theory]
        [InlineData("09012100", "102", "01", "")]
        [InlineData("", "102", "01", "NCM é obrigatório|NCM precisa ter no mínimo 3 e máximo 150 caracteres")]
        [InlineData("0901", "102", "01", "NCM precisa ter no mínimo 3 e máximo 150 caracteres")]
        [InlineData("09012100", "", "1020", "Código de Situação Tributária é obrigatório|Código de Situação Tributária Contribuinte máximo 2 digitos")]
        public void NCMTributesNeedTheCodeAndBothSituations(string ncm, string cstIcms, string cstPisCofins, string errors)
        {
            // Validated directly, with no repository or screen involved.
            var tribute = new TributeNCM { NCM = ncm, CSTICMS = cstIcms, CSTPISCOFINS = cstPisCofins, CompanyId = Guid.NewGuid(), CreatedAt = DateTime.Now, UpdatedAt = DateTime.Now };

            var result = new TributeNCMFluentValidation().Validate(tribute);

            // Messages are joined with "|" after runs of spaces are collapsed to one space; an
            // empty string means no errors.
            Assert.Equal(errors, string.Join("|", result.Errors.Select(e => Regex.Replace(e.ErrorMessage, " +", " "))));
        }

        // A sale to a client of the state of two coffee items (line totals 33.33 and 66.67); the NCM is taxed 18 % in SP.
        static Sale SaleOfTwoItems(int clientState, int? ownSequence, string serie = "001")
        {
            // Deletes and re-adds the parameters, user and tributes, so each test starts from
            // sequence 0 and a single tribute row.
            new Repository<ParametersFiscalInvoiceFlexDocs>().Delete();
            new Repository<ParametersFiscalInvoiceFlexDocs>().Add(new ParametersFiscalInvoiceFlexDocs { Serie = "1", SecurityKey = "18005127", FiscalInvoiceSequence = 0 }, true);
            // The user is both set on the session and saved locally, since test 816 reads the
            // sequence back from the repository.
            Session.ApplicationUser = new ApplicationUser { ApplicationUserId = Guid.NewGuid(), FiscalInvoiceSequence = ownSequence, FiscalInvoiceSerieDefault = serie };
            new RepositoryApplicationUser().Delete();
            new RepositoryApplicationUser().Add(Session.ApplicationUser, true);
            Session.Company = new Company { CompanyId = Guid.NewGuid(), NameFantasy = "Loja Modelo", Document = "99999090910270", StateCode = 35 };
            var tribute = new TributeNCM { NCM = "09012100", CSTICMS = "102", CSTPISCOFINS = "01" };
            new RepositoryTributeNCM().Delete();
            new RepositoryTributeNCMState().Delete();
            new RepositoryTributeNCM().Add(tribute, true);
            new RepositoryTributeNCMState().Add(new TributeNCMState { TributeNCMId = tribute.TributeNCMId, CodeState = 35, AliquotICMS = 18m }, true);
            // Both items use this one product; Session.Product holds it so the product can be
            // found by id.
            var product = new Product { ProductId = Guid.NewGuid(), Name = "Café 500 g", NCM = "09012100" };
            Session.Product = new ObservableCollection<Product> { product };
            return Session.SaleCurrent = new Sale
            {
                SaleId = Guid.NewGuid(), Client = new Client { Name = "Mercado Bom Preço", StateCode = clientState }, TypeSale = new TypeSale { Name = "Venda" },
                SaleItem = new List<SaleItem> { new SaleItem { ProductId = product.ProductId, Quantity = 1, PriceSoldWithDiscount = 33.33m }, new SaleItem { ProductId = product.ProductId, Quantity = 2, PriceSoldWithDiscount = 66.67m } }
            };
        }

        // Modulo 11 with weights 2 to 9 from the right; remainders 0 and 1 give 0 (the NF-e manual's example
        // 3508059999909091027055001000000001518005127 gets 3).
        static char CheckDigit(string digits)
        {
            // After reversing, the rightmost digit gets weight 2; weights run from 2 to 9, then
            // start again at 2 on the ninth digit from the right.
            var rest = digits.Reverse().Select((c, i) => (c - '0') * (2 + i % 8)).Sum() % 11;
            // For example, a remainder of 5 gives 11 − 5 = 6; remainders of 0 and 1 give '0'.
            return rest < 2 ? '0' : (char)('0' + 11 - rest);
        }
    }
}
