/*
 * Checks the input behaviors and FluentValidation validators against fixed inputs. Behavior cases
 * type text into a real Entry and then read back the masked text, the red color and ShowError.
 * Validator cases build one model, validate it and compare the messages that Messages joins with
 * "|", so an expected "" means valid and the messages must come in the validator's order. One case
 * round-trips a decimal rate through the repository under pt-BR. Being in the "app" collection,
 * these tests run one at a time beside the others there and share its AppStorage fixture.
 */
using System;
using System.Globalization;
using System.Linq;
using _belleno.Behavior;
using _belleno.FluentValidation;
using _belleno.Model.Commercial;
using _belleno.Model.Commercial.Resume;
using _belleno.Model.Financial;
using _belleno.Model.Fiscal;
using _belleno.Repository;
using Xamarin.Forms;
using Xunit;
using static _belleno.Common.Enums;

namespace belleno.Tests
{
    [Collection("app")]
    public class CoreRulesTests
    {
        /// <summary>
        /// Taking AppStorage here makes xUnit build the collection's shared fixture before any of
        /// these tests run, even though the body never uses it.
        /// </summary>
        public CoreRulesTests(AppStorage storage)
        {
        }

        // The keyboard adds one character at a time to what the entry holds.
        [Theory]
        [InlineData(typeof(CPFBehavior), "52998224725", "529.982.247-25", false, false)]
        [InlineData(typeof(CPFBehavior), "52998224724", "529.982.247-24", true, true)]
        [InlineData(typeof(DocumentBehavior), "11222333000181", "11.222.333/0001-81", false, false)]
        [InlineData(typeof(DocumentBehavior), "11222333000182", "11.222.333/0001-82", true, true)]
        [InlineData(typeof(CNPJCFPBehavior), "52998224725", "529.982.247-25", false, false)]
        [InlineData(typeof(CNPJCFPBehavior), "11222333000181", "11.222.333/0001-81", false, false)]
        [InlineData(typeof(CNPJCFPBehavior), "11222333000180", "11.222.333/0001-80", true, true)]
        [InlineData(typeof(EmailBehavior), "ana@loja.com.br", "ana@loja.com.br", false, false)]
        [InlineData(typeof(EmailBehavior), "ana..b@loja", "ana..b@loja", true, true)]
        [InlineData(typeof(CellPhonerBehavior), "11912345678", "(11) 9 1234-5678", false, null)]
        [InlineData(typeof(CellPhonerBehavior), "1191234", "(11) 9 1234", true, null)]
        [InlineData(typeof(PostalCodeBehavior), "01310100", "01310-100", false, null)]
        [InlineData(typeof(PostalCodeBehavior), "0131010", "01310-10", true, null)]
        public void BehaviorsMaskAndFlagWhatIsTyped(Type behaviorType, string typed, string shown, bool red, bool? showError)
        {
            var entry = new Entry();
            // The behavior needs a public parameterless constructor, and the cast to Behavior lets
            // it go into entry.Behaviors like any XAML-attached behavior.
            var behavior = (Behavior)Activator.CreateInstance(behaviorType);
            entry.Behaviors.Add(behavior);

            // Each += starts from the text the behavior may already have reformatted, so the mask
            // sees input such as "529.982.24" plus "7" rather than the raw digits.
            foreach (var key in typed)
                entry.Text += key;

            Assert.Equal(shown, entry.Text);
            // Only Color.Red counts as flagged, so a valid entry passes whatever other color the
            // behavior leaves it.
            Assert.Equal(red, entry.TextColor == Color.Red);
            // ShowError is declared on each behavior type, not on Behavior, so it is read by
            // reflection, and the phone and postal-code cases pass null to skip it.
            if (showError.HasValue)
                Assert.Equal(showError, behaviorType.GetProperty("ShowError").GetValue(behavior));
        }

        [Theory]
        [InlineData(EClientType.NaturalPerson, "Ana Souza", null, "529.982.247-25", "")]
        [InlineData(EClientType.NaturalPerson, "", null, "529.982.247-24", "Nome do cliente é obrigatório|Nome do cliente precisa ter no mínimo 3 e máximo 150 caracteres|CPF inválido")]
        [InlineData(EClientType.NaturalPerson, "Ana Souza", null, "5299822", "CPF precisa ter 11 digitos")]
        [InlineData(EClientType.LegalEntity, "Loja Ana Ltda", "Loja Ana", "11.222.333/0001-81", "")]
        [InlineData(EClientType.LegalEntity, "Loja Ana Ltda", null, "529.982.247", "Nome fantasia é obrigatório|CNPJ precisa ter 14 digitos")]
        [InlineData(EClientType.LegalEntity, "Lo", "Loja Ana", "11222333000180", "Razão social precisa ter no mínimo 3 e máximo 150 caracteres|CNPJ inválido")]
        public void ClientRulesFollowTheKindOfPerson(EClientType type, string name, string fantasy, string document, string errors)
        {
            // The email is fixed and valid, so only the name, fantasy name and document rules can
            // add messages.
            var client = new Client { ClientType = type, Name = name, NameFantasy = fantasy, Document = document, Email = "ana@loja.com.br" };

            // The cases show that NameFantasy is required only for LegalEntity and that the
            // document length counts digits, not mask characters. The unmasked "11222333000180"
            // has 14 digits, so it passes the length check and fails only as "CNPJ inválido",
            // while "529.982.247" gives the 14-digit message.
            Assert.Equal(errors, Messages(new ClientFluentValidation().Validate(client)));
        }

