using _belleno.Common;
using _belleno.Model.Global;
using SQLite;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Commercial
{
    [Table("Brand")]
    public class Brand : BaseModel
    {
        [PrimaryKey]
        public Guid BrandId { get; set; } = Guid.NewGuid();
        public string Name { get; set; }

        /// <summary>
        /// Marks the "all brands" entry of the picker.
        /// </summary>
        [Ignore]
        public bool ShowAll { get; set; }
        /// <summary>
        /// The brand shown as chosen in the picker.
        /// </summary>
        [Ignore]
        public bool IsOrdened { get; set; }
        [Ignore]
        public Color ColorSelected => IsOrdened ? ColorsApp.PrimaryColorApp : Color.Gray;
    }
}
