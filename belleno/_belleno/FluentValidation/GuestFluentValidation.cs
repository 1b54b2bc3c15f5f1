/*
 * Validates a guest's contact data: a name of at least five characters, an e-mail of 10 to 75
 * characters that must also pass the ASP.NET Core-compatible address check, and a phone of at
 * least 15 characters.
 */
namespace _belleno.FluentValidation
{
    using global::FluentValidation;
    using global::FluentValidation.Validators;
    using _belleno.Model.Commercial.Resume;

    public class GuestFluentValidation : AbstractValidator<Guest>
    {
        public GuestFluentValidation()
        {

            RuleFor(c => c.Name)
            .NotEmpty().WithMessage("{PropertyName} obrigatório")
            .MinimumLength(5).WithMessage("{PropertyName} deve ser completo")
                .OverridePropertyName("Nome");

            RuleFor(c => c.Email)
                .NotEmpty().WithMessage("{PropertyName} obrigatório").Length(10, 75).WithMessage("{PropertyName} de ter no mínimo {MinLength} e máximo {MaxLength} caracteres")
                .DependentRules(()=>
                {
                    RuleFor(ew => ew.Email).EmailAddress(EmailValidationMode.AspNetCoreCompatible)
                    .WithMessage("{PropertyName} inválido").OverridePropertyName("E-mail");
                })
                    .OverridePropertyName("E-mail");

            // Fifteen characters fits a mask such as "(00) 90000-0000": area code in parentheses,
            // a space, a nine-digit number and a hyphen.
            RuleFor(c => c.Phone)
                .NotEmpty().WithMessage("{PropertyName} obrigatório")
                .MinimumLength(15).WithMessage("{PropertyName} deve conter (DD) e 9 - nono digito")
                    .OverridePropertyName("Celular");
        }
    }
}
