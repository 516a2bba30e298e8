/*
 * Mirrors every character written to it into the receiver's ExecutionOutput when a receiver is
 * set; Log and Error also send the message to the application log.
 */
using System;
using System.IO;
using System.Text;
using GARSALIA.Logging;
using UI.Interfaces.Commands;

namespace UI.Scripting.Models
{
    [System.Composition.Export(typeof(IScriptOutputLogger))]
    internal class ScriptOutputWriter : TextWriter, IScriptOutputLogger
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ScriptOutputWriter");

        public ISupportScriptOutput Receiver { get; set; }

        public override void Write(char value)
        {
            base.Write(value);

            if (Receiver != null)
            {
                Receiver.ExecutionOutput += value.ToString();
            }
        }

        public override Encoding Encoding => Encoding.UTF8;

        public void Log(string message)
        {
            logger.Debug(message);
            // TextWriter's string overload ends in this class's Write(char), so the message
            // reaches the receiver one character at a time.
            Write(message + "\n");
        }

        public void Error(string message, Exception ex)
        {
            logger.Error(message, ex);
            Write(message + "\n" + ex.Message + "\n" + ex.StackTrace +"\n");
        }
    }
}
