/*
 * Validates a TributeNCM: the NCM and both CST fields are required and have length limits, the PIS
 * and Cofins rates must be present, and the ids and timestamps are checked by the shared
 * GuidValidator and DateTimeValidator.
 */
using FluentValidation;
using _belleno.Model.Fiscal;
using _belleno.FluentValidation.CustomValidation;

namespace _belleno.FluentValidation
{
    public class TributeNCMFluentValidation : AbstractValidator<TributeNCM>
    {
        public TributeNCMFluentValidation()
        {
            // Unlike the other rules, NCM keeps its own property name in messages because no
            // OverridePropertyName follows.
            RuleFor(c => c.NCM).NotEmpty().WithMessage("{PropertyName} é obrigatório").Length(5, 25)
                .WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 150 caracteres");

            RuleFor(c => c.AliquotCofins).NotNull().WithMessage("{PropertyName} é obrigatório").OverridePropertyName("Aliquota Cofins");

            RuleFor(c => c.AliquotPIS).NotNull().WithMessage("{PropertyName} é obrigatório").OverridePropertyName("Aliquota PIS");

            RuleFor(c => c.CSTICMS).NotEmpty().WithMessage("{PropertyName} é obrigatório").MaximumLength(3).WithMessage("{PropertyName}  máximo 2 digitos")
                .OverridePropertyName("Código de Situação Tributária");

            RuleFor(c => c.CSTPISCOFINS).NotEmpty().WithMessage("{PropertyName} é obrigatório").MaximumLength(3).WithMessage("{PropertyName} Contribuinte máximo 2 digitos")
                .OverridePropertyName("Código de Situação Tributária");

            RuleFor(c => c.TributeNCMId).SetValidator(new GuidValidator("TributeNCMId"));

            RuleFor(c => c.CompanyId).SetValidator(new GuidValidator("CompanyId"));

            // Each timestamp must fall strictly inside SqlDateTime's range, so an unset CreatedAt
            // or UpdatedAt fails.
            RuleFor(c => c.CreatedAt).SetValidator(new DateTimeValidator("CreatedAt"));

            RuleFor(c => c.UpdatedAt).SetValidator(new DateTimeValidator("UpdatedAt"));
        }
    }
}
