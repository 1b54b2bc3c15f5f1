/*
 * Requires an optional Guid to be present and non-empty, unless no field name is given.
 */
using FluentValidation;
using System;

namespace _belleno.FluentValidation.CustomValidation
{
    public class GuidNullabledValidator : AbstractValidator<Guid?>
    {
        public GuidNullabledValidator(string field)
        {
            // With a null or empty field name no rule is added, so every value passes.
            if (string.IsNullOrEmpty(field))
                return;

            // NotEmpty rejects both null and Guid.Empty.
            RuleFor(x => x)
                .NotEmpty()
                .WithMessage($"Verificar { field.ToLower() } ");
        }
    }
}
