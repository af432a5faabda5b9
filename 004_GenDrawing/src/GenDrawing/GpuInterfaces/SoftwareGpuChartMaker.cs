using System;
using System.Runtime.InteropServices;
using SkiaSharp;
using Obviria.Core;

namespace GenDrawing.GpuInterfaces
{
    /// <summary>
    /// IGpuChartMaker computed pixel by pixel on the CPU. Source coordinates are in cells, cell i
    /// sitting at coordinate i, so 0..Width-1 spans the grid from its first to its last cell.
    /// NoData cells stay transparent.
    /// </summary>
    public class SoftwareGpuChartMaker : IGpuChartMaker
    {
        Size2D _Size;
        MinMax _MinMax = MinMax.Empty;
        float _Step;
        GenColor[] _GradientColors;
        Size2D _TextureSize;
        float[] _Texture;
        int[] _Pixels;

        public GenColor? MinimalColor { get; set; }
        public GenColor? MaximalColor { get; set; }
        public DrawingMode DrawingMode { get; set; }

        public SoftwareGpuChartMaker(Size2D size)
        {
            _Size = size;
        }

        public void SetSize(Size2D size)
        {
            _Size = size;
        }

        public void SetGradientDataInterval(MinMax minMax, float step)
        {
            _MinMax = minMax;
            _Step = step;
        }

        public void Start(Size2D size, object context, GenColor[] gradientColors)
        {
            if (size != Size2D.Empty)
                _Size = size;
            _GradientColors = gradientColors;
            _Pixels = new int[_Size.Width * _Size.Height];
        }

        public void SetSourceTexture(Size2D size, float[] values)
        {
            _TextureSize = size;
            _Texture = values;
        }

        /// <summary>
        /// A pixel is drawn when its centre lies in destination; a negative width or height flips
        /// the grid.
        /// </summary>
        public void DrawRectangle(Rectangle2DF source, Rectangle2DF destination)
        {
            float left = Math.Min(destination.Left, destination.Right);
            float right = Math.Max(destination.Left, destination.Right);
            float top = Math.Min(destination.Top, destination.Bottom);
            float bottom = Math.Max(destination.Top, destination.Bottom);

            int x0 = Math.Max(0, (int)Math.Ceiling(left - 0.5f));
            int x1 = Math.Min(_Size.Width, (int)Math.Ceiling(right - 0.5f));
            int y0 = Math.Max(0, (int)Math.Ceiling(top - 0.5f));
            int y1 = Math.Min(_Size.Height, (int)Math.Ceiling(bottom - 0.5f));

            for (int y = y0; y < y1; y++)
            {
                float sy = source.Y + (y + 0.5f - destination.Y) / destination.Height * source.Height;
                for (int x = x0; x < x1; x++)
                {
                    float sx = source.X + (x + 0.5f - destination.X) / destination.Width * source.Width;
                    float value = DrawingMode == DrawingMode.Exact ? GetNearest(sx, sy) : GetInterpolated(sx, sy);
                    if (!DataMatrix.IsNoData(value))
                        _Pixels[x + y * _Size.Width] = GetColor(value).ToArgb();
                }
            }
        }

        public GenBitmap FinishAndGetBitmap()
        {
            // Bgra8888 in memory is the 0xAARRGGBB int of ToArgb on little-endian machines.
            var bitmap = new SKBitmap(new SKImageInfo(_Size.Width, _Size.Height, SKColorType.Bgra8888, SKAlphaType.Unpremul));
            Marshal.Copy(_Pixels, 0, bitmap.GetPixels(), _Pixels.Length);
            return new GenBitmap(bitmap);
        }

        public void Dispose()
        {
            _Pixels = null;
            _Texture = null;
        }

        float GetCell(int col, int row)
        {
            col = Math.Clamp(col, 0, _TextureSize.Width - 1);
            row = Math.Clamp(row, 0, _TextureSize.Height - 1);
            return _Texture[col + row * _TextureSize.Width];
        }

        float GetNearest(float sx, float sy)
        {
            return GetCell((int)Math.Floor(sx + 0.5f), (int)Math.Floor(sy + 0.5f));
        }

        /// <summary>
        /// Bilinear between the four cells around the point; next to a NoData cell the nearest
        /// cell is taken instead.
        /// </summary>
        float GetInterpolated(float sx, float sy)
        {
            int col = (int)Math.Floor(sx);
            int row = (int)Math.Floor(sy);
            float fx = sx - col;
            float fy = sy - row;
            float v00 = GetCell(col, row), v10 = GetCell(col + 1, row);
            float v01 = GetCell(col, row + 1), v11 = GetCell(col + 1, row + 1);
            if (DataMatrix.IsNoData(v00) || DataMatrix.IsNoData(v10) || DataMatrix.IsNoData(v01) || DataMatrix.IsNoData(v11))
                return GetNearest(sx, sy);
            float top = v00 + (v10 - v00) * fx;
            float bottom = v01 + (v11 - v01) * fx;
            return top + (bottom - top) * fy;
        }

        /// <summary>
        /// Min..Max runs over the gradient colours; with a step, values are floored to Min plus a
        /// whole number of steps.
        /// </summary>
        GenColor GetColor(float value)
        {
            int last = _GradientColors.Length - 1;
            if (value < _MinMax.Min)
                return MinimalColor ?? _GradientColors[0];
            if (value > _MinMax.Max)
                return MaximalColor ?? _GradientColors[last];
            if (_Step > 0)
                value = _MinMax.Min + (float)Math.Floor((value - _MinMax.Min) / _Step) * _Step;
            float ratio = _MinMax.Size == 0 ? 0.5f : (value - _MinMax.Min) / _MinMax.Size;
            return _GradientColors[Math.Min(last, (int)(ratio * _GradientColors.Length))];
        }
    }
}
