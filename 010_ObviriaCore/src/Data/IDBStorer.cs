/*
 * Declares one operation that records a log entry with text, type and date.
 */
using System;

namespace Obviria.Core.Data
{
    public interface IDBStorer
    {
        void AddToLog(string text, string type, DateTime date);
    }
}
