namespace _belleno.Interface
{
    /// <summary>
    /// Opens the platform app store; no result is returned.
    /// </summary>
    public interface IOpenAppStore
    {
        void OpenStore();
    }
}
