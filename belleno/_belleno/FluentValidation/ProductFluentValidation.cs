/*
 * Validates a product or service before it is saved. It requires a name, brand, category, unit
 * type and a positive price, and delegates the company id to a shared Guid check.
 */
using _belleno.FluentValidation.CustomValidation;
using _belleno.Model.Commercial;
using FluentValidation;

namespace _belleno.FluentValidation
{
    public class ProductFluentValidation : AbstractValidator<Product>
    {
        public ProductFluentValidation()
        {
            RuleFor(c => c.Name).NotEmpty().WithMessage("Nome do {PropertyName} é obrigatório").Length(3, 150).WithMessage("Nome do {PropertyName} precisa ter no mínimo 3 e máximo 150 caracteres").OverridePropertyName("produto/serviço");

            // NotEmpty fails on the type's default value, so an id left at zero or an empty Guid
            // is rejected.
            RuleFor(c => c.BrandId).NotEmpty().WithMessage("{PropertyName} obrigatório").OverridePropertyName("Marca");

            RuleFor(c => c.CategoryId).NotEmpty().WithMessage("{PropertyName} obrigatório").OverridePropertyName("Categoria");

            RuleFor(c => c.Price).GreaterThan(0).WithMessage("Informe o {PropertyName}").OverridePropertyName("Valor de venda");

            RuleFor(c => c.TypeUnitId).NotEmpty().WithMessage("{PropertyName} obrigatório").OverridePropertyName("Tipo de unidade");

            // Checking CompanyId is left to GuidValidator, built with "Company".
            RuleFor(c => c.CompanyId).SetValidator(new GuidValidator("Company")).OverridePropertyName("Empresa");

            // Code and Description have only a length cap, so leaving them empty is allowed.
            RuleFor(c => c.Code).MaximumLength(15).WithMessage("{PropertyName} máximo 15 caracteres").OverridePropertyName("Código do produto");

            RuleFor(c => c.Description).MaximumLength(250).WithMessage("{PropertyName} máximo 250 caracteres").OverridePropertyName("Descrição produto");
        }
    }
}
