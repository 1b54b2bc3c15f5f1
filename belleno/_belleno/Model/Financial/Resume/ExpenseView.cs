using _belleno.Model.Global;

namespace _belleno.Model.Financial.Resume
{
    /// <summary>
    /// Answer of the expense detail and delete calls; success has no errors.
    /// </summary>
    public class ExpenseView : BaseModel
    {
    }
}
