/*
 * Rejects Guid.Empty, with a message built from the lowercased field name.
 */
using FluentValidation;
using System;
namespace _belleno.FluentValidation.CustomValidation
{
    public class GuidValidator : AbstractValidator<Guid>
    {
        public GuidValidator(string campo)
        {
            RuleFor(g => g)
                .NotEmpty()
                .WithMessage($"Verificar { campo.ToLower() } ");
        }
    }
}
