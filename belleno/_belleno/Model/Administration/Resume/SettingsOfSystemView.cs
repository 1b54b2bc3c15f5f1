/*
 * Carries a single time value, with no conversion here.
 */
using System;

namespace _belleno.Model.Administration.Resume
{
    public class SettingsOfSystemView
    {
        public DateTime CurrentTimeApi { get; set; }
    }
}
