/*
 * Holds one log entry, namely its text, its level and the masked tick from when it was created. It
 * formats the entry as time elapsed since Logger.TickAtStart followed by the text.
 */
using System;
namespace Obviria.Core.Data
{
    public class LoggerItem
    {
        public long Tick
        {
            get;
            set;
        }
        public string Text
        {
            get;
            set;
        }
        public LoggerType Type
        {
            get;
            set;
        }
        /// <summary>
        /// The declared order matters, because Logger compares these numeric values against
        /// OutputLevel.
        /// </summary>
        public enum LoggerType
        {
            Verbose = 0,
            Debug,
            Info,
            Warning,
            Error,
        }
        public LoggerItem(string text, LoggerType type)
        {
            this.Type = type;
            this.Text = text;
            this.Tick = Environment.TickCount & int.MaxValue;
        }
        /// <summary>
        /// Example: 3,725,042 ms elapsed prints "1 02:05:042", and the hour prefix appears only
        /// from one hour on. A leading '#' is removed and four spaces are appended.
        /// </summary>
        public override string ToString()
        {
            // This uses the same masked tick as TickAtStart; masking the difference keeps it right
            // after a wrap.
            var nbMs = (Tick - Logger.TickAtStart) & int.MaxValue;
            var span = new TimeSpan(nbMs * TimeSpan.TicksPerMillisecond);
            var elapsedText = $"{span.Minutes:00}:{span.Seconds:00}:{span.Milliseconds:000}";
            if (span.TotalHours >= 1)
                elapsedText = ((int)span.TotalHours) + " " + elapsedText;

            var text = Text;
            if (text.Length > 1 && text[0] == '#')
                text = text.Substring(1, text.Length - 1) + "    ";

            var res = String.Format("{0} {1}", elapsedText, text);
            return res;
        }
    }
}
