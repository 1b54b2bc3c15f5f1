/*
 * Validates the credit card part of a plan signature request. Holder name, CVV and brand must be
 * present, the card number must be present and pass the card check, and expiry month and year must
 * be above zero. A non-blank document is checked as a CPF or a CNPJ depending on its length. Each
 * format check sits in DependentRules, so it runs only when the presence or length rule before it
 * passes, and a missing value is not also reported as invalid.
 */
namespace _belleno.FluentValidation
{
    using global::FluentValidation;
    using _belleno.Model.Administration.Resume;
    using System.ComponentModel.DataAnnotations;
    using _belleno.Common;

    public class CreditCardPlansSignaruteValidation : AbstractValidator<PlansSignatureView>
    {
        public CreditCardPlansSignaruteValidation()
        {

            // Created once per validator instance and captured by the card number's Must lambda;
            // its IsValid strips spaces and dashes and applies the Luhn checksum to the digits.
            CreditCardAttribute cardValidator = new CreditCardAttribute();

            RuleFor(c => c.CreditCard.CreditCardHolderName)
            .NotNull().WithMessage("{PropertyName} é obrigatório")
                .OverridePropertyName("Nome do portador");

            RuleFor(c => c.CreditCard.CreditCardCvv)
            .NotNull().WithMessage("{PropertyName} é obrigatório")
                .OverridePropertyName("CVV do cartão");

            RuleFor(c => c.CreditCard.Brand)
            .NotNull().WithMessage("{PropertyName} é obrigatório")
                .OverridePropertyName("Bandeira do cartão");

            RuleFor(c => c.CreditCard.CreditCardNumber)
            .Length(1, 100).WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 150 caracteres")
                .OverridePropertyName("Numero do cartão");


            RuleFor(c => c.CreditCard.CreditCardNumber)
                .NotNull().WithMessage("{PropertyName} é obrigatório")
                .DependentRules(() =>
                {
                    RuleFor(ew => ew.CreditCard.CreditCardNumber)
                    .Must(x => cardValidator.IsValid(x)).WithMessage("{PropertyName} inválido")
                    .OverridePropertyName("Cartão de crédito");
                })
                .OverridePropertyName("Cartão de crédito");

            // A month of 0 fails GreaterThan and is reported with the same required message.
            RuleFor(c => c.CreditCard.CreditCardMonthExpiration)
                .GreaterThan(0).WithMessage("{PropertyName} é obrigatório")
                .NotNull().WithMessage("{PropertyName} é obrigatório")
                        .OverridePropertyName("Mês de validade");

            RuleFor(c => c.CreditCard.CreditCardYearExpiration)
                .GreaterThan(0).WithMessage("{PropertyName} é obrigatório")
                .NotNull().WithMessage("{PropertyName} é obrigatório")
                        .OverridePropertyName("Ano de validade");

            // The length picks the document type: blank documents skip both rules, up to 14
            // characters (11 bare digits, or 14 with CPF punctuation) go to this CPF rule, and
            // longer values go to the CNPJ rule below.
            RuleFor(c => c.CreditCard.Document)
                .Length(9, 14).WithMessage("{PropertyName} precisa ter 11 digitos")
                .NotNull().WithMessage("{PropertyName} obrigatório")
                .DependentRules(() => {

                    RuleFor(ew => ew.CreditCard.Document)
                    .Must(x => x.CPFIsValid()).WithMessage("{PropertyName} inválido")
                    .OverridePropertyName("CPF");

                })
                .OverridePropertyName("CPF")
                .When(c => !string.IsNullOrWhiteSpace(c.CreditCard.Document) && c.CreditCard.Document.Length <= 14);

            RuleFor(c => c.CreditCard.Document)
                .Length(14, 18).WithMessage("{PropertyName} precisa ter 18 digitos")
                .NotNull().WithMessage("{PropertyName} obrigatório")
                .DependentRules(() => {

                    RuleFor(ew => ew.CreditCard.Document)
                    .Must(x => x.CNPJIsValid()).WithMessage("{PropertyName} inválido")
                    .OverridePropertyName("CNPJ");

                })
                .OverridePropertyName("CNPJ")
                .When(c => !string.IsNullOrWhiteSpace(c.CreditCard.Document) && c.CreditCard.Document.Length > 14);
        }
    }
}
