/*
 * Plain data holder for a bank's id, name, code and check digit, with no behavior of its own.
 */
using _belleno.Common;
using _belleno.Model.Global;
using System;

namespace _belleno.Model.Financial
{
    public class Bank : BaseModel
    {
        #region Properties

        public Guid BankId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Digit { get; set; }
        #endregion

    }
}
