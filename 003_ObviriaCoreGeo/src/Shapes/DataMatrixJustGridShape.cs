/*
 * Draws the cell grid of one data matrix as lines in a fixed colour. A horizontal line runs
 * through every row position and a vertical line through every column position that falls on the
 * canvas, with optional row and column index labels. When the matrix covers less than 50 pixels
 * both across and down, only a red outline of its box is drawn.
 */
using System;
using Obviria.Core;
using GenDrawing;

namespace Obviria.CoreGeo.Shapes
{
    public class DataMatrixJustGridShape : IShape
    {
        GenColor _FixedColor;
        DataMatrix _Matrix;
        public int MinimumDeltaPixel { get; set; }

        public object BusinessObject { get; set; }
        public bool DrawAxisValues { get; set; }

        public DataMatrixJustGridShape(DataMatrix matrix, GenColor fixedColor)
        {
            _Matrix = matrix;
            _FixedColor = fixedColor;
            MinimumDeltaPixel = 20;
        }

        /// <summary>
        /// The horizontal size counts both placements when the canvas reports a wrapped copy, so a
        /// matrix split across the edge is not mistaken for a tiny one.
        /// </summary>
        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            BoundingBox bb = _Matrix.BoundingBox;

            Rectangle2DF positionForMatrix2;
            Rectangle2DF positionFull = canvas.PosToPixel(bb, out positionForMatrix2);

            Double deltaV = positionFull.Width;
            if (!positionForMatrix2.IsEmpty)
                deltaV += positionForMatrix2.Width;
            if (deltaV < 50 && positionFull.Height < 50)
            {
                genGraphics.DrawRectangle(positionFull, GenColor.Red, 3);
                return;
            }

            LatLon pos;
            // calcul de le largeur d'une maille
            pos = _Matrix.PointToPos(new Point2D(1, 0));
            Point2DF position1 = canvas.PosToPixel(pos);
            pos = _Matrix.PointToPos(new Point2D(2, 0));
            Point2DF position2 = canvas.PosToPixel(pos);
            // sert a tester la pertinence a tracer les valeurs des abscisses selon le width du pixel
            var pixelDeltaV = position2.X - position1.X;

            // Column pixel positions are computed once and reused for the vertical lines below.
            float[] verticalPixelLines = new float[_Matrix.Size.Width];
            Point2DF lineStart = canvas.PosToPixel(_Matrix.BoundingBox.TopLeft);
            // A matrix spanning at least 359 degrees of longitude counts as global, so horizontal
            // lines run across the full canvas width instead of between the box corners.
            if (_Matrix.BoundingBox.SizeLongitude >= 359)
                lineStart = new Point2DF(0, lineStart.Y);
            Point2DF lineEnd = canvas.PosToPixel(_Matrix.BoundingBox.BottomRight);
            if (_Matrix.BoundingBox.SizeLongitude >= 359)
                lineEnd = new Point2DF(canvas.CanvasSize.Width, lineEnd.Y);
            for (int i = 0; i < _Matrix.Size.Width; i++)
            {
                pos = _Matrix.PointToPos(new Point2D(i, 0));
                var px = canvas.PosToPixel(pos).X;
                verticalPixelLines[i] = px;
            }
            var numberOfVerticalLines = _Matrix.Size.Width;
            for (int i = 0; i < _Matrix.Size.Height; i++)
            {
                pos = _Matrix.PointToPos(new Point2D(0, i));
                Point2DF rowPixel = canvas.PosToPixel(pos);
                // Rows whose pixel lies above or below the canvas are skipped, both the line and
                // the label.
                if (rowPixel.Y < 0) continue;
                if (rowPixel.Y > canvas.CanvasSize.Height) continue;

                if (DrawAxisValues && pixelDeltaV > 32)
                {
                    // Row index labels sit at the left edge; column index labels sit at the top
                    // edge.
                    genGraphics.DrawText(i.ToString(), "Arial", 8, _FixedColor, new Point2DF(0, rowPixel.Y), false);
                }
                genGraphics.DrawLine(new Point2DF(lineStart.X, rowPixel.Y), new Point2DF(lineEnd.X, rowPixel.Y), _FixedColor);
            }
            for (int i = 0; i < numberOfVerticalLines; i++)
            {
                if (verticalPixelLines[i] < 0) continue;
                if (verticalPixelLines[i] > canvas.CanvasSize.Width) continue;
                Point2DF v1 = new Point2DF(verticalPixelLines[i], 0);
                // Vertical lines run from the pixel row of the top-left corner to that of the
                // bottom-right corner.
                genGraphics.DrawLine(new Point2DF(v1.X, lineStart.Y), new Point2DF(v1.X, lineEnd.Y), _FixedColor);
                if (DrawAxisValues && pixelDeltaV > 32)
                {
                    genGraphics.DrawText(i.ToString(), "Arial", 8, _FixedColor, new Point2DF(v1.X, 0), false);
                }
            }
        }
        public Obviria.Core.BoundingBox BoundingBox
        {
            get { return _Matrix.BoundingBox; }
        }
        public void Dispose()
        {
            _Matrix = null;
        }
    }
}
