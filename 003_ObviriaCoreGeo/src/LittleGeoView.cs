using Obviria.Core;

namespace Obviria.CoreGeo
{
    using System;

    public class LittleGeoView : IGeoCanvas
    {
        internal GeoViewProjector _Projector;
        public enum ZoomType
        {
            ScaleToFit,
            ScaleToZoom
        }
        #region IGeoCanvas Members
        public event EventHandler ViewModifiedAndNeedsRedraw;
        protected bool _HasJustScrolled;

        protected BoundingBox _BB = BoundingBox.Empty;
        
        public LittleGeoView()
        {
            _Projector = new GeoViewProjector();
            _Projector.Size = new Size2D(200, 200);
            _Projector.Center = new LatLon(46.59878010828916, -1.6227580701191189);
            _Projector.Level = 6;

            _Projector.Modified += new EventHandler(ProjectorModified);
        }

        internal GeoViewProjector Projector
        {
            get { return _Projector; }
        }


        public bool HasJustScrolled
        {
            get { return _HasJustScrolled; }
            private set { _HasJustScrolled = value; }
        }
#if !Linux
        public void CenterOnFitX(BoundingBox bb)
        {
            GeoViewProjector projectorTmp = new GeoViewProjector();
            projectorTmp.Center = bb.Center;
            projectorTmp.Size = CanvasSize;
            projectorTmp.Level = 1;

            double mapSize = VirtualEarthTileSystem.MapSize(1);
            Point2DF ptTL = projectorTmp.PosToPixel(bb.TopLeft);
            Point2DF ptBR = projectorTmp.PosToPixel(bb.BottomRight);

            float pixelSizeTmp = ptBR.X - ptTL.X;
            double pixelSizeX = mapSize / (double)pixelSizeTmp ;

            double level = Math.Log((double)CanvasSize.Width * pixelSizeX / 256.0) / Math.Log(2);

            this.Center = bb.Center;
            this.Level = level;
        }
        public void CenterOnFitXY(BoundingBox bb, ZoomType zoomType = ZoomType.ScaleToZoom)
        {
            GeoViewProjector projectorTmp = new GeoViewProjector();
            projectorTmp.Center = bb.Center;
            projectorTmp.Size = CanvasSize;
            projectorTmp.Level = 1;

            double mapSize = VirtualEarthTileSystem.MapSize(1);
            Point2DF ptTL = projectorTmp.PosToPixel(bb.TopLeft);
            Point2DF ptBR = projectorTmp.PosToPixel(bb.BottomRight);

            float pixelSizeTmpX = ptBR.X - ptTL.X;
            float pixelSizeTmpY = ptBR.Y - ptTL.Y;
            double pixelSizeX = mapSize / (double)pixelSizeTmpX;
            double pixelSizeY = mapSize / (double)pixelSizeTmpY;

            double zoneX = (double)CanvasSize.Width * pixelSizeX;
            double zoneY = (double)CanvasSize.Height * pixelSizeY;

            double levelX = Math.Log(zoneX / 256.0) / Math.Log(2);
            double levelY = Math.Log(zoneY / 256.0) / Math.Log(2);

            double level;
            if (zoomType == ZoomType.ScaleToZoom)
                level = Math.Max(levelX, levelY);
            else
                level = Math.Min(levelX, levelY);

            this.Level = level;

            ptTL = projectorTmp.PosToPixel(bb.TopLeft);
            ptBR = projectorTmp.PosToPixel(bb.BottomRight);
            float pixelYMid = (ptTL.Y + ptBR.Y) / 2.0f;
            LatLon tmp = projectorTmp.PixelToPos(new Point2DF(ptTL.X, pixelYMid));
            this.Center = new LatLon(tmp.Latitude, bb.Center.Longitude);
        }
        public void CenterOnFitY(BoundingBox bb)
        {
            GeoViewProjector projectorTmp = new GeoViewProjector();
            projectorTmp.Center = bb.Center;
            projectorTmp.Size = CanvasSize;
            projectorTmp.Level = 1;

            double mapSize = VirtualEarthTileSystem.MapSize(1);
            Point2DF ptTL = projectorTmp.PosToPixel(bb.TopLeft);
            Point2DF ptBR = projectorTmp.PosToPixel(bb.BottomRight);

            float pixelSizeTmpY = ptBR.Y - ptTL.Y;
            double pixelSizeY = (double)CanvasSize.Height / (double)pixelSizeTmpY;

            double level = 1 + Math.Log(pixelSizeY) / Math.Log(2);

            this.Level = level;

            ptTL = projectorTmp.PosToPixel(bb.TopLeft);
            ptBR = projectorTmp.PosToPixel(bb.BottomRight);
            float pixelYMid = (ptTL.Y + ptBR.Y) / 2.0f;
            LatLon tmp = projectorTmp.PixelToPos(new Point2DF(ptTL.X, pixelYMid));
            this.Center = new LatLon(tmp.Latitude, bb.Center.Longitude);
        }
#endif
        #region Evenements
        private void ProjectorModified(object sender, EventArgs e)
        {
            _BB = BoundingBox.Empty;
            RaiseViewModifiedAndNeedsRedraw();
        }
        #endregion

