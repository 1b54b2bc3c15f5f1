/*
 * Gives the assignor code printed on a slip. For Sicredi it joins the agency, modality and account
 * as text, so "0101", "05" and "12345" give "01010512345". For other banks it returns the stored
 * assignor number.
 */
using _belleno.Model.Financial;
using _belleno.Common;
using static _belleno.Common.Enums;

namespace _belleno.ManagmentBankSlip
{
    public static class NumberAssignor
    {
        public static string Generate(AccountBank accountBank)
        {
            if (accountBank.CodeBank == EBanco.Sicredi.GetEnumDescription())
                return accountBank.NumberAgency + accountBank.Modality + accountBank.Account;
            else
                return accountBank.NumberAssignor;
        }
    }
}
