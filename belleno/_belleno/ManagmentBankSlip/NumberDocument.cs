/*
 * Makes a seven-digit document number from the current minute and fractions of a second
 * ("mmfffff"). For example, minute 5 at 0.12345 s gives "0512345".
 */
using System;

namespace _belleno.ManagmentBankSlip
{
    public static class NumberDocument
    {
        public static string Generate()
        {
            var teste = $"{string.Format("{0:mmfffff}", DateTime.Now)}";
            return $"{teste.PadLeft(7, '0')}";
        }
    }
}
