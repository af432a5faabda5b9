/*
 * Console output helpers. ConsoleColorExtensions keeps static flags set by Initialize. When
 * noConsole is set, every writer returns at once; when ConsoleFullyWorks is false, they write
 * plain text without colour or width-based layout. Until Initialize runs, output is on and full
 * console features are assumed. WriteSeparator reads the window width directly and ignores these
 * flags.
 */
using System;
using System.Text;

namespace Obviria.Core
{
    public static class ConsoleEx
    {
        public static void WriteSeparator()
        {
            string separator = "";
            int width = Console.WindowWidth;
            for (int i = 0; i < width; i++)
            {
                separator += "_";
            }
            Console.WriteLine(separator);
        }
    }

    public static class ConsoleColorExtensions
    {
        public static bool ConsoleFullyWorks = true;
        private static bool noConsole;

        public static void Initialize(bool noConsole)
        {
            try
            {
                ConsoleColorExtensions.noConsole = noConsole;
                // A window width of 0, or any exception from these console properties, switches
                // the writers to their plain fallback.
                ConsoleColorExtensions.ConsoleFullyWorks = Console.WindowWidth != 0;
                Console.OutputEncoding = System.Text.Encoding.UTF8;
                Console.CursorVisible = false;
            }
            catch(Exception)
            {
                ConsoleColorExtensions.ConsoleFullyWorks = false;
            }
        }
        public static void WriteLine(this ConsoleColor foregroundColor, string value, bool lineBreak = true)
        {
            if (noConsole) return;
            if (!ConsoleFullyWorks)
            {
                Console.WriteLine(value);
                return;
            }

            var color = Console.ForegroundColor;
            Console.ForegroundColor = foregroundColor;

            // This is the space left on the current line, and truncation applies only when
            // lineBreak is false. With width 80, cursor at 0 and a 100-character value, 68
            // characters are written, then " [...]" in dark magenta.
            int maxWidth = Console.WindowWidth - Console.CursorLeft;
            // just in case, if value is a url, we reserve some space
            int reducedMaxWidth = maxWidth - 12;
            if (!lineBreak && value.Length > maxWidth && reducedMaxWidth > 0)
            {
                Write(foregroundColor, value.Substring(0, maxWidth - 12));
                WriteLine(ConsoleColor.DarkMagenta, " [...]", lineBreak: true);
            }
            else
            {
                // Both branches end the line, and the saved colour is restored afterwards so later
                // writes keep the previous colour.
                Console.WriteLine(value);
            }
            Console.ForegroundColor = color;
        }
        public static void Write(this ConsoleColor foregroundColor, string value)
        {
            if (noConsole) return;
            if (!ConsoleFullyWorks)
            {
                Console.Write(value);
                return;
            }

            var color = Console.ForegroundColor;
            Console.ForegroundColor = foregroundColor;
            Console.Write(value);
            Console.ForegroundColor = color;
        }

        public static void WriteLineCenter(this ConsoleColor foregroundColor, string value)
        {
            if (noConsole) return;
            if (!ConsoleFullyWorks)
            {
                Console.Write(value);
                return;
            }

            int windowWidth = Console.WindowWidth;
            // Pads so the text ends at column (width+length)/2: width 80 and a 20-character value
            // give 30 leading spaces. A value wider than the window is left unpadded.
            foregroundColor.WriteLine(value.PadLeft((windowWidth + value.Length) / 2), true);
        }

        public static void WriteCharOnLine(this ConsoleColor foregroundColor, char value)
        {
            if (noConsole) return;
            if (!ConsoleFullyWorks)
            {
                Console.WriteLine(value);
                return;
            }

            int windowWidth = Console.WindowWidth;
            foregroundColor.Write("  ");
            // Fills width-6 columns between two-space margins, so a width of 80 gives 74
            // characters on a 78-column line.
            for (int i = 2; i < windowWidth - 4; i++)
            {
                foregroundColor.Write(value.ToString());
            }
            foregroundColor.WriteLine("  ");
        }

    }
}
