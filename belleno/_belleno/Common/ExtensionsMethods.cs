using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using static _belleno.Common.Enums;

namespace _belleno.Common
{
    /// <summary>
    /// Brazilian (pt-BR) formats and parsing shared by models, views, services and prints. The
    /// separators are fixed here ("." for thousands, "," for decimals) instead of taken from the
    /// device culture, so a phone set to another language still shows and reads "1.234,56".
    /// </summary>
    public static class ExtensionsMethods
    {
        private static readonly NumberFormatInfo _numberFormatBR = new NumberFormatInfo
        {
            NumberDecimalSeparator = ",",
            NumberGroupSeparator = ".",
            PercentDecimalSeparator = ",",
            PercentGroupSeparator = ".",
            NegativeSign = "-"
        };

        private static readonly string[] _dayNames = { "domingo", "segunda-feira", "terça-feira", "quarta-feira", "quinta-feira", "sexta-feira", "sábado" };
        private static readonly string[] _monthNames = { "janeiro", "fevereiro", "março", "abril", "maio", "junho", "julho", "agosto", "setembro", "outubro", "novembro", "dezembro" };
        private static readonly string[] _monthNamesAbbreviate = { "jan", "fev", "mar", "abr", "mai", "jun", "jul", "ago", "set", "out", "nov", "dez" };

        private static int _fileSequence;

        #region Valores

        /// <summary>
        /// "R$ 1.234,56"; a negative value gives "-R$ 1.234,56".
        /// </summary>
        public static string FormatBRLSign(this decimal value)
        {
            return (value < 0 ? "-R$ " : "R$ ") + Math.Abs(value).FormatBRLNoSign();
        }

        /// <summary>
        /// "1.234,56", always two decimals.
        /// </summary>
        public static string FormatBRLNoSign(this decimal value)
        {
            return value.ToString("#,##0.00", _numberFormatBR);
        }

        /// <summary>
        /// Weights keep three decimals: "1.234,567".
        /// </summary>
        public static string FormatBRLNoSignPeso(this decimal value)
        {
            return value.ToString("#,##0.000", _numberFormatBR);
        }

        /// <summary>
        /// The value is already a percentage: 2.5 gives "2,50 %".
        /// </summary>
        public static string FormatPercentagemSign(this decimal value)
        {
            return value.FormatPercentagemNoSign() + " %";
        }

        public static string FormatPercentagemNoSign(this decimal value)
        {
            return value.FormatBRLNoSign();
        }

        /// <summary>
        /// The value is already a percentage: 28.4 gives "28%".
        /// </summary>
        public static string FormataPorcentagemSemDecimal(this double value)
        {
            return Math.Round(value, MidpointRounding.AwayFromZero).ToString("0", CultureInfo.InvariantCulture) + "%";
        }

        /// <summary>
        /// Drops the decimals (1,9 gives 1), as for a quantity of a product that is not fractioned.
        /// </summary>
        public static int ToInt(this decimal value)
        {
            return (int)value;
        }

        public static double ToDouble(this decimal value)
        {
            return (double)value;
        }

        #endregion

        #region Datas

