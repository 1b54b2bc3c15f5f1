/*
 * Drives the app's service classes against the backend inside the shared "app" collection. Each
 * test first signs up a fresh guest company through ServiceApi, which fills the static Session,
 * then calls services the way screens do and checks both the results and what a later read
 * returns. Session is static and shared with the collection's other tests, so the class copies it
 * when constructed and writes it back in Dispose. The helpers build what a sale needs, in order: a
 * guest, then a client and a product, then the sale types that GetTypeSale downloads, then a sale
 * posted from Session.SaleCurrent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Common;
using _belleno.Model.Authentication;
using _belleno.Model.Commercial;
using _belleno.Model.Commercial.Resume;
using _belleno.Model.Financial;
using _belleno.Repository;
using _belleno.Service;
using Backend;
using Xunit;
using static _belleno.Common.Enums;

namespace belleno.Tests
{
    // The contract between the app's service classes and the backend stand-in (request shapes, the token, paging
    // numbers), called as the screens call them, without the screens.
    [Collection("app")]
    public class ServiceContractTests : IDisposable
    {
        /// <summary>
        /// Captured at construction. xUnit creates a new instance for each test, so this is the
        /// session as it stood before the test signed anyone up.
        /// </summary>
        readonly (ApplicationUser, _belleno.Model.Administration.Company, _belleno.Model.Global.DashboardView, bool) _session =
            (Session.ApplicationUser, Session.Company, Session.Dashboard, Session.Login);

        /// <summary>
        /// The fixture argument is not used in the body. Asking for it makes xUnit supply the
        /// collection fixture before the test runs.
        /// </summary>
        public ServiceContractTests(AppStorage storage)
        {
        }

        // The other tests of the collection keep the session the fixture set.
        public void Dispose() => (Session.ApplicationUser, Session.Company, Session.Dashboard, Session.Login) = _session;

        [Fact]
        public async Task SlipInstructionIsCreatedListedUpdatedAndDeleted()
        {
            // The sign-up leaves Session pointing at the new company, and the service calls below
            // act for it.
            await SignUpGuest("Fabi Nunes");
            var service = new ServiceBankSlipDefaultInstructionsApi();

            // PostNew returns only a success flag and no id, so the new instruction is found again
            // by its text. Single fails if that text was stored twice or not at all.
            Assert.True((await service.PostNew(new BankSlipDefaultInstructions { Instruction = "Cobrar multa de 2%" })).Success);
            var created = (await service.Get()).Single(i => i.Instruction == "Cobrar multa de 2%");
            created.Instruction = "Cobrar multa de 2% após o vencimento";
            Assert.True((await service.Update(created)).Success);
            // Reads the instruction back from the service instead of trusting the local object,
            // which was edited in place before Update.
            Assert.Equal(created.Instruction, (await service.Get()).Single(i => i.BankSlipDefaultInstructionsId == created.BankSlipDefaultInstructionsId).Instruction);
            Assert.True((await service.Delete(created.BankSlipDefaultInstructionsId)).Success);

            Assert.DoesNotContain(await service.Get(), i => i.BankSlipDefaultInstructionsId == created.BankSlipDefaultInstructionsId);
        }

        [Fact]
        public async Task SalesHistoryPagesAndFiltersThePostedSales()
        {
            // The test expects the three sales to be numbered 1, 2 and 3 in posting order, one per
            // day from two days ago to today.
            var (client, product) = await NewCompanyWithClientAndProduct("Gil Costa");
            var days = new[] { DateTime.Today.AddDays(-2), DateTime.Today.AddDays(-1), DateTime.Today };
            foreach (var day in days)
                Assert.True(await PostSale(client, product, 1, 10m, "Venda", day));
            var history = new ServiceSaleHistoryApi();

            // With two records per page, Rows counts the rows on this page and TotalRows counts
            // all three. The list comes newest number first, so page 1 holds 3 and 2 and page 2
            // holds only 1.
            var first = await history.GetList(page: 1, records: 2);
            Assert.Equal((2, 3), (first.Data.Rows, first.Data.TotalRows));
            Assert.Equal(new[] { 3, 2 }, first.Data.Data.Select(s => s.Number));
            Assert.Equal(new[] { 1 }, (await history.GetList(page: 2, records: 2)).Data.Data.Select(s => s.Number));

            // Combines a one-day date range, the client's name text and the client id. Only the
            // middle sale matches, and its total is 1 × 10 = 10.
            var filtered = (await history.GetList(dateStart: days[1], dateEnd: days[1], filter: "Mercearia Gil", clientId: client.ClientId)).Data.Data.Single();
            Assert.Equal((2, client.Name, 10m), (filtered.Number, filtered.Client.Name, filtered.ValueFinalSaleWithDiscount));
        }

        [Fact]
        public async Task DownloadsReportAFailedRequest()
        {
            await SignUpGuest("Rui Dias");
            // With the token replaced, every download below must report failure with false. An
            // exception would fail the test.
            Session.ApplicationUser.AccessToken = "sessao-expirada";

            Assert.False(await new ServiceClientApi().GetClient());
            Assert.False(await new ServiceTypeSaleApi().GetTypeSale());
            Assert.False(await new ServiceProductApi().GetProduct());
            Assert.False(await new ServiceFormPaymentAPI().GetFormPayment());
            Assert.False(await new ServicePaymentConditionAPI().GetPaymentCondition());
            Assert.False(await new ServiceKeyPIXAPI().GetKeyPIX());
            Assert.False(await new ServiceBrandApi().GetBrand());
            Assert.False(await new ServiceCategoryApi().GetCategory());
        }

        /// <summary>
        /// A new Guid per call, so every sign-up uses an address no earlier call has used.
        /// </summary>
        static string NewEmail() => $"contrato-{Guid.NewGuid():N}@example.com";

        static async Task<string> SignUpGuest(string name)
        {
            var email = NewEmail();
            var plan = J.G(AppHarness.Store.Plans().First(), "PlansSignatureId");
            // Logging in with null credentials and a Guest is the sign-up path. It must succeed
            // and leave Session set for the new company.
            Assert.True(await new ServiceApi().LoginApiAsync(null, null, new Guest { Name = name, Email = email, Phone = "(11) 9 8765-0000", PlanSignarureId = plan }));
            return email;
        }

        // A new company with one client and one product (10 in stock), made through the services.
        static async Task<(Client, Product)> NewCompanyWithClientAndProduct(string name)
        {
            await SignUpGuest(name);
            // The document is a valid CNPJ, so the client passes validation. The Errors lists of
            // both returned objects must be empty for the two saves to count as accepted.
            var client = await new ServiceClientApi().PostPutClient(new Client { Name = "Mercearia " + name, ClientType = EClientType.LegalEntity, Document = "11.222.333/0001-81", Active = true, New = true });
            var product = await new ServiceProductApi().PostPutProduct2(new Product { Name = "Açúcar 1 kg", Price = 18.5m, QuantityStock = 10, Active = true, New = true });
            Assert.Empty(client.Errors.Concat(product.Errors));
            // PostSale looks up the sale type in the local repository, so the types must be
            // downloaded before any sale is posted.
            Assert.True(await new ServiceTypeSaleApi().GetTypeSale());
            return (client, product);
        }

        static async Task<bool> PostSale(Client client, Product product, decimal quantity, decimal price, string typeSale, DateTime createdAt)
        {
            // Filtered by the session's company because storage can also hold types of companies
            // that earlier tests signed up. Single fails if GetTypeSale did not run.
            var type = new Repository<TypeSale>().GetAll().Single(t => t.CompanyId == Session.Company.CompanyId && t.Name == typeSale);
            // The sale goes into Session.SaleCurrent because PostPutSaleOnline takes no parameter.
            // Totals are quantity × price with no discount, e.g. 1 × 10 = 10.
            Session.SaleCurrent = new Sale { New = true, ClientId = client.ClientId, TypeSaleId = type.TypeSaleId, CreatedAt = createdAt, ApplicationUserId = Session.ApplicationUser.ApplicationUserId, ValueFinalSale = quantity * price, ValueFinalSaleWithDiscount = quantity * price };
            Session.SaleCurrent.SaleItem.Add(new SaleItem { ProductId = product.ProductId, Quantity = quantity, PriceSold = price, PriceSoldWithDiscount = price });
            return await new ServiceSaleApi().PostPutSaleOnline();
        }
    }
}
