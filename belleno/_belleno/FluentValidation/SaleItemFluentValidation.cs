/*
 * Validates one sale item, requiring a positive sold price and quantity.
 */
using _belleno.Model.Commercial;
using FluentValidation;

namespace _belleno.FluentValidation
{
    public class SaleItemFluentValidation : AbstractValidator<SaleItem>
    {
        public SaleItemFluentValidation()
        {
            // A zero price fails NotEmpty. A negative price passes NotEmpty but fails
            // GreaterThan(0).
            RuleFor(c => c.PriceSold).NotEmpty().WithMessage("{PropertyName} obrigatório").GreaterThan(0).WithMessage("{PropertyName} deve ser valor maior que zero").OverridePropertyName("Valor de venda");

            RuleFor(c => c.Quantity).NotEmpty().WithMessage("{PropertyName} para venda obrigatório").GreaterThan(0).WithMessage("{PropertyName} deve ser maior que zero").OverridePropertyName("Quantidade");
        }
    }
}
