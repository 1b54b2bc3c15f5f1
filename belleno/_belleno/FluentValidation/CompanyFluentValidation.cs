/*
 * Validates a Company with FluentValidation, and every rule is registered once in the constructor.
 * Most chains rename the property through OverridePropertyName, so the Portuguese messages show
 * that label in place of {PropertyName}. Document is checked as a CPF or a CNPJ depending on its
 * length. The check-digit test for each runs as a dependent rule, only after that branch's length
 * and presence checks pass. Address, contact, tax, e-mail, identifier and timestamp fields follow,
 * some through custom property validators.
 */
using _belleno.Common;
using _belleno.FluentValidation.CustomValidation;
using _belleno.Model.Administration;
using FluentValidation;
using System.Data.SqlTypes;

namespace _belleno.FluentValidation
{
    public class CompanyFluentValidation : AbstractValidator<Company>
    {
        /// <summary>
        /// Each RuleFor call adds an independent rule to this validator, so the order of the
        /// statements only matters inside DependentRules.
        /// </summary>
        public CompanyFluentValidation()
        {
            // A null value passes Length in FluentValidation, so IE is optional and limited to 25
            // characters when given.
            DefaultValidatorOptions.OverridePropertyName(RuleFor(c => c.StateRegistration).Length(0, 25).WithMessage("{PropertyName} máximo 25"), "IE");
            DefaultValidatorOptions.OverridePropertyName(RuleFor(c => c.MunicipalRegistration).Length(0, 25).WithMessage("{PropertyName} máximo 25"), "IM");
            // NotEmpty and Length sit on one chain, so under the default cascade an empty name
            // fails both and produces both messages.
            DefaultValidatorOptions.OverridePropertyName(RuleFor(c => c.Name).NotEmpty().WithMessage("{PropertyName} é obrigatório").Length(3, 150).WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 150 caracteres"), "Empresa");
            DefaultValidatorOptions.OverridePropertyName(RuleFor(c => c.NameFantasy).NotEmpty().WithMessage("{PropertyName} é obrigatório").Length(3, 150).WithMessage("{PropertyName} precisa ter no mínimo 3 e máximo 150 caracteres"), "Nome fantasia");

            // This CPF branch applies only when Document is non-blank and at most 14 characters
            // long, so the 11–15 range here effectively accepts 11–14. For example,
            // "123.456.789-09" has 14 characters and lands here.
            DefaultValidatorOptions.When(DefaultValidatorOptions.OverridePropertyName(
                DefaultValidatorOptions.WithMessage(
                    DefaultValidatorExtensions.Length(
                        RuleFor(c => c.Document).NotEmpty().WithMessage("{PropertyName} é obrigatório"), 11, 15), "{PropertyName} precisa ter 11 digitos").DependentRules(() =>
                            {
                                // Runs only if the enclosing NotEmpty and Length checks produced
                                // no failure, so CPFIsValid never sees a string of the wrong size.
                                DefaultValidatorOptions.OverridePropertyName(RuleFor(ew => ew.Document).Must((x) =>
                                        {
                                            return x.CPFIsValid();
                                        }).WithMessage("{PropertyName} inválido"), "CPF");
                            }), "CPF"), c =>
                           {

                               return !string.IsNullOrWhiteSpace(c.Document) && c.Document.Length <= 14;
                           });


            // Its condition is the complement of the CPF branch for non-blank input, so each
            // non-blank Document is judged by exactly one branch. A blank Document falls outside
            // both conditions, and neither branch runs. The effective length here is 15–18; for
            // example, "12.345.678/0001-95" has 18 characters.
            DefaultValidatorOptions.When(DefaultValidatorOptions.OverridePropertyName(
                DefaultValidatorOptions.WithMessage(
                    DefaultValidatorExtensions.Length(
                        RuleFor(c => c.Document).NotEmpty().WithMessage("{PropertyName} é obrigatório"), 14, 18), "{PropertyName} precisa ter 14 digitos").DependentRules(() =>
                            {
                                // Same dependency as the CPF branch: CNPJIsValid runs only after
                                // the length and presence checks pass.
                                DefaultValidatorOptions.OverridePropertyName(RuleFor(ew => ew.Document).Must((x) =>
                                      {
                                          return x.CNPJIsValid();
                                      }).WithMessage("{PropertyName} inválido"), "CNPJ");
                            }), "CNPJ"), c =>
                            {

                                return !string.IsNullOrWhiteSpace(c.Document) && c.Document.Length > 14;
                            });



            DefaultValidatorOptions.OverridePropertyName(
                DefaultValidatorOptions.WithMessage(RuleFor(c => c.Street).NotEmpty().WithMessage("{PropertyName} é obrigatório").Length(3, 150),
                "{PropertyName} do empresa precisa ter no mínimo 3 e máximo 250 caracteres"), "Endereço");

            DefaultValidatorOptions.OverridePropertyName(
                  DefaultValidatorOptions.WithMessage(RuleFor(c => c.Number).NotEmpty().WithMessage("{PropertyName} é obrigatório").Length(0, 150),
                  "{PropertyName} precisa ter no máximo 10 caracteres"), "Nº no endereço");

            DefaultValidatorOptions.OverridePropertyName(DefaultValidatorOptions.WithMessage(
                    DefaultValidatorExtensions.Length(RuleFor(c => c.Neighborhood).NotEmpty().WithMessage("{PropertyName} é obrigatório"), 3, 50),
                  "{PropertyName} precisa ter no mínimo 3 e máximo 50 caracteres"), "Bairro");

            // Accepts 8 or 9 characters, such as "01001000" or "01001-000".
            DefaultValidatorOptions.OverridePropertyName(DefaultValidatorOptions.WithMessage(
                         DefaultValidatorExtensions.Length(RuleFor(c => c.PostalCode).NotEmpty().WithMessage("{PropertyName} é obrigatório"), 8, 9),
                         "{PropertyName} 8 caracteres"), "CEP");

            DefaultValidatorOptions.OverridePropertyName(RuleFor(c => c.Complement).Length(0, 150).WithMessage("{PropertyName} do endereço máximo 150 caracteres"), "Complemento");


            // NotEmpty makes the phone number required even though the length range starts at 0.
            DefaultValidatorOptions.OverridePropertyName(DefaultValidatorOptions.WithMessage(
                       DefaultValidatorExtensions.Length(RuleFor(c => c.PhoneNumber).NotEmpty().WithMessage("{PropertyName} é obrigatório"), 0, 14),
                       "{PropertyName} no máximo 14 caracateres"), "Nº do telefone");

            DefaultValidatorOptions.OverridePropertyName(RuleFor(c => c.Contact).Length(0, 50).WithMessage("{PropertyName} no máximo 50 caracteres"), "Responsável pela empresa");
            // Without OverridePropertyName the message is the literal text given here, and the
            // rule's default name is the property name.
            DefaultValidatorOptions.WithMessage(RuleFor(c => c.Site).Length(0,100), "Site no máiximo 50 caracteres");
            DefaultValidatorOptions.OverridePropertyName(RuleFor(c => c.TaxRegime).NotEmpty().WithMessage("{PropertyName} é obrigatório"), "Regime tributário");
            // The chain is NotNull, then EmailAddress in AspNetCoreCompatible mode, then the
            // custom IsValidEmail check. The last WithMessage, "E-mail", is the text for the Must
            // failure only.
            DefaultValidatorOptions.WithMessage(
                                DefaultValidatorExtensions.Must(DefaultValidatorOptions.WithMessage(
                                    DefaultValidatorExtensions.EmailAddress(RuleFor(c => c.Email).NotNull().WithMessage("{PropertyName} é obrigatório"),
                                     global::FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible), "{PropertyName} inválido"), (x) =>
                                              {
                                                  return x.IsValidEmail();
                                              }), "E-mail");
          // GuidValidator is given the property name as a string, and its failures are labelled
          // "Código do empresa".
          DefaultValidatorOptions.OverridePropertyName(RuleFor(c => c.CompanyId).SetValidator(new GuidValidator("CompanyId")), "Código do empresa");
            // A second rule on CompanyId whose failures appear under the label "Empresa".
            DefaultValidatorOptions.OverridePropertyName(RuleFor(c => c.CompanyId).SetValidator(new GuidValidator("CompanyId")), "Empresa");
            // DateTimeValidator receives the raw property name, as GuidValidator does above.
            DefaultValidatorOptions.OverridePropertyName(RuleFor(c => c.CreatedAt).SetValidator(new DateTimeValidator("CreatedAt")), "Data de cadastro");
            DefaultValidatorOptions.OverridePropertyName(RuleFor(c => c.UpdatedAt).SetValidator(new DateTimeValidator("UpdatedAt")), "Data de atualização");


        }
    }
}
