/*
 * Declares hiding and showing the on-screen keyboard as two separate calls.
 */
namespace _belleno.Interface
{
   public interface IKeyboard
    {
        void HideKeyboard();
        void ShowKeyboard();
    }
}
