/*
 * Requires the instruction text of a bank slip default to be non-empty and at most 150 characters
 * long.
 */
using _belleno.Model.Financial;
using FluentValidation;

namespace _belleno.FluentValidation
{
    public class BankSlipDefaultInstructionsFluentValidation : AbstractValidator<BankSlipDefaultInstructions>
    {
        public BankSlipDefaultInstructionsFluentValidation()
        {
            // Each WithMessage belongs to the check just before it, so an empty text reports only
            // the required message.
            RuleFor(c => c.Instruction).NotEmpty().WithMessage("{PropertyName} é obrigatório").MaximumLength(150)
            .WithMessage("{PropertyName} precisa ter no máximo 150 caracteres").WithName("Instrução");
        }
    }
}
