/*
 * Checks a receivable release before it is accepted: a receipt date is required and the note may
 * hold at most 150 characters.
 */
using _belleno.FluentValidation.CustomValidation;
using _belleno.Model.Financial;
using FluentValidation;

namespace _belleno.FluentValidation
{
    public class AccountsReceivableReleaseFluentValidation : AbstractValidator<AccountsReceivableRelease>
    {
        public AccountsReceivableReleaseFluentValidation()
        {
            // NotEmpty rejects null and also the type's default value.
            RuleFor(c => c.DateReceived).NotEmpty().WithMessage("{PropertyName} obrigatório").WithName("Data de recebimento");
            // A null description passes, because MaximumLength only checks a value that is
            // present.
            RuleFor(c => c.Description).MaximumLength(150).WithMessage("{PropertyName} deve ser até 150 caracteres").WithName("Observação");
        }
    }
}