        protected void RaiseViewModifiedAndNeedsRedraw()
        {
            if (ViewModifiedAndNeedsRedraw != null)
                ViewModifiedAndNeedsRedraw(this, EventArgs.Empty);
        }
        /// <summary>
        /// Converts a geo position to a pixel position
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public Point2DF PosToPixel(LatLon position)
        {
            if (BoundingBox.IsAntimeridien)
                position = position.NormalizedAntimeridien;
            else
                position = position.Normalized;
            return _Projector.PosToPixel(position);
        }
        public Rectangle2DF PosToPixel(BoundingBox boundingBox, out Rectangle2DF secondaryPixelRectangle)
        {
            secondaryPixelRectangle = Rectangle2DF.Empty;

            if (boundingBox.IsAntimeridien || this.BoundingBox.IsAntimeridien)
            {
                BoundingBox antimerideanShift = boundingBox.TranslateWorldLongitude(-1);
                Point2DF ptTLAM = PosToPixel(antimerideanShift.TopLeft);
                Point2DF ptBRAM = PosToPixel(antimerideanShift.BottomRight);

                if (ptBRAM.X == ptTLAM.X && antimerideanShift.BottomRight.Longitude > antimerideanShift.TopLeft.Longitude)
                {
                    // Cas particulier d'un bounding box qui a une largeur supérieur à 360 degré
                    ptBRAM = new Point2DF(ptBRAM.X + VirtualEarthTileSystem.MapSize(Level), ptBRAM.Y);
                }

                if (ptBRAM.X < ptTLAM.X)
                {
                    Point2DF ptOrigin = this.PosToPixel(LatLon.FromLatLonDegree(0, 0));
                    Point2DF ptOneDegree = this.PosToPixel(LatLon.FromLatLonDegree(0, 90));
                    float sizeOneDegree = (ptOneDegree.X - ptOrigin.X) * 4; // cas le plus probable 360 degré
                    ptBRAM.X += sizeOneDegree;
                }
                secondaryPixelRectangle = new Rectangle2DF(ptTLAM.X, ptTLAM.Y, ptBRAM.X - ptTLAM.X, ptBRAM.Y - ptTLAM.Y);
            }
            
            Point2DF ptTL = PosToPixel(boundingBox.TopLeft);
            Point2DF ptBR = PosToPixel(boundingBox.BottomRight);

            if (ptBR.X == ptTL.X && boundingBox.BottomRight.Longitude > boundingBox.TopLeft.Longitude)
            {
                // Cas particulier d'un bounding box qui a une largeur supérieur à 360 degré
                ptBR = new Point2DF(ptBR.X + VirtualEarthTileSystem.MapSize(Level), ptBR.Y);
            }
            if (ptBR.X < ptTL.X)
            {
                Point2DF ptOrigin = this.PosToPixel(LatLon.FromLatLonDegree(0, 0));
                Point2DF ptOneDegree = this.PosToPixel(LatLon.FromLatLonDegree(0, 90));
                float sizeOneDegree = (ptOneDegree.X - ptOrigin.X) * 4; // cas le plus probable 360 degré
                ptBR.X += sizeOneDegree;
            }
            return new Rectangle2DF(ptTL.X, ptTL.Y, ptBR.X - ptTL.X, ptBR.Y - ptTL.Y);
        }
        public Rectangle2DF PosToPixelNewSchool(BoundingBox boundingBox, out Rectangle2DF secondaryPixelRectangle)
        {
            Rectangle2DF resultPixel = Rectangle2DF.Empty;
            secondaryPixelRectangle = Rectangle2DF.Empty;
            float pixelSpan = VirtualEarthTileSystem.MapSize(Level);

            Point2DF ptTL = PosToPixel(boundingBox.TopLeft);
            Point2DF ptBR = PosToPixel(boundingBox.BottomRight);

            if (boundingBox.SizeLongitude > 359)
            {
                if (boundingBox.BottomRight.Longitude > boundingBox.TopLeft.Longitude)
                    ptBR = new Point2DF(ptBR.X + pixelSpan, ptBR.Y);

            }

            Rectangle2DF pixelRect = new Rectangle2DF(ptTL.X, ptTL.Y, ptBR.X - ptTL.X, ptBR.Y - ptTL.Y);
            Rectangle2DF windowRect = new Rectangle2DF(new Point2DF(0, 0), new Size2DF(CanvasSize.Width, CanvasSize.Height));

            if (windowRect.IntersectsWith(pixelRect))
            {
                resultPixel = pixelRect;
            }

            // Measure for police extend to the left
            Rectangle2DF testLeftRect = pixelRect;
            testLeftRect.Offset(new Point2DF(-pixelSpan, 0));
            if (windowRect.IntersectsWith(testLeftRect))
            {
                if (resultPixel.IsEmpty)
                    resultPixel = testLeftRect;
                else
                    secondaryPixelRectangle = testLeftRect;
            }
            testLeftRect = pixelRect;
            testLeftRect.Offset(new Point2DF(pixelSpan, 0));
            if (windowRect.IntersectsWith(testLeftRect))
            {
                if (resultPixel.IsEmpty)
                    resultPixel = testLeftRect;
                else
                    secondaryPixelRectangle = testLeftRect;
            }
            return resultPixel;
        }
        /// <summary>
        /// Convert pixel to position
        /// </summary>
        /// <param name="pixel"></param>
        /// <returns></returns>
        public LatLon PixelToPos(Point2DF pixel)
        {
            return _Projector.PixelToPos(pixel);
        }
        public BoundingBox PixelToPos(Rectangle2DF pixelRectangle)
        {
            LatLon topLeft = PixelToPos(pixelRectangle.Location);
            LatLon botRight = PixelToPos(pixelRectangle.BottomRight);
            return BoundingBox.CreateFromPositionsAndCheck(topLeft, botRight);
        }
        public Size2D CanvasSize
        {
            get
            {
                return _Projector.Size;
            }
            set
            {
                _Projector.Size = value;
                if (ViewModifiedAndNeedsRedraw != null)
                    ViewModifiedAndNeedsRedraw(this, EventArgs.Empty);
            }
        }
        public BoundingBox BoundingBox
        {
            get
            {
                if (_BB.IsEmpty)
                {
                    LatLon tl = PixelToPos(new Point2DF(0, 0));
                    LatLon br = PixelToPos(new Point2DF(CanvasSize.Width, CanvasSize.Height));
                    BoundingBox bb = BoundingBox.CreateFromPositionsAndCheck(tl, br);
                    _BB = bb;
                }
                return _BB;
            }
        }
        public float PixelSize
        {
            get
            {
                return (float)_Projector.GroundResolution;
            }
        }
        public PixelScale PixelScale
        {
            get
            {
                return PixelScale.FromMeter(_Projector.GroundResolution);
            }
        }
        public double PixelSizeDegree
        {
            get
            {
                return this.PixelSize / 60.0 / 1852.0;
            }
        }
        public void Scroll(Point2DF pt)
        {
            double pixelSizeDegree = PixelSizeDegree;
            double nlon = Center.Longitude - (pt.X * pixelSizeDegree) / Math.Cos(Center.Latitude * Math.PI / 180.0);
            double nlat = Center.Latitude + (pt.Y * pixelSizeDegree);
            Center = new LatLon(nlat, nlon);
        }

