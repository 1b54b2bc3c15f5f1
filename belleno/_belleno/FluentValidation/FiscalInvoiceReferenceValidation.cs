/*
 * Requires the referenced invoice access key to be present and at least 44 characters long.
 */
namespace _belleno.FluentValidation
{
    using global::FluentValidation;
    using _belleno.Model.Fiscal;

    public class FiscalInvoiceReferenceValidation : AbstractValidator<FiscalInvoiceReferenced>
    {
        public FiscalInvoiceReferenceValidation()
        {

            // Only a minimum is enforced; a null key is reported once, by NotNull, because
            // MinimumLength lets null through.
            RuleFor(c => c.KeyAccess)
            .NotNull().WithMessage("{PropertyName} é obrigatório")
            .MinimumLength(44).WithMessage("{PropertyName} deve ter 44 digitos")
                .OverridePropertyName("Chave de acesso da NF-e");
        }
    }
}
