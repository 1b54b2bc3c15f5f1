/*
 * Checks a user record that carries current, new and confirmed password fields, requiring each one
 * to be present, and hands the update timestamp to the custom date validator.
 */
using _belleno.FluentValidation.CustomValidation;
using _belleno.Model.Authentication;
using FluentValidation;

namespace _belleno.FluentValidation
{
    public class ApplicationUserFluentValidation : AbstractValidator<ApplicationUser>
    {
        public ApplicationUserFluentValidation()
        {
            RuleFor(c => c.UpdatedAt).SetValidator(new DateTimeValidator("UpdatedAt")).WithName("Data de atualização");
            // NotNull, unlike NotEmpty, still lets an empty value through.
            RuleFor(c => c.OldPassword).NotNull().WithMessage("{PropertyName} é obrigatório").WithName("Senha atual");
            RuleFor(c => c.NewPassword).NotNull().WithMessage("{PropertyName} é obrigatório").WithName("Nova senha");
            RuleFor(c => c.ConfirmPassword).NotNull().WithMessage("{PropertyName} é obrigatório").WithName("Confirma nova senha");
        }
    }
}
