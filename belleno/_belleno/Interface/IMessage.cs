/*
 * Declares user alerts for one text or a list of texts, with vibration, alert type and display
 * seconds.
 */
using static _belleno.Common.Enums;
using System.Collections.Generic;

namespace _belleno.Interface
{
    public interface IMessage
    {
        void Message(string text,bool vibrate, ETypeAlert type,int seconds, bool closeOthersPopUpAfter =false, bool closeOthersPopUpBefore = false);
        void Message(List<string> text, bool vibrate, ETypeAlert type, int seconds, bool closeOthersPopUpAfter = false, bool closeOthersPopUpBefore = false);
        /// <summary>
        /// A call with exactly these four arguments binds here, since C# prefers it to filling
        /// optional flags.
        /// </summary>
        void Message(string text, bool vibrate, ETypeAlert type, int seconds);
    }
}
