/*
 * Plain record pairing a log text with its timestamp, with no behaviour of its own.
 */
using System;

namespace Obviria.BusinessObjects
{
    public class AzureLoggerItem
    {
        public DateTime Date { get; set; }
        public String Text { get; set; }
    }
}
