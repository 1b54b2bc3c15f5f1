namespace _belleno.Common
{
    /// <summary>
    /// Binding context of a popup that shows several objects at once, in the order given to the
    /// constructor (Item1.Name, Item2.Name, ... in the XAML).
    /// </summary>
    public class ViewModelBasePopUp<T1, T2, T3, T4>
    {
        public T1 Item1 { get; }
        public T2 Item2 { get; }
        public T3 Item3 { get; }
        public T4 Item4 { get; }

        public ViewModelBasePopUp(T1 item1, T2 item2, T3 item3, T4 item4)
        {
            Item1 = item1;
            Item2 = item2;
            Item3 = item3;
            Item4 = item4;
        }
    }
}
