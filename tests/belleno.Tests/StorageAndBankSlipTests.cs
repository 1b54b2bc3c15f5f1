/*
 * Tests the generic local repository and the bank slip generator. The repository test starts from
 * an emptied table and runs through add, update, sorted and paged reads, and delete. The slip
 * tests set Session.ApplicationUser and Session.SaleCurrent, which GenerateBankSlip uses. It
 * splits the sale value into installments, writes them to SaleCurrent.BankSlip, and numbers them
 * after the user's slip sequence. Two helpers recompute the barcode and digitable-line check
 * digits independently, so the generated codes are checked digit by digit.
 */
using System;
using System.Linq;
using _belleno.Common;
using _belleno.ManagmentBankSlip;
using _belleno.Model.Authentication;
using _belleno.Model.Commercial;
using _belleno.Model.Financial;
using _belleno.Repository;
using Xunit;
using static _belleno.Common.Enums;

namespace belleno.Tests
{
    /// <summary>
    /// Joins the app collection so the shared storage is ready and these tests never run in
    /// parallel with the others that change Session.
    /// </summary>
    [Collection("app")]
    public class StorageAndBankSlipTests
    {
        public StorageAndBankSlipTests(AppStorage storage)
        {
        }

        [Fact]
        public void RepositoryStoresUpdatesListsPagesAndDeletes()
        {
            var repository = new Repository<Brand>();
            // Empties the table first, so counts and orderings see only the three rows added here.
            repository.Delete();
            // Only the third brand is inactive, and the three are created one day apart in the
            // order listed.
            var brands = new[] { "Cacau", "Acme", "Bela" }
                .Select((name, i) => new Brand { Name = name, Active = name != "Bela", CreatedAt = new DateTime(2025, 1, 1).AddDays(i) }).ToList();
            brands.ForEach(brand => repository.Add(brand, true));

            brands[1].Name = "Acme Ltda";
            repository.Update(brands[1]);

            // Reading from storage, not from the list, shows that Update persisted the new name.
            // The stored row also comes back with Sync set.
            var stored = repository.GetById(brands[1].BrandId);
            Assert.Equal("Acme Ltda", stored.Name);
            Assert.True(stored.Sync);
            Assert.Equal(new[] { "Acme Ltda", "Bela", "Cacau" }, repository.GetAll("Name").Select(b => b.Name));
            // Without a sort field, the first page of two comes in reverse of how the rows were
            // created. With the name sort, the second page of two holds only the last of the three
            // names in ascending order.
            Assert.Equal(new[] { "Bela", "Acme Ltda" }, repository.GetAll(2, 0).Select(b => b.Name));
            Assert.Equal(new[] { "Cacau" }, repository.GetAll(2, 1, "Name", true).Select(b => b.Name));

            // After deleting by id, GetById returns null rather than throwing, and two rows
            // remain.
            repository.DeleteById(brands[0].BrandId);
            Assert.Null(repository.GetById(brands[0].BrandId));
            Assert.Equal(2, repository.GetCount());
        }

        /// <summary>
        /// One bank is given an assignor number and no modality, the other a modality and no
        /// assignor. Both must still produce valid barcodes and lines.
        /// </summary>
        [Theory]
        [InlineData("001", "1234567", "", "17")]
        [InlineData("748", "", "05", "1")]
        public void BankSlipsCarryBarcodeAndLineWithRightDigits(string codeBank, string assignor, string modality, string wallet)
        {
            Session.ApplicationUser = new ApplicationUser();
            // The condition's day terms hold "3", and the sale gets three monthly installments.
            Session.SaleCurrent = NewSale("3");

            Assert.True(new GenerateBankSlip().Generate(NewAccount(codeBank, assignor, modality, wallet)));

            var slips = Session.SaleCurrent.BankSlip;
            // Each due date falls one month after the previous one on the sale's day of the month.
            // The second falls on a Saturday and moves to the following Monday.
            Assert.Equal(new[] { new DateTime(2025, 4, 10), new DateTime(2025, 5, 12), new DateTime(2025, 6, 10) }, slips.Select(s => s.DueDate.Date));
            // 100 split three ways gives 33.33 each, and the last slip takes the leftover cent:
            // 100 − 2 × 33.33 = 33.34.
            Assert.Equal(new[] { 33.33m, 33.33m, 33.34m }, slips.Select(s => s.Value));
            foreach (var slip in slips)
            {
                var code = slip.Barcode;
                Assert.Matches("^[0-9]{44}$", code);
                Assert.Equal(codeBank + "9", code[..4]);
                // The general digit sits at index 4 and is computed over the other 43 digits.
                Assert.Equal(GeneralDigit(code[..4] + code[5..]), code[4]);
                // The due-date factor started again at 1000 on 2025-02-22.
                Assert.Equal(((slip.DueDate.Date - new DateTime(2025, 2, 22)).Days + 1000).ToString(), code[5..9]);
                // The value in cents, padded to ten digits, e.g. 33.34 becomes 0000003334.
                Assert.Equal(((long)(slip.Value * 100)).ToString("D10"), code[9..19]);
                var line = new string(slip.DigitableLine.Where(char.IsDigit).ToArray());
                // The line reorders the barcode into three fields, each followed by its modulo 10
                // digit, then the general digit, then the factor and value. The first field is the
                // bank and currency plus the first five free-field digits, and the next two fields
                // take ten digits each.
                Assert.Equal(Field(code[..4] + code[19..24]) + Field(code[24..34]) + Field(code[34..44]) + code[4] + code[5..19], line);
                Assert.False(string.IsNullOrEmpty(slip.OurNumber));
            }
        }

