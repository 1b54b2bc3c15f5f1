/*
 * Declares one permission check, chosen by a shared permission enum value.
 */
namespace _belleno.Interface
{
    public interface ICheckPermission
    {
        void Check(Common.Enums.EPermission permission);
    }
}
