using _belleno.Common;
using static _belleno.Common.Enums;
using SQLite;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Global
{
    /// <summary>
    /// An alert kept on the device (table Alert) and shown in the warnings list and the alert
    /// popup. Rows older than seven days are removed by RepositoryLogApp.Delete.
    /// </summary>
    [Table("Alert")]
    public class AlertView
    {
        [PrimaryKey]
        public Guid LogAppId { get; set; } = Guid.NewGuid();
        public string Description { get; set; }
        /// <summary>
        /// Route or source that raised the alert.
        /// </summary>
        public string API { get; set; }
        public bool Read { get; set; }
        public DateTime DataLog { get; set; } = DateTime.Now;
        public DateTime? DataRead { get; set; }
        public ETypeAlert TypeAlert { get; set; }

        #region Return Object as Text
        [Ignore]
        public string Title => TypeAlert.GetEnumDescription();
        [Ignore]
        public string DataAlert => DataLog.ToString("dd/MM/yyyy HH:mm");
        /// <summary>
        /// Material icon glyph: error, warning or check circle.
        /// </summary>
        [Ignore]
        public string Icon => TypeAlert == ETypeAlert.Error ? "\ue000" : TypeAlert == ETypeAlert.Warning ? "\ue002" : "\ue86c";
        [Ignore]
        public Color ColorIcon => TypeAlert == ETypeAlert.Error ? ColorsApp.Error : TypeAlert == ETypeAlert.Warning ? ColorsApp.BellAlert : ColorsApp.PrimaryColorApp;
        /// <summary>
        /// Errors offer the contact with support.
        /// </summary>
        [Ignore]
        public bool ContactSupport => TypeAlert == ETypeAlert.Error;
        #endregion
    }
}
