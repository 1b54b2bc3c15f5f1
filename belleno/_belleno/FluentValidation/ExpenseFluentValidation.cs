/*
 * Validates an expense entry: details of at most 250 characters, a value above zero, and an
 * expense type and release date checked by the custom GuidValidator and DateTimeValidator, each
 * given the display name used in its messages.
 */
using _belleno.FluentValidation.CustomValidation;
using _belleno.Model.Financial.Resume;
using FluentValidation;

namespace _belleno.FluentValidation
{
    public class ExpenseFluentValidation : AbstractValidator<ExpenseListView>
    {
        public ExpenseFluentValidation()
        {

            RuleFor(c => c.Details)
                .MaximumLength(250)
                 .WithMessage("{PropertyName} da despesa no máximo 250 caracteres")
                    .OverridePropertyName("Detalhes");

            // For a decimal, NotEmpty rejects zero and GreaterThan also rejects negatives; with
            // the default cascade both run, so a value of 0 reports two messages.
            RuleFor(c => c.Value)
               .NotEmpty()
               .WithMessage("Valor da despesa")
                .GreaterThan(decimal.Zero)
                    .WithMessage("O {PropertyName} deve ser maior que zero")
                        .OverridePropertyName("Valor da despesa");

            RuleFor(c => c.TypeExpenseId)
                .SetValidator(new GuidValidator("Tipo da despesas"))
                    .OverridePropertyName("Tipo da despesas");

            RuleFor(c => c.ReleaseDate)
                .SetValidator(new DateTimeValidator("Date da lançamento"))
                    .OverridePropertyName("Date da lançamento");
        }
    }
}
