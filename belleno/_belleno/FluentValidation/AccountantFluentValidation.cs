/*
 * Validates an accountant's company data: name, CNPJ, address, phone, site, e-mail and receipt
 * note, each with a Portuguese message and most with a label set by OverridePropertyName. Each
 * rule reads a single property, so no rule depends on another property's value.
 */
using _belleno.Common;
using _belleno.Model.Fiscal;
using FluentValidation;
using FluentValidation.Validators;

namespace _belleno.FluentValidation
{
    public class AccountantFluentValidation : AbstractValidator<Accountant>
    {
        public AccountantFluentValidation()
        {
            RuleFor(c => c.Name)
                .NotEmpty().WithMessage("{PropertyName} é obrigatório")
                .Length(3, 150).WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 150 caracteres")
                .OverridePropertyName("Empresa");

            // An exact length of 18 accepts only the punctuated CNPJ form, as in
            // 12.345.678/0001-90. Bare 14 digits fail the length check, yet the checksum still
            // runs, because FluentValidation keeps evaluating the chain after a failure by
            // default.
            RuleFor(c => c.Document)
                .NotEmpty().WithMessage("{PropertyName} é obrigatório")
                .Length(18).WithMessage("Para {PropertyName} informar 14 caracteres")
                .Must(x => x.CNPJIsValid()).WithMessage("{PropertyName} inválido")
                .OverridePropertyName("CNPJ");

            RuleFor(c => c.Street)
                .NotEmpty().WithMessage("{PropertyName} é obrigatório")
                .Length(3, 150).WithMessage("{PropertyName} do empresa precisa ter no mínimo 3 e máximo 250 caracteres")
                .OverridePropertyName("Endereço");

            RuleFor(c => c.Number)
                .NotEmpty().WithMessage("{PropertyName} é obrigatório")
                .Length(0, 150).WithMessage("{PropertyName} precisa ter no máximo 10 caracteres")
                .OverridePropertyName("Nº no endereço");

            RuleFor(c => c.Neighborhood)
                .NotEmpty().WithMessage("{PropertyName} é obrigatório")
                .Length(3, 50).WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 50 caracteres")
                .OverridePropertyName("Bairro");

            RuleFor(c => c.CityName)
                .NotEmpty().WithMessage("{PropertyName} é obrigatório")
                .OverridePropertyName("Cidade");

            // Accepting 8 or 9 characters lets the CEP be entered as 8 digits or with a hyphen, as
            // in 12345-678.
            RuleFor(c => c.PostalCode)
                .NotEmpty().WithMessage("{PropertyName} é obrigatório")
                .Length(8, 9).WithMessage("{PropertyName} 8 caracteres")
                .OverridePropertyName("CEP");

            // There is no NotEmpty here, so Complement is optional, since FluentValidation's
            // length check passes a null value.
            RuleFor(c => c.Complement)
                .Length(0, 150).WithMessage("{PropertyName} do endereço máximo 150 caracteres")
                .OverridePropertyName("Complemento");

            RuleFor(c => c.PhoneNumber)
                .NotEmpty().WithMessage("{PropertyName} é obrigatório")
                .Length(0, 14).WithMessage("{PropertyName} no máximo 14 caracateres")
                .OverridePropertyName("Nº do telefone");

            // Site is optional for the same reason: a null value passes the length check.
            RuleFor(c => c.Site)
                .Length(0, 100).WithMessage("Site no máiximo 50 caracteres");

            // Three checks run in sequence. NotNull lets an empty string reach the format checks.
            // AspNetCoreCompatible mode only requires a single @ that is neither first nor last.
            // IsValidEmail from the Common helpers then applies its own test.
            RuleFor(c => c.Email)
                .NotNull().WithMessage("{PropertyName} é obrigatório")
                .EmailAddress(EmailValidationMode.AspNetCoreCompatible).WithMessage("{PropertyName} inválido")
                .Must(x => x.IsValidEmail()).WithMessage("E-mail");

            // This optional note is capped at 500 characters, and null passes.
            RuleFor(c => c.ObservationReceipt)
                .MaximumLength(500).WithMessage("{PropertyName} no máximo 500 caracteres")
                .OverridePropertyName("Observação NF-e");
        }
    }
}
