/*
 * Validates the default bank-slip reminder settings. Each reminder, by e-mail or SMS, before or
 * after the due date, has an on/off flag and a day count. A day count is checked only while its
 * flag is on.
 */
using _belleno.Model.Commercial;
using _belleno.Model.Financial;
using FluentValidation;

namespace _belleno.FluentValidation
{
    public class PaymentNotificationFluentValidation : AbstractValidator<BankSlipDefaultPaymentNotification>
    {
        public PaymentNotificationFluentValidation()
        {
            // The When clause skips this rule when the flag is off, so a disabled reminder may
            // keep zero days. The smallest accepted count is 1.
            RuleFor(c => c.SendMailBeforeDueDateDays).GreaterThan(0).WithMessage("{PropertyName} deve ser maior que zero").OverridePropertyName("Dias para enviar e-mail de cobrança,").When(ew => ew.SendMailBeforeDueDate);
            // WithName changes only the name shown in the message. OverridePropertyName, used on
            // the e-mail rules, also changes the property name recorded on the failure.
            RuleFor(c => c.SendSMSBeforeDueDateDays).GreaterThan(0).WithMessage("{PropertyName} deve ser maior que zero, ").WithName("Dias para enviar SMS de cobrança").When(ew => ew.SendSMSBeforeDueDate);

            // The first and second after-due reminders are checked separately, so either can be on
            // without the other.
            RuleFor(c => c.SendMailFirstAfterDueDateDays).GreaterThan(0).WithMessage("{PropertyName} deve ser maior que zero").OverridePropertyName("Dias pós vencido para enviar e-mail de cobrança - primeiro aviso, ").When(ew => ew.SendMailFirstAfterDueDate);
            RuleFor(c => c.SendMailSecondAfterDueDateDays).GreaterThan(0).WithMessage("{PropertyName} deve ser maior que zero").OverridePropertyName("Dias pós vencido para enviar e-mail de cobrança - segundo aviso, ").When(ew => ew.SendMailSecondAfterDueDate);

            RuleFor(c => c.SendSMSFirstAfterDueDateDays).GreaterThan(0).WithMessage("{PropertyName} deve ser maior que zero").WithName("Dias pós vencido para enviar SMS de cobrança - primeiro aviso, ").When(ew => ew.SendSMSFirstAfterDueDate);
            RuleFor(c => c.SendSMSSecondAfterDueDateDays).GreaterThan(0).WithMessage("{PropertyName} deve ser maior que zero").WithName("Dias pós vencido para enviar SMS de cobrança - segundo aviso, ").When(ew => ew.SendSMSSecondAfterDueDate);
        }
    }
}
