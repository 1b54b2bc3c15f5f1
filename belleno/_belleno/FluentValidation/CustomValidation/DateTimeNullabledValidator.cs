/*
 * Validates an optional date. An empty value passes. A value with a date must lie strictly inside
 * the SQL Server datetime range, and otherwise fails with a message that names the lowercased
 * field.
 */
using FluentValidation;
using System;

namespace _belleno.FluentValidation.CustomValidation
{
    public class DateTimeNullabledValidator : AbstractValidator<DateTime?>
    {
        public DateTimeNullabledValidator(string campo)
        {
            RuleFor(g => g)
                .Must(DataIsValid)
                .WithMessage($"Verificar { campo.ToLower() } ");
        }

        private bool DataIsValid(DateTime? value)
        {
            // No date is a valid answer, so null always passes.
            if (value == null)
                return true;
            try
            {
                var data = Convert.ToDateTime(value);
                // Both bounds are exclusive. Exactly the minimum fails, and so does the default
                // DateTime.MinValue.
                if (data <= System.Data.SqlTypes.SqlDateTime.MinValue || data >= System.Data.SqlTypes.SqlDateTime.MaxValue)
                    return false;

                return true;
            }
            catch (Exception)
            {
                // Any conversion error counts as an invalid date rather than being passed on.
                return false;
            }
        }
    }
}