        public LatLon Center
        {
            get { return _Projector.Center; }
            set { _Projector.Center = value; CheckForAntimeridian(); }
        }
        public double Level
        {
            get { return _Projector.Level; }
            set { _Projector.Level = value; CheckForAntimeridian(); }
        }
        private void CheckForAntimeridian()
        {
            LatLon center = Center;
            if (center.Longitude > BoundingBox.RightDegree)
            {
                _Projector.Center = center.TranslateWorldLongitude(-1);
            }
            else if (center.Longitude < BoundingBox.LeftDegree)
            {
                _Projector.Center = center.TranslateWorldLongitude(1);
            }
        }
        public double GroundResolution
        {
            get
            {
                double metersPerPixel = VirtualEarthTileSystem.GroundResolution(Center.Latitude, Level);
                return metersPerPixel;
            }
        }
        public Rectangle2DF PixelsInEarthViewDocument
        {
            get { return _Projector.PixelsInDocument; }
        }
        public GeoCanvasScale GeoCanvasScale
        {
            get
            {
                double pixelSize = this.PixelSize;
                if (pixelSize < 25)
                    return GeoCanvasScale.SuperLocal;
                if (pixelSize < 100)
                    return GeoCanvasScale.Local;
                if (pixelSize < 500)
                    return GeoCanvasScale.Intermediate;
                if (pixelSize < 2000)
                    return GeoCanvasScale.Global;
                return GeoCanvasScale.SuperGlobal;
            }
        }
        public double WholeDocumentWidth
        {
            get
            {
                return Obviria.Core.VirtualEarthTileSystem.MapSize(Level);
            }
        }

        #endregion
    }
}
