/*
 * Checks a Client before it is accepted, with every rule registered in the constructor. Many rules
 * run only for one client type: the When on each rule reads ClientType to tell legal entities from
 * natural persons. Each error message is in Portuguese, and its {PropertyName} placeholder is
 * filled with the label set by OverridePropertyName. The document number is checked for length
 * first and only then, through DependentRules, by the CPF or CNPJ helper. Identifier and timestamp
 * checks are handed to the custom GuidValidator and DateTimeValidator.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.FluentValidation.CustomValidation;
using _belleno.Model.Commercial;
using FluentValidation;

namespace _belleno.FluentValidation
{
    public class ClientFluentValidation : AbstractValidator<Client>
    {
        public ClientFluentValidation()
        {
            // Both Name rules target the same property but carry different labels. The trailing
            // When picks the one that matches ClientType, so a legal entity's error reads "Razão
            // social" and a natural person's reads "Nome do cliente". The When covers both
            // NotEmpty and Length.
            RuleFor(c => c.Name).NotEmpty().WithMessage("{PropertyName} é obrigatório").Length(3, 150)
                .WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 150 caracteres").OverridePropertyName("Razão social")
                .When(c => c.ClientType == EClientType.LegalEntity);

            RuleFor(c => c.Name).NotEmpty().WithMessage("{PropertyName} é obrigatório").Length(3, 150)
                .WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 150 caracteres").OverridePropertyName("Nome do cliente")
                .When(c => c.ClientType == EClientType.NaturalPerson);

            // Length(0, 25) lets an empty value through, so the registration numbers are optional
            // and only capped in size.
            RuleFor(c => c.StateRegistration).Length(0, 25)
                .WithMessage("{PropertyName} máximo 25").OverridePropertyName("IE")
                .When(c => c.ClientType == EClientType.LegalEntity);

            RuleFor(c => c.MunicipalRegistration).Length(0, 25).WithMessage("{PropertyName} máximo 25")
                .OverridePropertyName("IM")
                .When(c => c.ClientType == EClientType.LegalEntity);

            RuleFor(c => c.NameFantasy).NotEmpty().WithMessage("{PropertyName} é obrigatório").Length(3, 150)
                .WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 150 caracteres").OverridePropertyName("Nome fantasia")
                .When(c => c.ClientType == EClientType.LegalEntity);

            // The 11 to 15 range accepts a bare CPF (11 digits) or a formatted one such as
            // 123.456.789-01 (14 characters). The checksum helper in DependentRules runs only
            // after this length check passes. A blank document skips the check entirely, so CPF is
            // optional.
            RuleFor(c => c.Document).Length(11, 15).WithMessage("{PropertyName} precisa ter 11 digitos").DependentRules(() =>
            {
                RuleFor(ew => ew.Document).Must(x => x.CPFIsValid()).WithMessage("{PropertyName} inválido").OverridePropertyName("CPF");
            }).OverridePropertyName("CPF").When(c => c.ClientType == EClientType.NaturalPerson && !string.IsNullOrWhiteSpace(c.Document));

            // The 14 to 18 range accepts a bare CNPJ (14 digits) or the formatted
            // 12.345.678/0001-90 (18 characters).
            RuleFor(c => c.Document).Length(14, 18).WithMessage("{PropertyName} precisa ter 14 digitos").DependentRules(() =>
            {
                RuleFor(ew => ew.Document).Must(x => x.CNPJIsValid()).WithMessage("{PropertyName} inválido").OverridePropertyName("CNPJ");
            }).OverridePropertyName("CNPJ").When(c => c.ClientType == EClientType.LegalEntity && !string.IsNullOrWhiteSpace(c.Document));

            RuleFor(c => c.Street).MaximumLength(150)
                .WithMessage("{PropertyName} precisa ter no máximo 150 caracteres").OverridePropertyName("Endereço");

            RuleFor(c => c.Number).MaximumLength(10)
                .WithMessage("{PropertyName} precisa ter no 10 digitos/caracteres").OverridePropertyName("Nº do endereço");

            RuleFor(c => c.Neighborhood).MaximumLength(50)
                .WithMessage("{PropertyName} precisa ter no máximo 50 caracteres").OverridePropertyName("Bairro");

            // Nine characters fits a formatted postal code such as 12345-678, which holds 8 digits
            // plus the hyphen.
            RuleFor(c => c.PostalCode).MaximumLength(9).WithMessage("{PropertyName} precisa de 8 digitos").When(ew => ew.PostalCode != null)
                .OverridePropertyName("CEP");

            RuleFor(c => c.Complement).MaximumLength(150)
                .WithMessage("{PropertyName} do endereço máximo 150 caracteres").OverridePropertyName("Complemento");

            // 14 is the length of the mask (XX) XXXX-XXXX, and the cell phone limit of 16 is the
            // length of (XX) X XXXX-XXXX.
            RuleFor(c => c.PhoneNumber).Length(0, 14)
                .WithMessage("{PropertyName} informe o celular com todos os digitos (XX) XXXX-XXXX").OverridePropertyName("Telefone");

            RuleFor(c => c.CellPhone).Length(0, 16)
                .WithMessage("{PropertyName} informe o celular com todos os digitos (XX) X XXXX-XXXX").OverridePropertyName("Celular");

            RuleFor(c => c.Contact).MaximumLength(50).WithMessage("{PropertyName} no máximo 50 caracteres")
                .OverridePropertyName("Responsável")
                .When(c => c.ClientType == EClientType.LegalEntity);

            RuleFor(c => c.Site).MaximumLength(100)
                .WithMessage("{PropertyName} no máiximo 50 caracteres")
                .When(c => c.ClientType == EClientType.LegalEntity);

            RuleFor(c => c.Reference).MaximumLength(500)
                .WithMessage("{PropertyName} no máiximo 50 caracteres").OverridePropertyName("Referência");

            // The email helper runs only on a non-empty value, so a missing email is allowed.
            RuleFor(c => c.Email).Must(x => x.IsValidEmail()).WithMessage("E-mail inválido")
                .When(ew => !string.IsNullOrEmpty(ew.Email));

            RuleFor(c => c.Active).NotNull().WithMessage("{PropertyName} ativo/inativo obrigatório").OverridePropertyName("Cliente");

            // Each custom validator receives the raw property name, while OverridePropertyName
            // sets the label shown to the user.
            RuleFor(c => c.ClientId)
                .SetValidator(new GuidValidator("ClientId")).OverridePropertyName("Código do cliente");

            RuleFor(c => c.CompanyId)
                .SetValidator(new GuidValidator("CompanyId")).OverridePropertyName("Empresa");

            RuleFor(c => c.CreatedAt)
                .SetValidator(new DateTimeValidator("CreatedAt")).OverridePropertyName("Data de cadastro");

            RuleFor(c => c.UpdatedAt)
                .SetValidator(new DateTimeValidator("UpdatedAt")).OverridePropertyName("Data de atualização");

            // Code has only a size limit and no NotEmpty, so an empty code passes.
            RuleFor(c => c.Code)
                .MaximumLength(15).WithMessage("{PropertyName} máximo 15 caracteres").OverridePropertyName("Código do cliente");
        }
    }
}
