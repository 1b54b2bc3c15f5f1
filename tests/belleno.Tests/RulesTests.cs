/*
 * Tests two shared pieces directly. One is GuidValidator's rejection message for an empty Guid,
 * and the other is IntNullableConvert turning entered text back into a nullable int.
 */
using System;
using System.Globalization;
using _belleno.Converters;
using _belleno.FluentValidation.CustomValidation;
using Xunit;

namespace belleno.Tests
{
    public class RulesTests
    {
        [Fact]
        public void GuidValidatorRejectsEmptyGuidWithFieldName()
        {
            var validator = new GuidValidator("Cliente");

            var result = validator.Validate(Guid.Empty);

            Assert.False(result.IsValid);
            // The message is "Verificar " followed by the field name in lower case and a trailing
            // space.
            Assert.Equal("Verificar cliente ", Assert.Single(result.Errors).ErrorMessage);
            Assert.True(validator.Validate(Guid.NewGuid()).IsValid);
        }

        [Theory]
        [InlineData("12", 12)]
        [InlineData("0", null)]
        [InlineData("", null)]
        [InlineData("abc", null)]
        public void IntNullableConvertTurnsZeroAndTextIntoNull(string entered, int? expected)
        {
            // Only a nonzero whole number comes back as a value, while "0", "" and non-numeric
            // text all map to null.
            var back = new IntNullableConvert().ConvertBack(entered, typeof(int?), null, CultureInfo.InvariantCulture);

            Assert.Equal(expected, (int?)back);
        }
    }
}
