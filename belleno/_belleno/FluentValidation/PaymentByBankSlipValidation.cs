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
            // As in CreditCardPlansSignaruteValidation, up to 14 characters (a bare or masked CPF)
            // is a CPF and more is a CNPJ; an empty document is reported under both. The
            // check-digit test in DependentRules runs only after the length rule passes.
            RuleFor(c => c.Document).NotEmpty().WithMessage("{PropertyName} é obrigatório").NotNull().WithMessage("{PropertyName} é obrigatório").Length(11, 15).WithMessage("{PropertyName} precisa ter 11 digitos").DependentRules(() =>
            {
                RuleFor(ew => ew.Document).Must(x => x.CPFIsValid()).WithMessage("{PropertyName} inválido").OverridePropertyName("CPF");
            }).OverridePropertyName("CPF").When(c => string.IsNullOrEmpty(c.Document) || c.Document.Length <= 14);
            RuleFor(c => c.Document).NotEmpty().WithMessage("{PropertyName} é obrigatório").NotNull().WithMessage("{PropertyName} é obrigatório").Length(14, 18).WithMessage("{PropertyName} precisa ter 14 digitos").DependentRules(() =>
            {
                RuleFor(ew => ew.Document).Must(x => x.CNPJIsValid()).WithMessage("{PropertyName} inválido").OverridePropertyName("CNPJ");
            }).OverridePropertyName("CNPJ").When(c => string.IsNullOrEmpty(c.Document) || c.Document.Length > 14);
            // A length of 16 fits the masked form "(XX) X XXXX-XXXX" shown in the message, so the
            // mask characters count toward the length.
            RuleFor(c => c.CellPhone).NotEmpty().WithMessage("{PropertyName} é obrigatório").MinimumLength(16).WithMessage("{PropertyName} informe o celular com todos os digitos (XX) X XXXX-XXXX").OverridePropertyName("Celular");
            // The When clause skips this rule for an empty e-mail, so the NotEmpty check never
            // fails and the e-mail is optional.
            RuleFor(c => c.Email).NotEmpty().WithMessage("{PropertyName} é obrigatório").Must(x => x.IsValidEmail()).WithMessage("E-mail inválido").When(ew => !string.IsNullOrEmpty(ew.Email));
        }
    }
}
