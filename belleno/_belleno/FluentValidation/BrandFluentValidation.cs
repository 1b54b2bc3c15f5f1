/*
 * Checks a brand: the name is required and must be 3 to 150 characters long, while the company id
 * and both timestamps are passed to the custom validators.
 */
using _belleno.FluentValidation.CustomValidation;
using _belleno.Model.Commercial;
using FluentValidation;

namespace _belleno.FluentValidation
{
    public class BrandFluentValidation : AbstractValidator<Brand>
    {
        public BrandFluentValidation()
        {
            // Both checks run in turn, so an empty name produces two messages, while "ab" fails
            // only Length.
            RuleFor(c => c.Name).NotEmpty().WithMessage("{PropertyName} é obrigatório").Length(3, 150).WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 150 caracteres")
            .WithName("Marca");
            RuleFor(c => c.CompanyId).SetValidator(new GuidValidator("CompanyId")).WithName("Empresa");
            RuleFor(c => c.CreatedAt).SetValidator(new DateTimeValidator("CreatedAt")).WithName("Data de cadastro");
            RuleFor(c => c.UpdatedAt).SetValidator(new DateTimeValidator("UpdatedAt")).WithName("Data de atualização");
        }
    }
}
