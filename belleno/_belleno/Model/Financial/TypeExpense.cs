/*
 * Defines an expense category with a name, description and icon name, keyed by a new Guid per
 * instance.
 */
using _belleno.Model.Global;
using SQLite;
using System;

namespace _belleno.Model.Financial
{
    public class TypeExpense : BaseModel
    {
        public Guid TypeExpenseId { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Description { get; set; }
        public string IconApp { get; set; }
    }
}
