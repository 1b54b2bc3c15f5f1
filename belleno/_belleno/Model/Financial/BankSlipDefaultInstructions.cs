/*
 * Stores reusable bank slip instruction texts in a SQLite table keyed by id. AllowDelete and its
 * opacity are display-only and not persisted.
 */
using _belleno.Model.Global;
using SQLite;
using System;

namespace _belleno.Model.Financial
{
    [Table("BankSlipDefaultInstructions")]
    public class BankSlipDefaultInstructions : BaseModel
    {
        #region Properties

        [PrimaryKey]
        public Guid BankSlipDefaultInstructionsId { get; set; }
        public string Instruction { get; set; }

        [Ignore]
        public bool AllowDelete { get; set; }

        /// <summary>
        /// Rows that can't be deleted render at half opacity.
        /// </summary>
        [Ignore]
        public float AllowDeleteOpacity => !AllowDelete ? 0.5f : 1.0f;

        #endregion

    }
}
