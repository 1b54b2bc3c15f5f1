using System;

namespace _belleno.Common
{
    /// <summary>
    /// Writes exceptions that a screen catches and carries on from to the debug output, with the
    /// element where they happened.
    /// </summary>
    public class Debug
    {
        public void DebugCatch(Exception ex, string origin)
        {
            System.Diagnostics.Debug.WriteLine($"{origin}: {ex}");
        }
    }
}