        [Theory]
        [InlineData("Maria Silva", "maria@loja.com.br", "(11) 9 1234-5678", "")]
        [InlineData("Ana", "a@b.co", "(11) 1234-5678", "Nome deve ser completo|E-mail de ter no mínimo 10 e máximo 75 caracteres|Celular deve conter (DD) e 9 - nono digito")]
        [InlineData("", "maria.loja.com.br", "", "Nome obrigatório|Nome deve ser completo|E-mail inválido|Celular obrigatório|Celular deve conter (DD) e 9 - nono digito")]
        public void GuestNeedsFullNameEmailAndMobile(string name, string email, string phone, string errors)
        {
            var guest = new Guest { Name = name, Email = email, Phone = phone };

            Assert.Equal(errors, Messages(new GuestFluentValidation().Validate(guest)));
        }

        [Theory]
        [InlineData(10.5, 2, "")]
        [InlineData(0, 0, "Valor de venda obrigatório|Valor de venda deve ser valor maior que zero|Quantidade para venda obrigatório|Quantidade deve ser maior que zero")]
        [InlineData(-1, -0.5, "Valor de venda deve ser valor maior que zero|Quantidade deve ser maior que zero")]
        public void SaleItemNeedsPositivePriceAndQuantity(double price, double quantity, string errors)
        {
            // The values arrive as double because decimal can't be an attribute argument. A zero
            // gives both the required and the greater-than-zero messages, while negatives give
            // only the latter.
            var item = new SaleItem { PriceSold = (decimal)price, Quantity = (decimal)quantity };

            Assert.Equal(errors, Messages(new SaleItemFluentValidation().Validate(item)));
        }

        [Fact]
        public void NCMStateRateKeepsItsFractionWhenUpdatedOnAPtBRDevice()
        {
            var culture = CultureInfo.CurrentCulture;
            // Under pt-BR the decimal separator is a comma, and this switch is what lets the test
            // see whether 20.5 survives the repository's Update.
            CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                var repository = new RepositoryTributeNCMState();
                // Add returns the stored entity, and its TributeNCMStateId is the key that GetById
                // uses below.
                var rate = repository.Add(new TributeNCMState { TributeNCMId = Guid.NewGuid(), CodeState = 33, AliquotICMS = 18m }, true);
                rate.AliquotICMS = 20.5m;
                repository.Update(rate);

                Assert.Equal(20.5m, repository.GetById(rate.TributeNCMStateId).AliquotICMS);
            }
            finally
            {
                // Restoring the culture in finally keeps a failing assertion from leaving pt-BR
                // set for the later tests.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData("30/60", "30,60", "")]
        [InlineData("", "", "Nome é obrigatório|Nome precisa ter no mínimo 3 e máximo 150 caracteres|Intervalo de pagamentos é obrigatório")]
        [InlineData("Longo", "30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30,30", "Intervalo de pagamentos precisa ter no máximo 100 caracteres")]
        public void PaymentConditionNeedsNameAndInterval(string name, string intervalDays, string errors)
        {
            // "Longo" passes the name rules, so the only message expected for the third case comes
            // from the interval of repeated "30," entries running past 100 characters.
            var condition = new PaymentCondition { Name = name, IntervalDays = intervalDays };

            Assert.Equal(errors, Messages(new PaymentConditionFluentValidation().Validate(condition)));
        }

        [Theory]
        [InlineData("Acme", true, true, "")]
        [InlineData("", false, false, "Marca é obrigatório|Marca precisa ter no mínimo 3 e máximo 150 caracteres|Verificar companyid |Verificar createdat ")]
        public void BrandNeedsNameCompanyAndDate(string name, bool company, bool dated, string errors)
        {
            // Guid.Empty and default(DateTime) each yield a "Verificar <field> " message with a
            // lowercased name and a trailing space, the same shape GuidValidator gives.
            var brand = new Brand { Name = name, CompanyId = company ? Guid.NewGuid() : Guid.Empty, CreatedAt = dated ? DateTime.Now : default };

            Assert.Equal(errors, Messages(new BrandFluentValidation().Validate(brand)));
        }

        /// <summary>
        /// Messages keeps the validator's order, and an empty error list joins to "".
        /// </summary>
        static string Messages(FluentValidation.Results.ValidationResult result) => string.Join("|", result.Errors.Select(e => e.ErrorMessage));
    }
}
