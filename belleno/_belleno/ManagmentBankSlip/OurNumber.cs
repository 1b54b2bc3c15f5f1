/*
 * Builds a slip's our-number in a format chosen by the bank's numeric code. Some banks use a
 * random number followed by the installment number, passed through FormataOurNumber with a
 * bank-specific size. Others use digits of the current clock. Itaú uses the session user's slip
 * sequence when one is set. An unlisted code returns an empty string.
 */
using System;
using _belleno.Common;

namespace _belleno.ManagmentBankSlip
{
    public static class OurNumber
    {
        public static string Generate(int codigoEBanco, int parcela)
        { 
            var random = new Random();
            var OurNumber = string.Empty;

            switch (codigoEBanco)
            {
                case 001: // BRASIL
                    // For example, a random 4821 with installment 2 gives "48212" before
                    // FormataOurNumber is applied with 10.
                    OurNumber = $"{random.Next(0, 1000000)}{parcela}".FormataOurNumber(10);
                    break;
                case 033: // SANTANDER
                    OurNumber = $"{random.Next(0, 1000000)}{parcela}".FormataOurNumber(7);
                    break;
                case 104: //CEF
                    // The format repeats the minutes. At 12:34:56.7891 it gives "3456347891",
                    // which is padded to "000003456347891" and then prefixed with "14".
                    var day = $"{string.Format("{0:mmssmmffff}", DateTime.Now)}";
                    OurNumber = $"{(1)}{(4)}{day.PadLeft(15, '0')}";
                    break;
                case 237: // BRADESCO
                    OurNumber = $"{random.Next(0, 1000000)}{parcela}".FormataOurNumber(11);
                    break;
                case 341: // ITAU
                    if (Session.ApplicationUser.BankSlipSequence.HasValue)
                    {
                        // The incremented sequence is written back to the session user, so the
                        // next call continues from it. Without a sequence, a time-based "mmffffff"
                        // value is used.
                        Session.ApplicationUser.BankSlipSequence = Session.ApplicationUser.BankSlipSequence + 1;
                        OurNumber = $"{Session.ApplicationUser.BankSlipSequence}".FormataOurNumberLeft(8);
                    }
                    else
                        OurNumber = $"{string.Format("{0:mmffffff}", DateTime.Now)}";
                    break;
                case 748: // SICREDI
                    var teste = $"{ string.Format("{0:fffff}", DateTime.Now)}";
                    OurNumber = $"{teste.PadLeft(6, '0')}";
                    break;
                case 756: // SICOOB
                    var diaNN = $"{ string.Format("{0:mmfffff}", DateTime.Now)}";
                    OurNumber = $"{diaNN.PadLeft(7, '0')}";
                    break;
                case 218:
                    OurNumber = $"99{string.Format("{0:mmffffff}", DateTime.Now)}";
                    break;
            }

            return OurNumber;
        }
    }
}
