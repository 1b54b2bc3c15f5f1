using static _belleno.Common.Enums;

namespace _belleno.Model.Global
{
    /// <summary>
    /// A menu or report entry. Entries are visible unless the builder turns them off.
    /// </summary>
    public class ListMenu
    {
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Material icon glyph.
        /// </summary>
        public string Icon { get; set; }
        public int Order { get; set; }
        public int Code { get; set; }
        public ETypeMenu TypeMenu { get; set; }
        public bool IsReport { get; set; }
        public bool Visible { get; set; } = true;
        /// <summary>
        /// A disabled entry is shown faded and cannot be tapped.
        /// </summary>
        public bool Enable { get; set; } = true;
        public double EnableOpacity => Enable ? 1 : 0.5;
    }
}
