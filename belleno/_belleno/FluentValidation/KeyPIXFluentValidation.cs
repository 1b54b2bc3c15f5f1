/*
 * Validates a PIX key against its declared type. The type and the key must be present, and
 * TypeKeyPIX selects the content rule: random keys get a length bound, legal-entity keys need 14
 * to 18 characters and a valid CNPJ, natural-person keys need 11 to 14 characters and a valid CPF,
 * and mail keys must pass IsValidEmail.
 */
namespace _belleno.FluentValidation
{
    using _belleno.Common;
    using static _belleno.Common.Enums;
    using _belleno.Model.Financial;
    using global::FluentValidation;

    public class KeyPIXFluentValidation : AbstractValidator<KeyPIX>
    {

        public KeyPIXFluentValidation()
        {

            RuleFor(c => c.TypeKeyPIX)
                .NotNull().WithMessage("{PropertyName} é obrigatório")
                    .OverridePropertyName("Tipo da chave");

            RuleFor(c => c.Key)
               .NotNull().WithMessage("{PropertyName} é obrigatório")
                   .OverridePropertyName("Chave");

            // Random keys get only this 1-to-100 length bound; no format check follows.
            RuleFor(c => c.Key)
                .Length(1, 100).WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 150 caracteres")
                .When(ew => ew.TypeKeyPIX == ETypeKeyPIX.Random)
                    .OverridePropertyName("Chave");

            // A key that fails the 14-to-18 length check skips the CNPJ check, so it gets one
            // message instead of two.
            RuleFor(c => c.Key)
                .Length(14, 18).WithMessage("{PropertyName} precisa ter 14 digitos")
                .DependentRules(() =>
                {
                    RuleFor(ew => ew.Key)
                    .Must(x=>x.CNPJIsValid()).WithMessage("{PropertyName} inválido")
                    .OverridePropertyName("CNPJ");
                })
                .When(ew => ew.TypeKeyPIX == ETypeKeyPIX.LegalEntity)
                    .OverridePropertyName("CNPJ");

            RuleFor(c => c.Key)
            .Length(11, 14).WithMessage("{PropertyName} precisa ter 11 digitos")
            .DependentRules(() =>
            {
                RuleFor(ew => ew.Key)
                .Must(x => x.CPFIsValid()).WithMessage("{PropertyName} inválido")
                .OverridePropertyName("CPF");
            })
            .When(ew => ew.TypeKeyPIX == ETypeKeyPIX.NaturalPerson)
             .OverridePropertyName("CPF");


            RuleFor(c => c.Key)
                .Must(x => x.IsValidEmail()).WithMessage("E-mail inválido")
                .When(ew => ew.TypeKeyPIX == ETypeKeyPIX.Mail);
        }
    }
}
