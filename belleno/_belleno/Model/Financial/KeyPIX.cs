/*
 * Stores a PIX key with its type and generates a new id for each instance. The display texts read
 * the type's enum description. ImageActive picks the inactive or header color from the inherited
 * Active flag.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using SQLite;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Financial
{
    [Table("KeyPIX")]
    public class KeyPIX : BaseModel
    {
        [PrimaryKey]
        public Guid KeyPIXId { get; set; } = Guid.NewGuid();
        public string Key { get; set; }
        public ETypeKeyPIX TypeKeyPIX { get; set; }
        [Ignore]
        public string TypeKeyPIXDetail { get { return TypeKeyPIX.GetEnumDescription(); } }
        [Ignore]
        public string TypeKeyPIXDetailListView { get { return "Tipo da chave: " + TypeKeyPIX.GetEnumDescription(); } }
        [Ignore]
        public Color ImageActive
        {
            get
            {
                if (!Active)
                    return ColorsApp.Inactive;
                else
                    return ColorsApp.LabelHeaderFlow;
            }
        }
    }
}
