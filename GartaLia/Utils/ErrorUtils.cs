/*
 * Trace listener that throws an exception for each completed trace line unless it contains
 * "BindingExpression:Path=Min"; partial Write output is discarded.
 */
using System;
using System.Diagnostics;

namespace GartaLia.Utils
{
    class ErrorUtils
    {
        public class BindingErrorTraceListener : TraceListener
        {
            public override void Write(string s)
            {
            }

            public override void WriteLine(string message)
            {
                if (!message.Contains("BindingExpression:Path=Min"))
                {
                    throw new Exception(message);
                }
            }
        }
    }
}
