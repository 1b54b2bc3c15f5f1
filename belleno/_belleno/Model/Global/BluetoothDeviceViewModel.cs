namespace _belleno.Model.Global
{
    /// <summary>
    /// A paired Bluetooth printer; IsSelected marks the one in use.
    /// </summary>
    public class BluetoothDeviceViewModel : BaseModel
    {
        public string Name { get; set; }
        public string Address { get; set; }

        private bool _IsSelected;
        public bool IsSelected
        {
            get => _IsSelected;
            set => SetProperty(ref _IsSelected, value);
        }
    }
}
