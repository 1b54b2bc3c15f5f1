/*
 * Declares the rules a Salesman must pass: first name, last name, e-mail and phone are required,
 * with length limits, and the invoice series and sequence checks run only when
 * HasFiscalInvoiceSequenceSerie is set. OverridePropertyName supplies the Portuguese label put
 * into each {PropertyName} message.
 */
using FluentValidation;
using _belleno.Model.Commercial;
using static _belleno.Common.ExtensionsMethods;

namespace _belleno.FluentValidation
{
    public class SalesmanFluentValidation : AbstractValidator<Salesman>
    {
        public SalesmanFluentValidation()
        {
            RuleFor(c => c.FirstName).NotEmpty().WithMessage("{PropertyName}  obrigatório").Length(3, 50)
                .WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 50 caracteres").OverridePropertyName("Nome");

            RuleFor(c => c.LastName).NotEmpty().WithMessage("{PropertyName} obrigatório").Length(3, 50)
                .WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 50 caracteres").OverridePropertyName("Sobrenome");

            RuleFor(c => c.Email).NotEmpty().WithMessage("{PropertyName} obrigatório").OverridePropertyName("E-mail");

            // The condition covers only this Must, so an empty e-mail reports just the required
            // message above and not also "E-mail inválido".
            RuleFor(c => c.Email).Must(x => x.IsValidEmail()).WithMessage("E-mail inválido").OverridePropertyName("E-mail")
                .When(ew => !string.IsNullOrEmpty(ew.Email), ApplyConditionTo.CurrentValidator);

            RuleFor(c => c.PhoneNumber).NotEmpty().WithMessage("{PropertyName} obrigatório").Length(0, 16)
                .WithMessage("{PropertyName} informe o celular com todos os digitos (XX) X XXXX-XXXX").OverridePropertyName("Celular");

            // Length(3, 3) demands exactly three characters, such as 001, and the check is skipped
            // when HasFiscalInvoiceSequenceSerie is false.
            RuleFor(c => c.FiscalInvoiceSerie).Length(3, 3).WithMessage("{PropertyName} precisa ser no padrão 001, 002 etc")
                .When(ew => ew.HasFiscalInvoiceSequenceSerie, ApplyConditionTo.CurrentValidator).OverridePropertyName("Serie NF-e");

            // As with the series, only NotEmpty is conditional here, so the sequence may be empty
            // when HasFiscalInvoiceSequenceSerie is false.
            RuleFor(c => c.FiscalInvoiceSequence).NotEmpty().WithMessage("{PropertyName} informa e sequência da NF-e")
                .When(ew => ew.HasFiscalInvoiceSequenceSerie, ApplyConditionTo.CurrentValidator).OverridePropertyName("NF-e");
        }
    }
}
