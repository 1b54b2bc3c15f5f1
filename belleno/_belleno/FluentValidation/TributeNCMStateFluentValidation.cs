/*
 * Validates a TributeNCMState: its ids go through GuidValidator, CodeState is required,
 * AliquotICMS must be positive, and both timestamps must lie strictly within SqlDateTime's range.
 */
using FluentValidation;
using _belleno.Model.Fiscal;
using _belleno.FluentValidation.CustomValidation;

namespace _belleno.FluentValidation
{
    public class TributeNCMStateFluentValidation : AbstractValidator<TributeNCMState>
    {
        public TributeNCMStateFluentValidation()
        {
            RuleFor(c => c.TributeNCMId).SetValidator(new GuidValidator("TributeNCMId"));

            RuleFor(c => c.CodeState).NotEmpty().WithMessage("{PropertyName} é obrigatório");

            // GreaterThan(0) rejects both zero and negative rates, so an unfilled rate cannot
            // pass.
            RuleFor(c => c.AliquotICMS).GreaterThan(0).WithMessage("{PropertyName} é obrigatório. Não pode ser zero").OverridePropertyName("Aliquota ICMS");

            RuleFor(c => c.TributeNCMStateId).SetValidator(new GuidValidator("TributeNCMStateId"));

            RuleFor(c => c.CompanyId).SetValidator(new GuidValidator("CompanyId"));

            RuleFor(c => c.CreatedAt).SetValidator(new DateTimeValidator("CreatedAt"));

            RuleFor(c => c.UpdatedAt).SetValidator(new DateTimeValidator("UpdatedAt"));
        }
    }
}
