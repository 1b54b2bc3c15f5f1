/*
 * Declares one call that returns device and app data as a model.
 */
using _belleno.Model.Global;

namespace _belleno.Interface
{
    public interface IDataDeviceAndApp
    {
        DataDeviceAndApp GetDataDeviceAndApp();
    }
}
