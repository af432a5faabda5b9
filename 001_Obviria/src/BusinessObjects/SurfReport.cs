/*
 * Data record for one surf report: date, comment, photo bitmap, title and links.
 */
using System;
using Obviria.Core;
using GenDrawing;

namespace Obviria.BusinessObjects
{
    public class SurfReport
    {
        public int FID { get; set; }
        public DateTime Date { get; set; }
        public String Commentaire { get; set; }
        public GenBitmap Photo1 { get; set; }
        public String Titre { get; set; }

        public String Link { get; set; }
        public String ImageLink { get; set; }
    }
}
