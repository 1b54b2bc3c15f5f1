/*
 * Stores mobile printer settings as a SQLite row and derives UI state from whether a Bluetooth
 * printer name is set. IsPrinterSelected and the opacity value are computed each time they are
 * read. Assigning IsPrinterSelected raises change notifications for both.
 */
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using SQLite;
using System;

namespace _belleno.Model.Administration
{
    [Table("ParametersMobile")]
    public class ParametersMobile : BaseModel
    {
        [PrimaryKey]
        public Guid ParametersMobileId { get; set; } = Guid.NewGuid();   
        public string AddressImpressoraBluetooth { get; set; }
        public string NamePrinterWifi { get; set; }
        public string AddressImpressoraWifi { get; set; }
        public bool ShowNews { get; set; }
        public EPolegasImpressoraBluetooth InchesBluetooth { get; set; }

        /// <summary>
        /// Not stored as a column; it is recomputed from NamePrinterBluetooth on every read.
        /// </summary>
        [Ignore]
        public bool IsPrinterSelected
        {
            get
            {
                return !string.IsNullOrEmpty(NamePrinterBluetooth);
            }
            // The assigned value is discarded, and the setter only raises notifications. Changing
            // NamePrinterBluetooth raises none, so callers assign this property afterwards, with
            // any value, to refresh bindings.
            set
            {
                OnPropertyChanged("IsPrinterSelected");
                OnPropertyChanged("IsImagePrinterSelectedOpacity");
            }
        }

        public float IsImagePrinterSelectedOpacity
        {
            get
            {
                // With no Bluetooth name set, the printer image is dimmed to a quarter opacity;
                // otherwise it is fully opaque.
                if (!IsPrinterSelected)
                    return 0.25f;

                return 1.00f;
            }
        }

        public string NamePrinterBluetooth { get; set; }
    }
}
