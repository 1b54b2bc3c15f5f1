/*
 * Limits a TypeExpense's Description to 250 characters and Name to 50; neither is required, so
 * empty or null values pass, because MaximumLength ignores null.
 */
using FluentValidation;
using _belleno.Model.Financial;

namespace _belleno.FluentValidation
{
    public class TypeExpenseValidation : AbstractValidator<TypeExpense>
    {
        public TypeExpenseValidation()
        {
            RuleFor(c => c.Description).MaximumLength(250).WithMessage("{PropertyName} da despesa no máximo 250 caracteres").OverridePropertyName("Detalhes");

            RuleFor(c => c.Name).MaximumLength(50).WithMessage("{PropertyName} da despesa no máximo 50 caracteres").OverridePropertyName("Nome");
        }
    }
}
