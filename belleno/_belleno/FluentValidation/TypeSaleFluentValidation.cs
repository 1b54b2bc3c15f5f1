/*
 * Validates a TypeSale: Name is required at 3 to 25 characters, Description is optional up to 150,
 * and the company id and timestamps go through the shared custom validators.
 */
using FluentValidation;
using _belleno.Model.Commercial;
using _belleno.FluentValidation.CustomValidation;

namespace _belleno.FluentValidation
{
    public class TypeSaleFluentValidation : AbstractValidator<TypeSale>
    {
        public TypeSaleFluentValidation()
        {
            RuleFor(c => c.Name).NotEmpty().WithMessage("{PropertyName} é obrigatório").Length(3, 25)
                .WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 25 caracteres").OverridePropertyName("Nome");

            // OverridePropertyName renames this rule's property to Empresa in reported failures.
            RuleFor(c => c.CompanyId).SetValidator(new GuidValidator("Company")).OverridePropertyName("Empresa");

            RuleFor(c => c.Description).Length(0, 150).WithMessage("{PropertyName} máximo de 150 caracteres").OverridePropertyName("Descrição");

            // DateTimeValidator lower-cases its argument, so a failure reads "Verificar data
            // cadastro ".
            RuleFor(c => c.CreatedAt).SetValidator(new DateTimeValidator("Data cadastro")).OverridePropertyName("Data de cadastro");

            RuleFor(c => c.UpdatedAt).SetValidator(new DateTimeValidator("Data atualizado")).OverridePropertyName("Data de atualização");
        }
    }
}
