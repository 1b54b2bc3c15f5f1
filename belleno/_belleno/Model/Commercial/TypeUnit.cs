using _belleno.Model.Global;
using SQLite;
using System;

namespace _belleno.Model.Commercial
{
    /// <summary>
    /// Unit of a product (UN, KG, ...). Fractioned units sell in fractions.
    /// </summary>
    [Table("TypeUnit")]
    public class TypeUnit : BaseModel
    {
        [PrimaryKey]
        public Guid TypeUnitId { get; set; } = Guid.NewGuid();
        public string Initials { get; set; }
        public string Description { get; set; }
        public bool IsFractioned { get; set; }

        [Ignore]
        public string DetailInitials => $"{Initials} - {Description}";
    }
}