        [Fact]
        public void RegeneratingKeepsEarlierSlipsAndAddsNewInstallments()
        {
            // With the sequence at 41, the first slip gets number 42, padded to eight digits.
            Session.ApplicationUser = new ApplicationUser { ApplicationUserId = Guid.NewGuid(), BankSlipSequence = 41 };
            Session.SaleCurrent = NewSale("2");
            var account = NewAccount("341", "", "", "109");

            Assert.True(new GenerateBankSlip().Generate(account));
            Assert.Equal(new[] { "00000042", "00000043" }, Session.SaleCurrent.BankSlip.Select(s => s.OurNumber));

            // The first due date is changed and the condition grows to three installments.
            Session.SaleCurrent.BankSlip[0].DueDate = new DateTime(2025, 4, 15);
            Session.SaleCurrent.PaymentCondition.IntervalDays = "3";
            Assert.True(new GenerateBankSlip().Generate(account));

            var slips = Session.SaleCurrent.BankSlip;
            // The edited first date is kept while the later dates come out as before. The new
            // third slip takes the next number, 44, and the first two keep theirs.
            Assert.Equal(new[] { new DateTime(2025, 4, 15), new DateTime(2025, 5, 12), new DateTime(2025, 6, 10) }, slips.Select(s => s.DueDate.Date));
            Assert.Equal(new[] { "00000042", "00000043", "00000044" }, slips.Select(s => s.OurNumber));

            // Stored, the slips survive a regeneration that fails (a Banco do Brasil account whose convênio has five
            // digits), in storage and in the sale.
            new RepositoryBankSlip().Add(slips);
            Assert.False(new GenerateBankSlip().Generate(NewAccount("001", "12345", "", "17")));
            Assert.Equal(new[] { "00000042", "00000043", "00000044" }, Session.SaleCurrent.BankSlip.Select(s => s.OurNumber));
            // The failed run neither removed nor duplicated the stored slips of this sale.
            Assert.Equal(3, new RepositoryBankSlip().GetAll().Count(s => s.SaleId == Session.SaleCurrent.SaleId));
        }

        /// <summary>
        /// A fixed total of 100, a client with a valid CPF and a full address, and an installment
        /// condition whose day terms set the count.
        /// </summary>
        static Sale NewSale(string installments) => new Sale
        {
            Number = 7,
            CreatedAt = new DateTime(2025, 3, 10, 10, 0, 0),
            ValueFinalSaleWithDiscount = 100m,
            Client = new Client { Name = "Ana Souza", Document = "52998224725", Street = "Rua A", Neighborhood = "Centro", CityName = "Campinas", PostalCode = "13010-000", StateInitials = "SP" },
            PaymentCondition = new PaymentCondition { Name = "30/60/90", TypePaymentCondition = ETypePaymentCondition.Installments, IntervalDays = installments },
        };

        static AccountBank NewAccount(string codeBank, string assignor, string modality, string wallet) => new AccountBank
        {
            Bank = "Banco " + codeBank, CodeBank = codeBank, NumberAgency = "1234", Account = "12345", DvAccount = "6",
            NumberAssignor = assignor, Modality = modality, TypeWallet = wallet, Kind = "DM",
        };

        // FEBRABAN's general digit: modulo 11 with weights 2 to 9 from the right; 0, 10 and 11 give 1.
        static char GeneralDigit(string digits)
        {
            // i % 8 cycles through 0 to 7, so the weights repeat 2 to 9 from the rightmost digit.
            var sum = digits.Reverse().Select((c, i) => (c - '0') * (2 + i % 8)).Sum();
            var digit = 11 - sum % 11;
            // 11 minus the remainder gives 1 to 11, and any result above 9 becomes '1'.
            return digit > 9 ? '1' : (char)('0' + digit);
        }

        // A digitable-line field and its modulo 10 digit: weights 2, 1, 2, ... from the right, products summed by digits.
        static string Field(string digits)
        {
            // p / 10 + p % 10 adds the digits of each product, e.g. 7 × 2 = 14 counts as 1 + 4 =
            // 5.
            var sum = digits.Reverse().Select((c, i) => (c - '0') * (i % 2 == 0 ? 2 : 1)).Sum(p => p / 10 + p % 10);
            // The outer % 10 turns a sum ending in 0 into digit 0 instead of 10.
            return digits + (10 - sum % 10) % 10;
        }
    }
}
