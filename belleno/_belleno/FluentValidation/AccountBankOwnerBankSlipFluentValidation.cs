/*
 * Validates a bank account record used for bank slips and reports each failure in Portuguese under
 * a user-facing label set by OverridePropertyName. Name, agency, account and bank are required.
 * Document is checked as a CPF or a CNPJ depending on its length. TypeKeyPIX decides which KeyPix
 * rules apply, so each key type turns on its own length, checksum or e-mail check.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Financial;
using FluentValidation;

namespace _belleno.FluentValidation
{
    public class AccountBankOwnerBankSlipFluentValidation : AbstractValidator<AccountBankOwnerBankSlip>
    {
        public AccountBankOwnerBankSlipFluentValidation()
        {
            RuleFor(c => c.Name)
                .NotEmpty().WithMessage("{PropertyName} é obrigatório")
                .MaximumLength(100).WithMessage("{PropertyName} precisa ter no máximo 100 caracteres")
                .OverridePropertyName("Nome");

            RuleFor(c => c.NumberAgency)
                .NotEmpty().WithMessage("{PropertyName} é obrigatório")
                .OverridePropertyName("Agência");

            RuleFor(c => c.Account)
                .NotEmpty().WithMessage("{PropertyName} é obrigatório")
                .OverridePropertyName("Conta");

            // Only null is rejected here: unlike NotEmpty, NotNull lets a default value through.
            RuleFor(c => c.BankId)
                .NotNull().WithMessage("{PropertyName} é obrigatório")
                .OverridePropertyName("Banco");

            // Length decides the document kind. Values of up to 14 characters, such as the
            // formatted CPF 123.456.789-09, take this CPF rule. Longer values, such as an
            // 18-character formatted CNPJ, take the next rule. A null Document also falls here, so
            // its required messages appear under the label Documento.
            RuleFor(c => c.Document)
                .NotEmpty().WithMessage("{PropertyName} é obrigatório")
                .NotNull().WithMessage("{PropertyName} é obrigatório")
                .DependentRules(() =>
                {
                    // Nested in DependentRules, so FluentValidation runs this checksum test only
                    // after the parent rule has reported no failure.
                    RuleFor(ew => ew.Document)
                        .Must(x => x.CPFIsValid()).WithMessage("{PropertyName} inválido")
                        .OverridePropertyName("CPF");
                })
                .OverridePropertyName("Documento")
                .When(c => c.Document == null || c.Document.Length <= 14);

            RuleFor(c => c.Document)
                .NotEmpty().WithMessage("{PropertyName} é obrigatório")
                .NotNull().WithMessage("{PropertyName} é obrigatório")
                .DependentRules(() =>
                {
                    RuleFor(ew => ew.Document)
                        .Must(x => x.CNPJIsValid()).WithMessage("{PropertyName} inválido")
                        .OverridePropertyName("CNPJ");
                })
                .OverridePropertyName("CNPJ")
                .When(c => c.Document != null && c.Document.Length > 14);

            // Every key type except Without requires a key. The type-specific rules below add
            // format checks on top of this.
            RuleFor(c => c.KeyPix)
                .NotEmpty().WithMessage("{PropertyName} é obrigatório")
                .OverridePropertyName("Chave")
                .When(ew => ew.TypeKeyPIX != ETypeKeyPIX.Without);

            RuleFor(c => c.KeyPix)
                .Length(1, 100).WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 150 caracteres")
                .OverridePropertyName("Chave")
                .When(ew => ew.TypeKeyPIX == ETypeKeyPIX.Random);

            // A range of 14 to 18 characters accepts a CNPJ either as bare digits or with its
            // punctuation. The checksum runs only if the length check passed.
            RuleFor(c => c.KeyPix)
                .Length(14, 18).WithMessage("{PropertyName} precisa ter 14 digitos")
                .DependentRules(() =>
                {
                    RuleFor(ew => ew.KeyPix)
                        .Must(x => x.CNPJIsValid()).WithMessage("{PropertyName} inválido")
                        .OverridePropertyName("CNPJ");
                })
                .OverridePropertyName("CNPJ")
                .When(ew => ew.TypeKeyPIX == ETypeKeyPIX.LegalEntity);

            // A range of 11 to 14 characters accepts a CPF as 11 bare digits or in its
            // 14-character punctuated form, and the CPF checksum follows only when the length
            // passes.
            RuleFor(c => c.KeyPix)
                .Length(11, 14).WithMessage("{PropertyName} precisa ter 11 digitos")
                .DependentRules(() =>
                {
                    RuleFor(ew => ew.KeyPix)
                        .Must(x => x.CPFIsValid()).WithMessage("{PropertyName} inválido")
                        .OverridePropertyName("CPF");
                })
                .OverridePropertyName("CPF")
                .When(ew => ew.TypeKeyPIX == ETypeKeyPIX.NaturalPerson);

            // E-mail keys are checked only by IsValidEmail. No length limit applies to them here.
            RuleFor(c => c.KeyPix)
                .Must(x => x.IsValidEmail()).WithMessage("E-mail inválido")
                .When(ew => ew.TypeKeyPIX == ETypeKeyPIX.Mail);
        }
    }
}
