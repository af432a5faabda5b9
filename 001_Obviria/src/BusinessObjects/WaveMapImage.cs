/*
 * Wraps a bitmap with its production date and map zone; Dispose releases the bitmap.
 */
using System;
using GenDrawing;

namespace Obviria.BusinessObjects;

public class WaveMapImage : IDisposable {

    public GenBitmap Image { get; set; }

    public DateTime ProductionDate { get; set; }

    public int MapZoneFID { get; set; }

    public void Dispose() {
        if (this.Image != null) {
            this.Image.Dispose();
        }

        // Clearing Image makes any later Dispose call do nothing.
        this.Image = null;
    }
}
