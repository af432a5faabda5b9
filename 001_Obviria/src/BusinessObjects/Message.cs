/*
 * Data record for a user message: title, body, sender, date, profile name and a nullable read
 * flag.
 */
using System;
using Obviria.Core;

namespace Obviria.BusinessObjects
{
    public class Message
    {
        public string Titre { get; set; }
        public string Message1 { get; set; }
        public string email { get; set; }
        public int FID { get; set; }
        public DateTime Date { get; set; }
        public string Nom { get; set; }
        public string ProfileName { get; set; }
        public Boolean? Lu { get; set; }
    }
}
