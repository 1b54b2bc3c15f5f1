using _belleno.Common;
using _belleno.Model.Administration.Resume;
using FluentValidation;

namespace _belleno.FluentValidation
{
    /// <summary>
    /// Validates the customer data needed to pay by bank slip: a CPF or CNPJ tax document, a mobile
    /// phone and an optional e-mail.
    /// </summary>
    public class PaymentByBankSlipValidation : AbstractValidator<PlansSignatureView>
    {
        public PaymentByBankSlipValidation()
        {
            // This rule only applies when the document is empty or exactly 11 characters long, so
            // an empty document is reported under "CPF". The check-digit test in DependentRules
            // runs only after the length rule passes.
            RuleFor(c => c.Document).NotEmpty().WithMessage("{PropertyName} é obrigatório").NotNull().WithMessage("{PropertyName} é obrigatório").Length(11, 15).WithMessage("{PropertyName} precisa ter 11 digitos").DependentRules(() =>
            {
                RuleFor(ew => ew.Document).Must(x => x.CPFIsValid()).WithMessage("{PropertyName} inválido").OverridePropertyName("CPF");
            }).OverridePropertyName("CPF").When(c => string.IsNullOrEmpty(c.Document) || c.Document.Length == 11);
            // This rule only applies when the document is empty or exactly 18 characters long, so
            // an empty document is also reported under "CNPJ". A document of any other length
            // matches neither rule and passes with no error.
            RuleFor(c => c.Document).NotEmpty().WithMessage("{PropertyName} é obrigatório").NotNull().WithMessage("{PropertyName} é obrigatório").Length(14, 18).WithMessage("{PropertyName} precisa ter 14 digitos").DependentRules(() =>
            {
                RuleFor(ew => ew.Document).Must(x => x.CNPJIsValid()).WithMessage("{PropertyName} inválido").OverridePropertyName("CNPJ");
            }).OverridePropertyName("CNPJ").When(c => string.IsNullOrEmpty(c.Document) || c.Document.Length == 18);
            // A length of 16 fits the masked form "(XX) X XXXX-XXXX" shown in the message, so the
            // mask characters count toward the length.
            RuleFor(c => c.CellPhone).NotEmpty().WithMessage("{PropertyName} é obrigatório").MinimumLength(16).WithMessage("{PropertyName} informe o celular com todos os digitos (XX) X XXXX-XXXX").OverridePropertyName("Celular");
            // The When clause skips this rule for an empty e-mail, so the NotEmpty check never
            // fails and the e-mail is optional.
            RuleFor(c => c.Email).NotEmpty().WithMessage("{PropertyName} é obrigatório").Must(x => x.IsValidEmail()).WithMessage("E-mail inválido").When(ew => !string.IsNullOrEmpty(ew.Email));
        }
    }
}
