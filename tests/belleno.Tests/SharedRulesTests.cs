/*
 * Checks the app's shared helpers on fixed inputs: the CPF and CNPJ check digits, the document and
 * phone masks, money, percent and date text, day-term parsing, enum display texts, card brand
 * detection, three value converters and two entry behaviors. These tests need no collection
 * fixture. Only the CNPJ behavior test touches Session, and it sets a default theme when none is
 * present.
 */
using System;
using System.Globalization;
using _belleno.Behavior;
using _belleno.Common;
using _belleno.Converters;
using _belleno.Model.Global;
using Xamarin.Forms;
using Xunit;
using static _belleno.Common.Enums;

namespace belleno.Tests
{
    public class SharedRulesTests
    {
        /// <summary>
        /// The rows are a valid CPF, the same CPF with a wrong last digit, all ones, a ten-digit
        /// string and null. All ones passes the modulo 11 arithmetic (both digits come out as 1)
        /// but must still be refused. Null must return false rather than throw.
        /// </summary>
        [Theory]
        [InlineData("529.982.247-25", true)]
        [InlineData("529.982.247-24", false)]
        [InlineData("111.111.111-11", false)]
        [InlineData("5299822472", false)]
        [InlineData(null, false)]
        public void CPFIsValidChecksBothDigits(string cpf, bool valid)
        {
            Assert.Equal(valid, cpf.CPFIsValid());
        }

        /// <summary>
        /// A wrong second digit and all zeros must fail, and a valid CPF must not pass as a CNPJ.
        /// </summary>
        [Theory]
        [InlineData("11.222.333/0001-81", true)]
        [InlineData("11.222.333/0001-80", false)]
        [InlineData("00.000.000/0000-00", false)]
        [InlineData("529.982.247-25", false)]
        public void CNPJIsValidChecksBothDigits(string cnpj, bool valid)
        {
            Assert.Equal(valid, cnpj.CNPJIsValid());
        }

        /// <summary>
        /// The mask follows the digit count. Eleven bare digits get the CPF mask and a "CPF: "
        /// prefix in the fiscal form. An already masked CNPJ is kept and gets "CNPJ: ". Three
        /// digits are left unchanged in both forms.
        /// </summary>
        [Theory]
        [InlineData("52998224725", "529.982.247-25", "CPF: 529.982.247-25")]
        [InlineData("11.222.333/0001-81", "11.222.333/0001-81", "CNPJ: 11.222.333/0001-81")]
        [InlineData("123", "123", "123")]
        public void DocumentIsMaskedByItsLength(string document, string formatted, string fiscal)
        {
            Assert.Equal(formatted, document.FormatDocument());
            Assert.Equal(fiscal, document.FormatDocumentFiscal());
        }

        /// <summary>
        /// Eleven digits split off the area code and the leading 9. An already masked landline is
        /// kept. Eight digits get only the hyphen. Five digits match no mask and stay as they are.
        /// </summary>
        [Theory]
        [InlineData("11987654321", "(11) 9 8765-4321")]
        [InlineData("(11) 3456-7890", "(11) 3456-7890")]
        [InlineData("34567890", "3456-7890")]
        [InlineData("12345", "12345")]
        public void PhoneIsMaskedByItsLength(string phone, string formatted)
        {
            Assert.Equal(formatted, phone.FormatPhoneNumber());
        }

        [Fact]
        public void MoneyAndPercentUseBrazilianSeparators()
        {
            // The extra decimal rounds away (…67,891 shows ,89), thousands take dots, and a
            // negative sign goes before the currency symbol. ToDecimal reads the symbol-and-dots
            // form back.
            Assert.Equal("R$ 1.234.567,89", 1234567.891m.FormatBRLSign());
            Assert.Equal("-R$ 0,50", (-0.5m).FormatBRLSign());
            Assert.Equal("2,50 %", 2.5m.FormatPercentagemSign());
            // 0.28 × 100 as a double is not exactly 28, so this checks that the method rounds to a
            // whole percent.
            Assert.Equal("28%", (0.28 * 100).FormataPorcentagemSemDecimal());
            Assert.Equal(1234.5m, "R$ 1.234,50".ToDecimal());
        }

        [Fact]
        public void DatesUsePortugueseNamesAndDayFirst()
        {
            // The date is a Monday in February of a leap year, so the last day of the month must
            // be the 29th.
            var date = new DateTime(2024, 2, 5, 14, 30, 15);

            Assert.Equal("05/02/2024", date.FormatDatePtBR());
            Assert.Equal("05/02/2024 14:30", date.FormatDatePtBR(true));
            Assert.Equal("05/02/2024 14:30:15", date.FormataDataComDataHoraFiscalInvoice());
            Assert.Equal("05/02/24", date.FormatDatePtBRYY());
            // A null date gives empty text instead of throwing.
            Assert.Equal("", ((DateTime?)null).FormatDatePtBR());
            // The test capitalizes or uppercases the day and month names itself, so only the words
            // are checked, not their case.
            Assert.Equal("Segunda-feira", date.GetNameDay().Capitalize());
            Assert.Equal("fevereiro", 2.GetNameMonth());
            Assert.Equal("FEV", date.GetNameMonthAbbreviate().ToUpper());
            Assert.Equal(new DateTime(2024, 2, 29), date.GetLastDayMonth());
            Assert.Equal(new DateTime(2024, 2, 5), "05/02/2024".ToDate());
        }

