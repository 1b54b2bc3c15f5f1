/*
 * Validates a payment condition: the name must be present and at most 150 characters, and the
 * interval text must be present and at most 100 characters.
 */
using _belleno.Model.Commercial;
using _belleno.Model.Financial;
using FluentValidation;

namespace _belleno.FluentValidation
{
    public class PaymentConditionFluentValidation : AbstractValidator<PaymentCondition>
    {
        public PaymentConditionFluentValidation()
        {
            RuleFor(c => c.Name).NotEmpty().WithMessage("{PropertyName} é obrigatório").Length(1, 150).WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 150 caracteres").OverridePropertyName("Nome");
            // MaximumLength applies only to strings, so IntervalDays is free text rather than a
            // number.
            RuleFor(c => c.IntervalDays).NotEmpty().WithMessage("{PropertyName} é obrigatório").MaximumLength(100).WithMessage("{PropertyName} precisa ter no máximo 100 caracteres").OverridePropertyName("Intervalo de pagamentos");
        }
    }
}
