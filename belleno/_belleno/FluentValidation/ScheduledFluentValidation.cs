/*
 * Validates a ScheduledView: the schedule type is required, and the visit day and reminder time
 * become required depending on the chosen schedule and reminder types.
 */
using FluentValidation;
using _belleno.Model.Commercial.Resume;
using static _belleno.Common.Enums;

namespace _belleno.FluentValidation
{
    public class ScheduledFluentValidation : AbstractValidator<ScheduledView>
    {
        public ScheduledFluentValidation()
        {
            RuleFor(c => c.TypeScheduled).NotNull().WithMessage("{PropertyName} é obrigatório").OverridePropertyName("Tipo de agendamento");

            // A visit day is demanded for every schedule type except ETypeScheduled.One.
            RuleFor(c => c.ScheduledDayFix).NotNull().WithMessage("{PropertyName} é obrigatório").When(ew => !(ew.TypeScheduled == ETypeScheduled.One),
                     ApplyConditionTo.CurrentValidator).OverridePropertyName("Dia da visita");

            RuleFor(c => c.Observation).Length(0, 250).WithMessage("{PropertyName} máximo de 250 caracteres").OverridePropertyName("Observação");

            // RememberTime must exceed zero unless the reminder type is NoRemember, and the
            // condition affects only GreaterThan.
            RuleFor(c => c.RememberTime).GreaterThan(0).WithMessage("{PropertyName} obrigatório").When(ew => !(ew.TypeRemember == ETypeRemember.NoRemember),
                     ApplyConditionTo.CurrentValidator).OverridePropertyName("Tempo para lembrete");
        }
    }
}
