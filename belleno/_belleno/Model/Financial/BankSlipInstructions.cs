/*
 * Stores one instruction text per row, linked to a bank slip by BankSlipId, so one slip can have
 * several rows; each instance gets a new key.
 */
using System;
using _belleno.Model.Global;
using Xamarin.Forms;
using _belleno.Common;
using SQLite;
namespace _belleno.Model.Financial
{
    [Table("BankSlipInstructions")]
    public class BankSlipInstructions : BaseModel
    {
        [PrimaryKey]
        public Guid BankSlipInstructionsId { get; set; } = Guid.NewGuid();
        public Guid BankSlipId { get; set; }
        public string Instruction { get; set; }
    }
}
