/*
 * Accepts a DateTime only when it lies strictly within SqlDateTime's range, and fails with a
 * message built from the field name passed in.
 */
using System;
using FluentValidation;
using System.Data.SqlTypes;

namespace _belleno.FluentValidation.CustomValidation
{
    public class DateTimeValidator : AbstractValidator<DateTime>
    {
        public DateTimeValidator(string campo)
        {
            RuleFor(g => g).Must(DataIsValid).WithMessage("Verificar " + campo.ToLower() + " ");
        }

        private bool DataIsValid(DateTime value)
        {
            try
            {
                var dataConvert = Convert.ToDateTime(value);

                // Both bounds are exclusive, and an unset default(DateTime) is below
                // SqlDateTime.MinValue, so it fails.
                if (dataConvert <= SqlDateTime.MinValue || dataConvert >= SqlDateTime.MaxValue)
                    return false;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
