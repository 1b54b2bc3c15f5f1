/*
 * Checks bank slip interest settings: the fine, monthly interest, protest days and discount must
 * be present, and the instruction may be up to 250 characters. The company id and both timestamps
 * go to the custom validators.
 */
using _belleno.FluentValidation.CustomValidation;
using _belleno.Model.Financial;
using FluentValidation;

namespace _belleno.FluentValidation
{
    public class BankSlipInterestFluentValidation : AbstractValidator<BankSlipInterest>
    {
        public BankSlipInterestFluentValidation()
        {
            // NotNull rejects only a missing value, so a zero percentage or zero day count passes.
            RuleFor(c => c.PercentInterest).NotNull().WithMessage("{PropertyName} é obrigatório").WithName("Multa (%)");
            RuleFor(c => c.PercentMonth).NotNull().WithMessage("{PropertyName} é obrigatório").WithName("Juros mensal (%)");
            RuleFor(c => c.DaysToProtest).NotNull().WithMessage("{PropertyName} é obrigatório").WithName("Dias para protesto");
            RuleFor(c => c.PercentDiscount).NotNull().WithMessage("{PropertyName} é obrigatório").WithName("Desconto (%)");
            RuleFor(c => c.Instruction).MaximumLength(250).WithMessage("{PropertyName} no máximo 250 caracteres").WithName("Instrução");
            // The custom validator receives the property name as a string, and WithName sets the
            // label used for {PropertyName} in this rule.
            RuleFor(c => c.CompanyId).SetValidator(new GuidValidator("CompanyId")).WithName("Empresa");
            RuleFor(c => c.CreatedAt).SetValidator(new DateTimeValidator("CreatedAt")).WithName("Data de cadastro");
            RuleFor(c => c.UpdatedAt).SetValidator(new DateTimeValidator("UpdatedAt")).WithName("Data de atualização");
        }
    }
}