        /// <summary>
        /// Blank and non-numeric entries are skipped rather than failing, and null gives an empty
        /// list.
        /// </summary>
        [Theory]
        [InlineData("30,60,90", new[] { 30, 60, 90 })]
        [InlineData("30, ,x,60", new[] { 30, 60 })]
        [InlineData(null, new int[0])]
        public void DayTermsSplitIntoNumbers(string days, int[] expected)
        {
            Assert.Equal(expected, days.SplitToIntList(','));
        }

        [Fact]
        public void EnumTextsComeFromDisplay()
        {
            Assert.Equal("pdf", ETypeFile.PDF.GetEnumDescription());
            Assert.Equal("Pago", EBankSlipStatusPayment.Paid.GetEnumShortName());
            Assert.Equal("Erro desconhecido", EBankSlipStatusPayment.ErrorUnknown.GetEnumShortName());
            Assert.Equal("Mobile", EGuestOrigin.Mobile.GetEnumDescription());
        }

        /// <summary>
        /// The same Visa prefix with the last digit changed fails the Luhn checksum, so the brand
        /// is Invalid despite the prefix.
        /// </summary>
        [Theory]
        [InlineData("4111 1111 1111 1111", ECreditCardType.Visa)]
        [InlineData("4111 1111 1111 1112", ECreditCardType.Invalid)]
        public void CardBrandComesFromPrefixAfterLuhn(string number, ECreditCardType brand)
        {
            Assert.Equal(brand, number.GetAndValidCreditCardType());
        }

        /// <summary>
        /// Values arrive as double because attribute arguments cannot be decimal, and the test
        /// casts them. Money shows the symbol, percent shows two decimals and a spaced sign, and
        /// weight shows three decimals. Each converter must read its own output back to the same
        /// value.
        /// </summary>
        [Theory]
        [InlineData(typeof(DecimalConverter), 1234.56, "R$ 1.234,56", 1234.56)]
        [InlineData(typeof(PercenteConverter), 12.5, "12,50 %", 12.5)]
        [InlineData(typeof(DecimalConverterWeight), 1.5, "1,500", 1.5)]
        public void MoneyConvertersShowAndReadBack(Type converterType, double value, string shown, double back)
        {
            var converter = (IValueConverter)Activator.CreateInstance(converterType);

            Assert.Equal(shown, converter.Convert((decimal)value, typeof(string), null, CultureInfo.CurrentCulture));
            Assert.Equal((decimal)back, converter.ConvertBack(shown, typeof(decimal), null, CultureInfo.CurrentCulture));
        }

        [Theory]
        [InlineData("Ana", true)]
        [InlineData("Maria", false)]
        [InlineData("", false)]
        public void MinimumLetterBehaviorFlagsShortNames(string name, bool error)
        {
            var entry = new Entry();
            var behavior = new MinimumLetterBehavior { MinInputValue = 5 };
            entry.Behaviors.Add(behavior);

            // Assigning "x" first makes the next assignment a real change for every row, the empty
            // one included. "Ana" has fewer than five letters and is flagged, "Maria" has exactly
            // five and passes, and empty text is not flagged.
            entry.Text = "x";
            entry.Text = name;

            Assert.Equal(error, behavior.ShowError);
        }

        // A company number pasted as bare digits is masked and checked as a CNPJ.
        [Theory]
        [InlineData("11222333000181", "11.222.333/0001-81", false)]
        [InlineData("11222333000180", "11.222.333/0001-80", true)]
        public void CNPJCFPBehaviorMasksAPastedCNPJ(string pasted, string shown, bool showError)
        {
            // The behavior depends on Session.ThemeDashboard. A default theme is set here only
            // when no other test has set one.
            Session.ThemeDashboard ??= new ThemeDashboardView();
            var entry = new Entry();
            var behavior = new CNPJCFPBehavior();
            entry.Behaviors.Add(behavior);

            // One assignment of fourteen digits acts like a paste. The behavior rewrites Text with
            // the mask, and a wrong check digit both sets ShowError and turns the text red.
            entry.Text = pasted;

            Assert.Equal(shown, entry.Text);
            Assert.Equal(showError, behavior.ShowError);
            Assert.Equal(showError, entry.TextColor == Color.Red);
        }
    }
}
