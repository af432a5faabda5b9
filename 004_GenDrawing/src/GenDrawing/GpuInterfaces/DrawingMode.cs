namespace GenDrawing.GpuInterfaces
{
    /// <summary>
    /// Exact: each cell drawn as a flat block of its gradient colour. SoftwareMono: values
    /// interpolated between cells.
    /// </summary>
    public enum DrawingMode
    {
        Exact,
        SoftwareMono
    }
}
