/*
 * Traces function scopes in the mobile log. Creating a FunctionLogger records the current managed
 * thread and calls MobileLogger.PushFunction, which stamps its start time and logs an entry line.
 * Dispose calls PopFunction, which logs the elapsed time and closes the scope. Use it in a using
 * block so each push and pop pair up on the same thread in nested order. MobileLoggerItem holds
 * one queued log line and renders it with time, thread id and indentation.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Obviria.Core.Data;

namespace MELNERIO.Mobile.Business
{

    class MobileLoggerItem
    {
        public string Text;
        public double ElapsedMillisecond;
        public int Identation;
        public int ThreadId;

        public override string ToString()
        {
            try
            {
                string time;
                // Below 100 000 ms the time is whole milliseconds padded to five digits, so 1234.7
                // becomes 01234. At 150 000 ms it becomes 2.50m, and at 7 200 000 ms, which is 120
                // minutes, it becomes 2.00h.
                if (ElapsedMillisecond < 1000.0 * 100)
                    time = String.Format("{0:00000}", (int)ElapsedMillisecond);
                else
                {
                    float minutes = ((float)ElapsedMillisecond) / (1000 * 60);
                    if (minutes < 60)
                        time = String.Format("{0:0.00}m", minutes);
                    else
                    {
                        float hours = minutes / 60;
                        time = String.Format("{0:0.00}h", hours);
                    }
                }
                string identation = "";
                // Adds one tab per nesting level, so zero or a negative Identation adds none.
                for (int n = 0; n < Identation; ++n)
                    identation = "\t" + identation;
                return String.Format("#MELNERIO {0} #{1:00} {2}{3}", time, ThreadId, identation,Text);
            }
            catch { return "-"; }
        }
    }

    [DebuggerDisplay("#{_ThreadId} {Text}")]
    public class FunctionLogger : IDisposable
    {
        public string Text;
        public double StartMillisecond;
        public int _ThreadId;

        public FunctionLogger( string text)
        {
            Text = text;
            _ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            MobileLogger.PushFunction(this);
        }

        public void Dispose()
        {
            MobileLogger.PopFunction(this);
        }
    }
}
