namespace _belleno.Model.Global.Resume
{
    /// <summary>
    /// State of the running synchronisation, shown by the loading and sync screens.
    /// </summary>
    public class StatusSyncView : BaseModel
    {
        private bool _ErrorApi;
        /// <summary>
        /// Some call to the server failed during the sync.
        /// </summary>
        public bool ErrorApi
        {
            get => _ErrorApi;
            set => SetProperty(ref _ErrorApi, value);
        }

        private bool _NoInternetAccess;
        public bool NoInternetAccess
        {
            get => _NoInternetAccess;
            set => SetProperty(ref _NoInternetAccess, value);
        }

        private string _LabelDescriptionLoading;
        public string LabelDescriptionLoading
        {
            get => _LabelDescriptionLoading;
            set => SetProperty(ref _LabelDescriptionLoading, value);
        }

        private bool _IsVisibleCancel;
        public bool IsVisibleCancel
        {
            get => _IsVisibleCancel;
            set => SetProperty(ref _IsVisibleCancel, value);
        }
    }
}
