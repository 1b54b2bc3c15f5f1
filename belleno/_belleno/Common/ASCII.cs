namespace _belleno.Common
{
    /// <summary>
    /// ESC/POS control sequences for text sent straight to a thermal printer.
    /// </summary>
    public static class ASCII
    {
        public static class DECIMAL
        {
            /// <summary>ESC @ (27 64): resets the printer to its start state.</summary>
            public const string INICIA_IMPRESSSAO = "\u001B\u0040";
            /// <summary>LF (10): prints the line and feeds one line.</summary>
            public const string NOVA_LINHA = "\u000A";
            /// <summary>ESC a 1 (27 97 1): centres the lines that follow.</summary>
            public const string CENTRALIZADO = "\u001B\u0061\u0001";
        }
    }
}
