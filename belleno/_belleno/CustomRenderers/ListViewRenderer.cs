/*
 * Shades list rows in alternating colors by their index as each cell is set up.
 */
using Xamarin.Forms;

namespace _belleno.CustomRenderers
{
    public class ListViewRenderer : ListView
    {
        public ListViewRenderer()
        {

        }

        protected override void SetupContent(Cell content, int index)
        {
            base.SetupContent(content, index);
            var element = content as ViewCell;
            // Rows 0, 2 and 4 get white and rows 1, 3 and 5 the gray. This assumes each cell is a
            // ViewCell with a View.
            element.View.BackgroundColor = (index % 2 == 0) ? Color.FromHex("#ffffff") : Color.FromHex("#80d1d1d1");
        }
    }
}