        /// <summary>
        /// "25/12/2023"; withHour adds " 14:30" and withSeconds then adds ":15".
        /// </summary>
        public static string FormatDatePtBR(this DateTime date, bool withHour = false, bool withSeconds = false)
        {
            var format = "dd/MM/yyyy";
            if (withHour)
                format += withSeconds ? " HH:mm:ss" : " HH:mm";

            return date.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// An empty date gives an empty text.
        /// </summary>
        public static string FormatDatePtBR(this DateTime? date, bool withHour = false, bool withSeconds = false)
        {
            return date.HasValue ? date.Value.FormatDatePtBR(withHour, withSeconds) : "";
        }

        /// <summary>
        /// Two-digit year: "25/12/23".
        /// </summary>
        public static string FormatDatePtBRYY(this DateTime date)
        {
            return date.ToString("dd/MM/yy", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Issue date and time as printed on the DANFE: "25/12/2023 14:30:15".
        /// </summary>
        public static string FormataDataComDataHoraFiscalInvoice(this DateTime date)
        {
            return date.FormatDatePtBR(true, true);
        }

        /// <summary>
        /// Lower-case weekday, "segunda-feira".
        /// </summary>
        public static string GetNameDay(this DateTime date)
        {
            return ((int)date.DayOfWeek).GetNameDay();
        }

        /// <summary>
        /// Numbered as DayOfWeek: 0 is Sunday and 6 is Saturday.
        /// </summary>
        public static string GetNameDay(this int day)
        {
            return day >= 0 && day < _dayNames.Length ? _dayNames[day] : "";
        }

        /// <summary>
        /// Lower-case month, "janeiro".
        /// </summary>
        public static string GetNameMonth(this DateTime date)
        {
            return date.Month.GetNameMonth();
        }

        /// <summary>
        /// 1 is January; a number outside 1 to 12 gives an empty text.
        /// </summary>
        public static string GetNameMonth(this int month)
        {
            return month >= 1 && month <= 12 ? _monthNames[month - 1] : "";
        }

        /// <summary>
        /// Three lower-case letters, "jan", "fev", ... also used in the bank slip file path.
        /// </summary>
        public static string GetNameMonthAbbreviate(this DateTime date)
        {
            return _monthNamesAbbreviate[date.Month - 1];
        }

        public static DateTime GetFirstDayMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// The last day at midnight, like GetFirstDayMonth.
        /// </summary>
        public static DateTime GetLastDayMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
        }

        /// <summary>
        /// Reads "dd/MM/yyyy" (also "d/M/yyyy", "dd/MM/yy" and "ddMMyyyy"); other text gives
        /// DateTime.MinValue.
        /// </summary>
        public static DateTime ToDate(this string value)
        {
            var formats = new[] { "dd/MM/yyyy", "d/M/yyyy", "dd/MM/yy", "ddMMyyyy" };
            return DateTime.TryParseExact(value?.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : DateTime.MinValue;
        }

        /// <summary>
        /// A name per call, from the moment to the millisecond plus a counter, so files made in
        /// quick succession do not overwrite each other.
        /// </summary>
        public static string GenerateFileName(this DateTime date)
        {
            return $"{date:yyyyMMddHHmmssfff}_{Interlocked.Increment(ref _fileSequence)}";
        }

        #endregion

        #region Enums

        /// <summary>
        /// Display(Description) of the value; without one, the value's name.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            var display = GetDisplay(value);
            return display?.Description ?? value.ToString();
        }

        /// <summary>
        /// Display(ShortName) of the value; without one, its Description, then its name.
        /// </summary>
        public static string GetEnumShortName(this Enum value)
        {
            var display = GetDisplay(value);
            return display?.ShortName ?? display?.Description ?? value.ToString();
        }

        private static DisplayAttribute GetDisplay(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttributes(typeof(DisplayAttribute), false).OfType<DisplayAttribute>().FirstOrDefault();
        }

        #endregion

        #region Textos

        /// <summary>
        /// Whole number of the text ("001" gives 1); empty or other text, "1.5" included, gives 0.
        /// </summary>
        public static int ToInt(this string value)
        {
            return int.TryParse(value?.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var number) ? number : 0;
        }

        public static long ToInt64(this string value)
        {
            return long.TryParse(value?.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var number) ? number : 0;
        }

        /// <summary>
        /// Reads "1.234,56" (with or without "R$"); empty or other text gives 0.
        /// </summary>
        public static decimal ToDecimal(this string value)
        {
            var text = value?.Replace("R$", "").Trim();
            return decimal.TryParse(text, NumberStyles.Number, _numberFormatBR, out var number) ? number : 0;
        }

        /// <summary>
        /// "30,60,90" gives [30, 60, 90]; blank or non-numeric parts are skipped.
        /// </summary>
        public static List<int> SplitToIntList(this string value, char separator)
        {
            var list = new List<int>();
            foreach (var item in value.SplitToList(separator))
            {
                if (int.TryParse(item, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var number))
                    list.Add(number);
            }
            return list;
        }

        /// <summary>
        /// The trimmed, non-blank parts of the text; null gives an empty list.
        /// </summary>
        public static List<string> SplitToList(this string value, char separator)
        {
            if (string.IsNullOrWhiteSpace(value))
                return new List<string>();

            return value.Split(separator).Select(ew => ew.Trim()).Where(ew => ew.Length > 0).ToList();
        }

        public static string NoNull(this string value)
        {
            return value ?? "";
        }

        /// <summary>
        /// Only the digits of the text; null stays null.
        /// </summary>
        public static string OnlyNumbers(this string value)
        {
            return value == null ? null : Regex.Replace(value, "[^0-9]", "");
        }

        /// <summary>
        /// Digits only, as the API takes documents, postal codes and phones.
        /// </summary>
        public static string FormatOnlyNumbers(this string value)
        {
            return value.OnlyNumbers();
        }

        /// <summary>
        /// Keeps digits and dots, as day terms are written: "30.60.90".
        /// </summary>
        public static string OnlyNumbersAndDot(this string value)
        {
            return value == null ? null : Regex.Replace(value, "[^0-9.]", "");
        }

        /// <summary>
        /// CPF (11 digits) as 000.000.000-00 and CNPJ (14 digits) as 00.000.000/0000-00; any other
        /// text is returned as it is.
        /// </summary>
        public static string FormatDocument(this string value)
        {
            var numbers = value.OnlyNumbers();
            if (numbers?.Length == 11)
                return Convert.ToUInt64(numbers).ToString(@"000\.000\.000\-00", CultureInfo.InvariantCulture);
            if (numbers?.Length == 14)
                return Convert.ToUInt64(numbers).ToString(@"00\.000\.000\/0000\-00", CultureInfo.InvariantCulture);
            return value;
        }

        /// <summary>
        /// The document with its kind in front, as printed on invoices: "CPF: 000.000.000-00" or
        /// "CNPJ: 00.000.000/0000-00".
        /// </summary>
        public static string FormatDocumentFiscal(this string value)
        {
            var numbers = value.OnlyNumbers();
            if (numbers?.Length == 11)
                return "CPF: " + value.FormatDocument();
            if (numbers?.Length == 14)
                return "CNPJ: " + value.FormatDocument();
            return value;
        }

        /// <summary>
        /// Mobile (11 digits) as "(11) 9 8765-4321", the mask of CellPhonerBehavior; landline (10
        /// digits) as "(11) 3456-7890"; 9 or 8 digits without area code as "98765-4321" or
        /// "3456-7890". Any other text is returned as it is.
        /// </summary>
        public static string FormatPhoneNumber(this string value)
        {
            var numbers = value.OnlyNumbers();
            switch (numbers?.Length)
            {
                case 11:
                    return $"({numbers.Substring(0, 2)}) {numbers.Substring(2, 1)} {numbers.Substring(3, 4)}-{numbers.Substring(7, 4)}";
                case 10:
                    return $"({numbers.Substring(0, 2)}) {numbers.Substring(2, 4)}-{numbers.Substring(6, 4)}";
                case 9:
                    return $"{numbers.Substring(0, 5)}-{numbers.Substring(5, 4)}";
                case 8:
                    return $"{numbers.Substring(0, 4)}-{numbers.Substring(4, 4)}";
                default:
                    return value;
            }
        }

        /// <summary>
        /// Our number of the bank slip with exactly length digits: zeros are added on the right,
        /// and a longer number keeps its last digits (where the installment number is).
        /// </summary>
        public static string FormataOurNumber(this string value, int length)
        {
            var numbers = value.OnlyNumbers() ?? "";
            return numbers.Length > length ? numbers.Substring(numbers.Length - length) : numbers.PadRight(length, '0');
        }

        /// <summary>
        /// Like FormataOurNumber, with the zeros on the left, as for a sequence: 123 in 8 gives
        /// "00000123".
        /// </summary>
        public static string FormataOurNumberLeft(this string value, int length)
        {
            var numbers = value.OnlyNumbers() ?? "";
            return numbers.Length > length ? numbers.Substring(numbers.Length - length) : numbers.PadLeft(length, '0');
        }

        /// <summary>
        /// Upper case; null gives an empty text.
        /// </summary>
        public static string ToUpperCase(this string value)
        {
            return value?.ToUpper() ?? "";
        }

        /// <summary>
        /// "São João" gives "Sao Joao" (printers take plain ASCII text).
        /// </summary>
        public static string RemoveAccents(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            var builder = new StringBuilder();
            foreach (var c in value.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    builder.Append(c);
            }
            return builder.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// First letter in upper case, the rest as it is: "segunda-feira" gives "Segunda-feira".
        /// </summary>
        public static string Capitalize(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            return char.ToUpper(value[0]) + value.Substring(1);
        }

        /// <summary>
        /// Takes the API address (scheme and host) out of a message, leaving the path, as
        /// RepositoryLogApp stores alerts.
        /// </summary>
        public static string RemoveAPIReference(this string value)
        {
            return value == null ? null : Regex.Replace(value, @"https?://[^/\s]+", "");
        }

        /// <summary>
        /// A link as the server sends it, made fit to open: trimmed, "\" turned into "/", spaces
        /// encoded and "https://" added when there is no scheme.
        /// </summary>
        public static string FormatLinkURL(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return value;

            var link = value.Trim().Replace("\\", "/").Replace(" ", "%20");
            if (!Regex.IsMatch(link, "^[a-zA-Z][a-zA-Z0-9+.-]*://"))
                link = "https://" + link.TrimStart('/');
            return link;
        }

        #endregion

        #region Validações

        /// <summary>
        /// CPF with or without mask: 11 digits, not all the same, and both check digits right
        /// (modulus 11, weights 10..2 and 11..2).
        /// </summary>
        public static bool CPFIsValid(this string value)
        {
            var numbers = value.OnlyNumbers();
            if (numbers == null || numbers.Length != 11 || numbers.Distinct().Count() == 1)
                return false;

            return CheckDigit(numbers.Substring(0, 9), new[] { 10, 9, 8, 7, 6, 5, 4, 3, 2 }) == numbers[9] - '0'
                && CheckDigit(numbers.Substring(0, 10), new[] { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 }) == numbers[10] - '0';
        }

        /// <summary>
        /// CNPJ with or without mask: 14 digits, not all the same, and both check digits right
        /// (modulus 11, weights 5..2,9..2 and 6..2,9..2).
        /// </summary>
        public static bool CNPJIsValid(this string value)
        {
            var numbers = value.OnlyNumbers();
            if (numbers == null || numbers.Length != 14 || numbers.Distinct().Count() == 1)
                return false;

            return CheckDigit(numbers.Substring(0, 12), new[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 }) == numbers[12] - '0'
                && CheckDigit(numbers.Substring(0, 13), new[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 }) == numbers[13] - '0';
        }

        private static int CheckDigit(string numbers, int[] weights)
        {
            var sum = 0;
            for (int i = 0; i < weights.Length; i++)
                sum += (numbers[i] - '0') * weights[i];

            var rest = sum % 11;
            return rest < 2 ? 0 : 11 - rest;
        }

        /// <summary>
        /// name@domain.tld: one "@", no spaces, and a dot in the domain.
        /// </summary>
        public static bool IsValidEmail(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;

            return Regex.IsMatch(value.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
        }

        /// <summary>
        /// Brand of a card number (spaces allowed) by its first digits; a number that fails the Luhn
        /// check, or of no known brand, is Invalid. JCB also takes the Hipercard ranges, whose name
        /// that member shows.
        /// </summary>
        public static ECreditCardType GetAndValidCreditCardType(this string value)
        {
            var numbers = value.OnlyNumbers();
            if (string.IsNullOrEmpty(numbers) || numbers.Length < 13 || numbers.Length > 19)
                return ECreditCardType.Invalid;

            var sum = 0;
            for (int i = 0; i < numbers.Length; i++)
            {
                var digit = numbers[numbers.Length - 1 - i] - '0';
                if (i % 2 == 1)
                {
                    digit *= 2;
                    if (digit > 9)
                        digit -= 9;
                }
                sum += digit;
            }
            if (sum % 10 != 0)
                return ECreditCardType.Invalid;

            if (Regex.IsMatch(numbers, "^3[47]"))
                return ECreditCardType.AmericanExpress;
            if (Regex.IsMatch(numbers, "^3(0[0-5]|[68])"))
                return ECreditCardType.DinersClub;
            if (Regex.IsMatch(numbers, "^(606282|3841|35)"))
                return ECreditCardType.JCB;
            if (Regex.IsMatch(numbers, "^(6011|65|64[4-9])"))
                return ECreditCardType.Discover;
            if (Regex.IsMatch(numbers, "^(5[1-5]|2(2[2-9]|[3-6]|7[01]|720))"))
                return ECreditCardType.Mastercard;
            if (numbers.StartsWith("4"))
                return ECreditCardType.Visa;

            return ECreditCardType.Invalid;
        }

        #endregion

        #region Objetos

        public static string JsonSerialize(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }

        public static T Apply<T>(this T value, Action<T> action)
        {
            action(value);
            return value;
        }

        #endregion
    }
}
