/*
 * Checks a category with the same rules as a brand: the name is required and must be 3 to 150
 * characters, plus custom checks on the company id and both timestamps.
 */
using _belleno.FluentValidation.CustomValidation;
using _belleno.Model.Commercial;
using FluentValidation;

namespace _belleno.FluentValidation
{
    public class CategoryFluentValidation : AbstractValidator<Category>
    {
        public CategoryFluentValidation()
        {
            // A null name fails only NotEmpty, because Length skips null values.
            RuleFor(c => c.Name).NotEmpty().WithMessage("{PropertyName} é obrigatório").Length(3, 150).WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 150 caracteres")
            .WithName("Categoria");
            RuleFor(c => c.CompanyId).SetValidator(new GuidValidator("CompanyId")).WithName("Empresa");
            RuleFor(c => c.CreatedAt).SetValidator(new DateTimeValidator("CreatedAt")).WithName("Data de cadastro");
            RuleFor(c => c.UpdatedAt).SetValidator(new DateTimeValidator("UpdatedAt")).WithName("Data de atualização");
        }
    }
}
