using System;
using System.Collections.Generic;
using System.ComponentModel;
using GenDrawing;
using Obviria.Core;

namespace Obviria.Grapher2D;

/// <summary>
/// Représente un objet permettant de dessiner les points et polylignes à l'écran
/// </summary>
public class Grapher
{
    /// <summary>
    /// Mode de rendu des points report
    /// </summary>
    public enum PointRenderingType : int
    {
        /// <summary>
        /// Cercle non plein
        /// </summary>
        Round = 0,
        /// <summary>
        /// Cercle plein
        /// </summary>
        RoundFilled = 1,
        /// <summary>
        /// Carré plein
        /// </summary>
        SquareFilled = 2
    }

    private IProjection _Projection;
    global::GenDrawing.GenGraphics _Graphics;

    int _PointDrawSize = 10;

    /// <summary>
    /// Initialise une nouvelle instance de <see cref="Grapher"/>
    /// </summary>
    public Grapher(GenGraphics graphics, IProjection projection)
    {
        // Both dimensions of the client area must be at least 10 pixels, otherwise construction
        // throws.
        if (projection.ClientRectangle.Width < 10)
            throw new Exception();
        if (projection.ClientRectangle.Height < 10)
            throw new Exception();
        _Graphics = graphics;
        _Projection = projection;
    }

    /// <summary>
    /// Obtient les <see cref="GenGraphics"/> utilisés par le <see cref="Grapher"/>
    /// </summary>
    public GenGraphics Graphics => _Graphics;
    /// <summary>
    /// Obtient la <see cref="IProjection"/> utilisée par le <see cref="Grapher"/>
    /// </summary>
    public IProjection Projection => _Projection;
    /// <summary>
    /// Obtient ou définit la taille en pixel des points à l'écran pour <see cref="DrawPoint(BasicGraphPoint, PointRenderingType, float, GenColor)"/>
    /// </summary>
    public int PointDrawSize { get => _PointDrawSize; set => _PointDrawSize = value; }
    /// <summary>
    /// Obtient le rectangle réel de l'écran
    /// </summary>
    public Rectangle2D ClientRectangle
    {
        get { return _Projection.ClientRectangle; }
        set { _Projection.ClientRectangle = value; }
    }

    /// <summary>
    /// Dessine le point <paramref name="pt"/> à l'écran
    /// </summary>
    /// <param name="pt"></param>
    /// <param name="type">Type de rendu</param>
    /// <param name="size">Taille en pixels</param>
    /// <param name="color">Couleur</param>
    public void DrawPoint(BasicGraphPoint pt, PointRenderingType type, float size, GenColor color)
    {
        if (pt == null)
            return;

        var position = _Projection.ToScreen(pt.Position);
        // This starts from a zero-size rectangle at the point and grows it by half the size each
        // way, so the point ends up centred.
        var r = new Rectangle2DF(position, new Size2DF(0, 0));
        r.Inflate(size / 2, size / 2);
        switch (type)
        {
            case PointRenderingType.Round:
                this._Graphics.DrawEllipse(r, color, 1);
                break;
            case PointRenderingType.RoundFilled:
                this._Graphics.FillEllipse(r, color);
                break;
            case PointRenderingType.SquareFilled:
                this._Graphics.FillRectangle(r, color);
                break;
        }
    }

    /// <summary>
    /// Dessine une ellipse dont le rectangle englobant est défini par <c>rect</c>
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="color"></param>
    /// <param name="penSize"></param>
    public void DrawEllipse(BoundingRectangle rect, GenColor color, float penSize)
    {
        var p1 = _Projection.ToScreen(new Point2DF(rect.Left, rect.Top));
        var p2 = _Projection.ToScreen(new Point2DF(rect.Right, rect.Bottom));
        // The width and height come straight from the projected corners, so a projection that
        // flips Y can make the height negative.
        float width = p2.X - p1.X;
        float height = p2.Y - p1.Y;
        Rectangle2DF r = new Rectangle2DF(p1.X, p1.Y, width, height);
        this.Graphics.DrawEllipse(r, color, penSize);
    }

    /// <summary>
    /// Dessine les points compris dans <paramref name="points"/> à l'écran dans la couleur <paramref name="color"/>
    /// </summary>
    /// <param name="points">Collection de points à dessiner</param>
    /// <param name="width">Taille du trait pour les lignes</param>
    /// <param name="color">Couleur du trait pour les lignes</param>
    public void DrawLines(ICollection<BasicGraphPoint> points, float width, GenColor color)
    {
        // Fewer than two points cannot form a line, so nothing is drawn.
        if (points == null || points.Count <= 1)
            return;
        Point2DF[] pts = ProjectPoints(points);
        _Graphics.DrawLines(pts, color, width);
    }

    /// <summary>
    /// Dessine le texte <paramref name="text"/> à l'écran en la position de <paramref name="pt"/>
    /// </summary>
    public void DrawString(BasicGraphPoint pt, string text)
    {
        _Graphics.DrawText(text, "Arial", 8, GenColor.Black, this.Projection.ToScreen(pt), false, GenStringAlignment.Near, GenStringAlignment.Far);
    }

    /// <summary>
    /// Dessine le texte <paramref name="text"/> à l'écran en la position de <paramref name="pt"/> et l'aligne selon <paramref name="horizAlign"/> horizontalement et <paramref name="vertAlign"/> verticalement.
    /// </summary>
    public void DrawString(BasicGraphPoint pt, string text, GenStringAlignment horizAlign, GenStringAlignment vertAlign)
    {
        _Graphics.DrawText(text, "Arial", 8, GenColor.Black, this.Projection.ToScreen(pt), false, horizAlign, vertAlign);
    }

    /// <summary>
    /// Dessine les points compris dans <paramref name="points"/> à l'écran dans la couleur <paramref name="color"/>
    /// </summary>
    /// <param name="points">Collection de points à dessiner</param>
    /// <param name="pointSize"></param>
    /// <param name="color">Couleur du trait et des points</param>
    /// <param name="step">Dessine un point tous les <c>step</c> points, et une ligne entre chaque point</param>
    public void DrawPoints(ICollection<BasicGraphPoint> points, float pointSize, GenColor color, int step)
    {
        Point2DF[] pts = ProjectPoints(points);
        float shiftPoint = pointSize / 2;
        // The step value must be at least 1; with 0 the loop never advances. The connecting line
        // still passes through every point.
        for (int i = 0; i < pts.Length; i += step)
        {
            var pt = pts[i];
            _Graphics.DrawEllipse(new Rectangle2DF(pt.X - shiftPoint, pt.Y - shiftPoint, pointSize, pointSize), color, 1);
        }
        _Graphics.DrawLines(pts, color, 1);
    }

    /// <summary>
    /// Remplit l'aire en dessous des points <paramref name="points"/> jusqu'à l'axe des abscisses avec la couleur <paramref name="color"/>.
    /// </summary>
    public void FillBar(ICollection<BasicGraphPoint> points, GenColor color)
    {
        Point2DF[] src = ProjectPoints(points);
        // Two extra vertices drop down from the last point and the first point to the client
        // bottom, closing the area under the curve. At least one point is needed, otherwise
        // src[src.Length - 1] is out of range.
        Point2DF[] pts = new Point2DF[src.Length + 2];
        src.CopyTo(pts, 0);

        pts[src.Length] = new Point2DF(src[src.Length - 1].X, this._Projection.ClientRectangle.Bottom);
        pts[src.Length + 1] = new Point2DF(src[0].X, this._Projection.ClientRectangle.Bottom);
        _Graphics.FillPolygon(pts, color, GenGraphics.FillType.Windings);
    }

    /// <summary>
    /// Remplit l'aire en dessous des points <paramref name="points"/> jusqu'à l'axe des abscisses avec un dégradé de couleurs.
    /// </summary>
    /// <param name="points">Point de départ et d'arrivée du dégradé, les couleurs sont définies en fonction de leurs valeurs en y</param>
    /// <param name="yTop">Ordonnée de la liste de points considérée comme la plus haute</param>
    /// <param name="yBottom">Ordonnée de la liste de points considérée comme la plus basse</param>
    /// <param name="color">Couleur en haut</param>
    /// <param name="color2">Couleur en bas</param>
    public void FillGradientBar(ICollection<BasicGraphPoint> points, int yTop, int yBottom, GenColor color, GenColor color2)
    {
        Point2DF[] src = ProjectPoints(points);
        Point2DF[] pts = new Point2DF[src.Length + 2];
        src.CopyTo(pts, 0);

        pts[src.Length] = new Point2DF(src[src.Length - 1].X, this._Projection.ClientRectangle.Bottom);
        pts[src.Length + 1] = new Point2DF(src[0].X, this._Projection.ClientRectangle.Bottom);

        // The gradient runs vertically from yTop to yBottom in screen pixels; x is fixed at 0.
        _Graphics.FillGradientPolygon(pts, new Point2D(0, yTop), color, new Point2D(0, yBottom), color2);
    }

    /// <summary>
    /// Remplit l'aire en dessous des points <paramref name="points"/> jusqu'à l'axe des abscisses en utilisant le bitmap <paramref name="bmp"/> comme texture.
    /// </summary>
    /// <param name="points">Liste de points</param>
    /// <param name="yTop">Ordonnée considérée comme la plus haute dans la liste de <paramref name="points"/> pour faire correspondre une position en Y dans la texture.</param>
    /// <param name="yBottom">Ordonnée considérée comme la plus basse dans la liste de <paramref name="points"/> pour faire correspondre une position en Y dans la texture.</param>
    /// <param name="bmp">Une texture horizontale</param>
    public void FillGradientBar(ICollection<BasicGraphPoint> points, int yTop, int yBottom, GenBitmap bmp)
    {
        Point2DF[] src = ProjectPoints(points);
        Point2DF[] pts = new Point2DF[src.Length + 2];
        src.CopyTo(pts, 0);

        pts[src.Length] = new Point2DF(src[src.Length - 1].X, this._Projection.ClientRectangle.Bottom);
        pts[src.Length + 1] = new Point2DF(src[0].X, this._Projection.ClientRectangle.Bottom);

        _Graphics.FillPolygon(pts, bmp);
    }

    #region Lignes comparatives

    /// <summary>
    /// Dessine une ligne de <paramref name="pt1"/> à <paramref name="pt2"/>, de la largeur <paramref name="width"/> dans la couleur <paramref name="color"/>.
    /// </summary>
    public void DrawLine(BasicGraphPoint pt1, BasicGraphPoint pt2, float width, GenColor color)
    {
        List<BasicGraphPoint> points = new List<BasicGraphPoint>();
        points.Add(pt1);
        points.Add(pt2);
        this.DrawLines(points, width, color);
    }

    /// <summary>
    /// Dessine une ligne verticale de couleur <paramref name="color"/>, de largeur <paramref name="width"/> en la position horizontale <paramref name="x"/>.
    /// </summary>
    public void DrawVerticalLine(float x, float width, GenColor color)
    {
        float screenX = _Projection.ToScreen(new Point2DF(x, 0)).X;
        // The line spans the whole client height, from screen y 0 to Bottom.
        Graphics.DrawLine(new Point2DF(screenX, 0), new Point2DF(screenX, _Projection.ClientRectangle.Bottom), color, width);
    }
    #endregion

    #region Rendu basique protected
    /// <summary>
    /// Retourne un tableau contenant les positions des <paramref name="points"/> en coordonnées écran.
    /// </summary>
    protected Point2DF[] ProjectPoints(ICollection<BasicGraphPoint> points)
    {
        var pts = new Point2DF[points.Count];
        int index = 0;
        foreach (var pt in points)
            pts[index++] = _Projection.ToScreen(pt);
        return pts;
    }

    /// <summary>
    /// Dessine le point <paramref name="pt"/> à l'écran de couleur <paramref name="color"/>, selon l'état de sélection <paramref name="selected"/> et de survol <paramref name="hovered"/> sur l'écran en fonction de <c>this.PointDrawSize</c>.
    /// </summary>
    protected void DrawPoint(BasicGraphPoint pt, GenColor color, bool selected, bool hovered)
    {
        var position = _Projection.ToScreen(pt);
        var r = new Rectangle2DF(position, new Size2DF(0, 0));
        r.Inflate(_PointDrawSize / 2f, _PointDrawSize / 2f);
        if (hovered)
        {
            _Graphics.FillEllipse(r, color);
        }
        else
        {
            _Graphics.DrawEllipse(r, color, 1);
        }
        // A selected point gets a filled square on top of the circle or disc.
        if (selected)
            _Graphics.FillRectangle(r, color);
    }
    #endregion

    /// <summary>
    /// Arrondi la valeur <paramref name="value"/> à 2 chiffres après la virgule pour affichage à scientifique humain.
    /// </summary>
    protected static double RoundValue(double value)
    {
        return Math.Round(value, 2);
    }

    /// <summary>
    /// Dessine la ligne de base avec les options par défaut.
    /// </summary>
    public void DrawBaseline()
    {
        DrawBaseline(new BaseLineOptions());
    }

    /// <summary>
    /// Dessine la ligne de base de cet objet <see cref="Grapher"/> avec les options <paramref name="options"/>.
    /// </summary>
    public void DrawBaseline(BaseLineOptions options)
    {
        if (options == null)
            return;

        Rectangle2D r = _Projection.ClientRectangle;
        Point2DF origin = _Projection.ToScreen(new Point2DF(0, 0));

        Rectangle2DF coordinates = _Projection.ViewBounds;

        // The Y step is sized from the height (minPixelStep = Height / 50); it
        // is reused later for X.
        int minPixelStep = r.Height / 50;
        double[] values = new double[] { .01, .02, .05, .1, .2, .25, .5, 1, 2, 2.5, 5, 10, 20, 25, 50, 100, 200, 250, 500, 1000, 2000, 2500, 5000, 10000 };

        if (!options.YValuesColor.IsEmpty)
        {
            double yValue = 1;
            // The loop scans from the largest candidate step down and keeps the first one where
            // minPixelStep * step fits within the view span. If none fits, it ends on 0.01.
            for (int i = (values.Length - 1); i >= 0; i--)
            {
                yValue = values[i];
                if ((minPixelStep * yValue) <= coordinates.Height)
                    break;
            }

            // The start is snapped down to a multiple of the step. For negative values, % keeps
            // the sign, so -7 with a step of 5 gives -7 - (-2) = -5, which is above the view's
            // edge.
            double yCurVal = coordinates.Y - (coordinates.Y % (float)yValue);

            while (yCurVal <= coordinates.Y + coordinates.Height)
            {
                var p = this._Projection.ToScreen(new Point2DF(0, (float)yCurVal));

                string text = $"{RoundValue(yCurVal)}";

                if (options.YValuesOnTheRight)
                {
                    // This measurement right-aligns the label against the right border tick.
                    var size = _Graphics.MeasureString(text, "Arial", 8);
                    _Graphics.DrawLine(new Point2DF(r.Width, p.Y), new Point2DF(r.Width - options.Border, p.Y), options.YValuesColor, 1);
                    _Graphics.DrawText(text, "Arial", 8, options.YValuesColor
                        , new Point2DF(r.Width - options.Border - size.Width, p.Y), false, GenStringAlignment.Near, GenStringAlignment.Far);
                }
                else
                {
                    _Graphics.DrawLine(new Point2DF(0, p.Y), new Point2DF(options.Border, p.Y), options.YValuesColor, 1);
                    _Graphics.DrawText(text, "Arial", 8, options.YValuesColor
                        , new Point2DF(options.Border, p.Y), false, GenStringAlignment.Near, GenStringAlignment.Far);
                }

                _Graphics.DrawLine(new Point2DF(0, p.Y), new Point2DF(r.Width, p.Y), options.LinesColor, 1);

                // The value is truncated to 3 decimals before each increment to limit accumulated
                // float drift. For example, 0.30000004 becomes 0.3.
                yCurVal = Math.Truncate(yCurVal * 1000) / 1000.0; // arrondi mathématique de c sharp, dégeulasse
                yCurVal += yValue;
            }
        }

        if (!options.XValuesColor.IsEmpty)
        {
            double xValue = 1;
            minPixelStep = r.Width / 50;
            for (int i = (values.Length - 1); i >= 0; i--)
            {
                xValue = values[i];
                if ((minPixelStep * xValue) <= coordinates.Width)
                    break;
            }

            double xCurVal = coordinates.X - (coordinates.X % xValue);

            while (xCurVal <= coordinates.X + coordinates.Width)
            {
                // Only X is used from this projection; the Y passed in is a client pixel value and
                // is ignored for drawing.
                var p = this._Projection.ToScreen(new Point2DF((float)xCurVal, r.Bottom));

                _Graphics.DrawLine(new Point2DF(p.X, r.Bottom), new Point2DF(p.X, r.Bottom - options.Border), GenColor.Black, 1);
                string text = $"{RoundValue(xCurVal)}";
                _Graphics.DrawText(text, "Arial", 8, options.XValuesColor
                    , new Point2DF(p.X, r.Bottom - options.Border), false, GenStringAlignment.Near, GenStringAlignment.Far);

                _Graphics.DrawLine(new Point2DF(p.X, r.Top), new Point2DF(p.X, r.Bottom), options.LinesColor, 1);

                xCurVal = Math.Truncate(xCurVal * 1000) / 1000.0; // arrondi mathématique de c sharp, dégeulasse
                xCurVal += xValue;
            }
        }



        if (!options.RepereColor.IsEmpty)
        {
            // These draw the axes through the screen position of the value origin (0, 0), even
            // when it lies outside the client area.
            _Graphics.DrawLine(new Point2DF(0, origin.Y), new Point2DF(r.Right, origin.Y), options.RepereColor, 1);
            _Graphics.DrawLine(new Point2DF(origin.X, 0), new Point2DF(origin.X, r.Bottom), options.RepereColor, 1);
        }
    }

    /// <summary>
    /// Efface la zone graphique de ce <see cref="Grapher"/> en remplissant tout de la couleur <paramref name="color"/>.
    /// </summary>
    public void Clear(GenColor color)
    {
        _Graphics.Clear(color);
    }
}

/// <summary>
/// Représentation basique d'un point de type tracé, le mettant en relation entre l'espace écran et des valeurs d'un graphe à 2 dimensions.
/// </summary>
public class BasicGraphPoint : INotifyPropertyChanged
{
    protected Point2DF _Position;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Initialise une nouvelle instance de la classe <see cref="BasicGraphPoint"/> à la position écran (0 ; 0)
    /// </summary>
    public BasicGraphPoint()
    {

    }

    /// <summary>
    /// Initialise une nouvelle instance de la classe <see cref="BasicGraphPoint"/> à la position écran <paramref name="position"/>.
    /// </summary>
    /// <param name="position"></param>
    public BasicGraphPoint(Point2DF position)
    {
        this._Position = position;
    }

    /// <summary>
    /// Initialise une nouvelle instance de la classe <see cref="BasicGraphPoint"/> à la position écran (<paramref name="x"/> ; <paramref name="y"/>)
    /// </summary>
    public BasicGraphPoint(float x, float y)
    {
        this._Position = new Point2DF(x, y);
    }

    /// <summary>
    /// Obtient ou définit la valeur de la position en X de ce <see cref="BasicGraphPoint"/>.
    /// </summary>
    public float X
    {
        get { return this._Position.X; }
        set
        {
            // The event is raised only on a real change, and X and Y both report "Position".
            if (this._Position.X != value)
            {
                this._Position.X = value;
                OnPropChanged("Position");
            }
        }
    }

    /// <summary>
    /// Obtient ou définit la valeur de la position en Y de ce <see cref="BasicGraphPoint"/>.
    /// </summary>
    public float Y
    {
        get { return this._Position.Y; }
        set
        {
            if (this._Position.Y != value)
            {
                this._Position.Y = value;
                OnPropChanged("Position");
            }
        }
    }

    /// <summary>
    /// Obtient ou définit la valeur de la position de ce <see cref="BasicGraphPoint"/>.
    /// </summary>
    public Point2DF Position
    {
        get { return this._Position; }
        set
        {
            if (this._Position != value)
            {
                this._Position = value;
                OnPropChanged("Position");
            }
        }
    }

    /// <summary>
    /// Clone cette instances de <see cref="BasicGraphPoint"/>.
    /// </summary>
    /// <returns></returns>
    public virtual BasicGraphPoint Clone()
    {
        return new BasicGraphPoint(Position);
    }

    protected void OnPropChanged(string prop)
    {
        if (this.PropertyChanged != null)
            this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
    }
}

/// <summary>
/// Structure représentant un rectangle borné composé de 2 points nordouest (<c>Top</c> et <c>Left</c>) et sudest (<c>Bottom</c> et <c>Right</c>).
/// </summary>
public struct BoundingRectangle : IEquatable<BoundingRectangle>
{
    float _Left;
    float _Right;
    float _Top;
    float _Bottom;

    /// <summary>
    /// Initialise une nouvelle instance de <see cref="BoundingRectangle"/> avec les limites <paramref name="left"/>, <paramref name="top"/>, <paramref name="right"/> et <paramref name="bottom"/>.
    /// </summary>
    public BoundingRectangle(float left, float top, float right, float bottom)
    {
        _Left = left;
        _Right = right;
        _Top = top;
        _Bottom = bottom;
    }

    /// <summary>
    /// Obtient un rectangle "vide", dont toutes les valeurs sont à zéro.
    /// </summary>
    public static BoundingRectangle Empty => _Empty;

    /// <summary>
    /// Obtient la position à l'ouest de ce rectangle.
    /// </summary>
    public float Left
    {
        get { return _Left; }
        set { _Left = value; }
    }

    /// <summary>
    /// Obtient la position à l'est de ce rectangle.
    /// </summary>
    public float Right
    {
        get { return _Right; }
        set { _Right = value; }
    }

    /// <summary>
    /// Obtient la position au nord de ce rectangle.
    /// </summary>
    public float Top
    {
        get { return _Top; }
        set { _Top = value; }
    }

    /// <summary>
    /// Obtient la position au sud de ce rectangle.
    /// </summary>
    public float Bottom
    {
        get { return _Bottom; }
        set { _Bottom = value; }
    }

    /// <summary>
    /// Obtient la hauteur de ce rectangle.
    /// </summary>
    public float Height => Top - Bottom;
    /// <summary>
    /// Obtient la largeur de ce rectangle.
    /// </summary>
    public float Width => Right - Left;

    /// <summary>
    /// Etend les limites de ce <see cref="BoundingRectangle"/> de <paramref name="x"/> dans les deux sens en x et de <paramref name="y"/> dans les deux sens en y.
    /// </summary>
    public void Inflate(float x, float y)
    {
        _Left -= x;
        _Right += x;
        // Top grows and Bottom shrinks, which matches the Y-up convention where Top is greater
        // than Bottom.
        _Top += y;
        _Bottom -= y;
    }

    /// <summary>
    /// Détermine si les valeurs de ce <see cref="BoundingRectangle"/> sont identiques à ceux de <paramref name="other"/>.
    /// </summary>
    public bool Equals(BoundingRectangle other)
    {
        if (Left != other.Left)
            return false;
        if (Right != other.Right)
            return false;
        if (Top != other.Top)
            return false;
        if (Bottom != other.Bottom)
            return false;

        return true;
    }

    private static BoundingRectangle _Empty = new BoundingRectangle(0, 0, 0, 0);

}

/// <summary>
/// Structure représentant une valeur minimale et maximale pour un graphique.
/// </summary>
public struct GrapherMinMax : IEquatable<GrapherMinMax>
{
    float _Min;
    float _Max;

    /// <summary>
    /// Initialise une nouvelle instance de <see cref="GrapherMinMax"/> avec les valeurs <paramref name="min"/> comme valeur minimale, et <paramref name="max"/> comme valeur maximale.
    /// </summary>
    public GrapherMinMax(float min, float max)
    {
        _Min = min;
        _Max = max;
    }

    /// <summary>
    /// Obtient la valeur minimale de ce <see cref="GrapherMinMax"/>.
    /// </summary>
    public float Min => _Min;
    /// <summary>
    /// Obtient la valeur maximale de ce <see cref="GrapherMinMax"/>.
    /// </summary>
    public float Max => _Max;
    /// <summary>
    /// Obtient la différence entre la valeur maximale et minimale de ce <see cref="GrapherMinMax"/>.
    /// </summary>
    public float Size => _Max - _Min;
    /// <summary>
    /// Obtient le centre entre la valeur maximale et minimale de ce <see cref="GrapherMinMax"/>.
    /// </summary>
    public float Center => (_Max + _Min) / 2;

    /// <summary>
    /// Détermine si les valeurs de ce <see cref="GrapherMinMax"/> sont identiques à ceux de <paramref name="other"/>.
    /// </summary>
    public bool Equals(GrapherMinMax other)
    {
        if (_Min != other._Min)
            return false;
        if (_Max != other._Max)
            return false;

        return true;
    }
}

/// <summary>
/// Représentation d'un point de tracé, faisant intervenir la valeur <see cref="BasicGraphPoint.Position"/> et une propriété du type <typeparamref name="T"/>.
/// </summary>
/// <typeparam name="T"></typeparam>
public class GrapherPoint<T> : BasicGraphPoint
{
    T _Data;

    /// <summary>
    /// Obtient ou définit la valeur de la donnée de cette instance de <see cref="GrapherPoint{T}"/>.
    /// </summary>
    public T Data
    {
        get { return _Data; }
        set
        {
            // Unlike Position, Data raises PropertyChanged on every assignment, even when the
            // value is the same.
            _Data = value;
            OnPropChanged("Data");
        }
    }

    /// <summary>
    /// Initialise une nouvelle instance de <see cref="GrapherPoint{T}"/> à la position (0 ; 0) et avec la valeur par défaut de <typeparamref name="T"/>.
    /// </summary>
    public GrapherPoint()
    {
        _Position = new Point2DF(0, 0);
        _Data = default(T);
    }

    /// <summary>
    /// Initialise une nouvelle instance de <see cref="GrapherPoint{T}"/> à la position <paramref name="position"/> et avec la valeur de <paramref name="data"/>.
    /// </summary>
    public GrapherPoint(Point2DF position, T data)
    {
        _Position = position;
        _Data = data;
    }

    /// <summary>
    /// Initialise une nouvelle instance de <see cref="GrapherPoint{T}"/> à la position <paramref name="position"/> et avec la valeur par défaut de <typeparamref name="T"/>.
    /// </summary>
    public GrapherPoint(Point2DF position)
    {
        _Position = position;
        _Data = default(T);
    }

    /// <summary>
    /// Clone cette instance de <see cref="BasicGraphPoint"/>.
    /// </summary>
    /// <returns></returns>
    public override BasicGraphPoint Clone()
    {
        return new GrapherPoint<T>(_Position, _Data);
    }
}

/// <summary>
/// Collection de points dont la position X est ordonnée par ordre croissant.
/// </summary>
public class GrapherPoint2DFunction : GrapherPolyline
{
    bool _Clamp;
    bool _Sorting;

    /// <summary>
    /// Initialise une nouvelle instance de <see cref="GrapherPoint2DFunction"/>.
    /// </summary>
    public GrapherPoint2DFunction()
    {
        ListChanged += new ListChangedEventHandler(GraphPoint2DFunction_ListChanged);
        AddingNew += new AddingNewEventHandler(GraphPoint2DFunction_AddingNew);
    }

    private void GraphPoint2DFunction_AddingNew(object sender, AddingNewEventArgs e)
    {
        Sort();
    }

    private void GraphPoint2DFunction_ListChanged(object sender, ListChangedEventArgs e)
    {
        Sort();
    }

    /// <summary>
    /// Obtient ou définit une valeur indiquant si cette instance de <see cref="GrapherPoint2DFunction"/> est clampée.
    /// </summary>
    public bool Clamp { get => _Clamp; set => _Clamp = value; }

    /// <summary>
    /// Trie les valeurs de cette instance de <see cref="GrapherPoint2DFunction"/>.
    /// </summary>
    private void Sort()
    {
        // Swapping items through the indexer raises ListChanged again; the flag stops Sort from
        // re-entering itself.
        if (_Sorting)
            return;
        _Sorting = true;
        bool stop = true;
        // This is a bubble sort by X that repeats passes until none swaps. It is stable, so points
        // with equal X keep their order.
        do
        {
            stop = true;
            for (int i = 0; i < Count - 1; i++)
            {
                if (this[i].X > this[i + 1].X)
                {
                    BasicGraphPoint old = this[i];
                    this[i] = this[i + 1];
                    this[i + 1] = old;
                    stop = false;
                }
            }
        }
        while (!stop);
        _Sorting = false;
    }

    /// <summary>
    /// Obtient le y du point à l'emplacement x donné par le tracé de cette instance de <see cref="GrapherPoint2DFunction"/>.
    /// </summary>
    public BasicGraphPoint Get(float x)
    {
        if (Count == 0)
            return null;

        // An exact match on the first X returns the stored point itself rather than a new one.
        if (x == this[0].X)
            return this[0];

        int index = -1;
        int i = 0;
        foreach (BasicGraphPoint pt in this)
        {
            // The first point at or after x is found; this relies on the list staying sorted by X.
            if (pt.X >= x)
            {
                index = i;
                break;
            }
            i++;
        }

        // If x is past the last point, the result is the last point when clamped, otherwise null.
        if (index == -1)
        {
            if (Clamp)
                return this[this.Count - 1];
            else
                return null;
        }

        // If x is before the first point, the result is the first point when clamped, otherwise
        // null.
        if (index == 0)
        {
            if (Clamp)
                return this[0];
            else
                return null;
        }

        var x1 = this[index - 1].X;
        var x2 = this[index].X;
        // This is linear interpolation between neighbours. With x1 = 2, x2 = 4 and x = 3, p is
        // 0.5. If x2 equals x1, p can be NaN, and the range checks do not catch it.
        float p = (x - x1) / (x2 - x1);

        if (p > 1)
            throw new Exception();
        if (p < 0)
            throw new Exception();

        float y1 = this[index - 1].Y;
        float y2 = this[index].Y;
        float newY = y1 + p * (y2 - y1);

        return new BasicGraphPoint(x, newY);
    }

    /// <summary>
    /// Obtient le x du point à l'emplacement y donné par le tracé de cette instance de <see cref="GrapherPoint2DFunction"/>.
    /// </summary>
    public BasicGraphPoint GetX(float y)
    {
        if (Count == 0)
            return null;

        if (y == this[0].Y)
            return this[0];

        int index = -1;
        int i = 0;
        // The same search is done on Y, so the result is meaningful only when Y rises along the
        // list, since the list is sorted only by X.
        foreach (BasicGraphPoint pt in this)
        {
            if (pt.Y >= y)
            {
                index = i;
                break;
            }
            i++;
        }

        if (index == -1)
        {
            if (Clamp)
                return this[this.Count - 1];
            else
                return null;
        }

        if (index == 0)
        {
            if (Clamp)
                return this[0];
            else
                return null;
        }

        var y1 = this[index - 1].Y;
        var y2 = this[index].Y;
        float p = (y - y1) / (y2 - y1);

        if (p > 1)
            throw new Exception();
        if (p < 0)
            throw new Exception();

        float x1 = this[index - 1].X;
        float x2 = this[index].X;
        float newX = x1 + p * (x2 - x1);

        return new BasicGraphPoint(newX, y);
    }


    /// <summary>
    /// Obtient le y du point à l'emplacement x donné par le tracé de cette instance de <see cref="GrapherPoint2DFunction"/>.
    /// Il n'y a pas de limites dans les valeurs généré, ainsi le premier point xmin est étendu indéfiniment à sa propre ordonnée, de même pour le dernier point xmax. Ne retourne null que si la collection est vide.
    /// </summary>
    public BasicGraphPoint GetNoLimit(float x)
    {
        if (Count == 0)
            return null;

        // Outside the X range, the nearest end's Y is extended flat; inside, the call goes to Get.
        if (x <= this[0].X)
            return new BasicGraphPoint(x, this[0].Y);
        if (x >= this[Count - 1].X)
            return new BasicGraphPoint(x, this[Count - 1].Y);
        else
            return this.Get(x);
    }
}

/// <summary>
/// Collection de points.
/// </summary>
public class GrapherPolyline : BindingList<BasicGraphPoint>
{
    /// <summary>
    /// Décale toutes les valeurs des positions de tous les points de <paramref name="shift"/>.
    /// </summary>
    public void Shift(BasicGraphPoint shift)
    {
        foreach (BasicGraphPoint pt in new List<BasicGraphPoint>(this))
        {
            // Each point raises its own PropertyChanged when it changes.
            pt.X += shift.X;
            pt.Y += shift.Y;
        }
    }

    /// <summary>
    /// Obtient le rectangle englobant de cette instance de <see cref="GrapherPolyline"/>.
    /// </summary>
    public BoundingRectangle Bounds
    {
        get
        {
            if (Count == 0)
                return new BoundingRectangle(-10, -10, 10, 10);

            if (Count == 1)
            {
                var r = new BoundingRectangle(this[0].Position.X, this[0].Position.Y
                    , this[0].Position.X, this[0].Position.Y);
                // A single point is given a 40-unit box centred on it, so the width and height are
                // not zero.
                r.Inflate(20, 20);
                return r;
            }

            bool first = true;
            float maxY = 0, minY = 0, maxX = 0, minX = 0;
            foreach (BasicGraphPoint p in this)
            {
                if (first)
                {
                    minY = p.Y;
                    maxY = p.Y;
                    minX = p.X;
                    maxX = p.X;
                }
                else
                {
                    if (p.Y > maxY)
                        maxY = p.Y;
                    if (p.Y < minY)
                        minY = p.Y;
                    if (p.X > maxX)
                        maxX = p.X;
                    if (p.X < minX)
                        minX = p.X;
                }
                first = false;
            }

            // maxY is passed as Top, so Height comes out as maxY minus minY, which is not
            // negative.
            return new BoundingRectangle(minX, maxY, maxX, minY);
        }
    }
    /// <summary>
    /// Retourne une liste des index de points qui sont des maximums locaux d'ordre <paramref name="order"/> en considérant les ordonnées des points.
    /// </summary>
    public List<int> GetLocalMaximums(int order)
    {
        if (order < 1)
            throw new Exception();

        List<int> indexes = new List<int>();

        for (int i = 0; i < Count; i++)
        {
            float valueScanned = this[i].Y;
            bool found = false;

            // The neighbourhood covers order points on each side, clipped at the ends. A point is
            // a peak when no neighbour is strictly higher.
            for (int j = i - order; j <= (i + order); j++)
            {
                if (j == i)
                    continue;
                if (j < 0)
                    continue; // bord gauche
                if (j >= Count)
                    continue; // bord droite

                if(this[j].Y > valueScanned)
                {
                    // localement une valeur est plus haute, on ignore cette valeur
                    found = true;
                }
            }

            if (!found)
            {
                // si le voisinage vient pas de gauche mais que la valeur de   gauche est égale à la valeur courante
                if (i == 0)
                {
                    // bord gauche
                    indexes.Add(i);

                }
                else if (this[i - 1].Y != this[i].Y)
                {
                    indexes.Add(i);
                }
            }

        }

        return indexes;
    }

    /// <summary>
    /// Retourne une liste des index de points qui sont des minimums locaux d'ordre <paramref name="order"/> en considérant les ordonnées des points.
    /// </summary>
    public List<int> GetLocalMinimums(int order)
    {
        if (order < 1)
            throw new Exception();

        List<int> indexes = new List<int>();

        for (int i = 0; i < Count; i++)
        {
            float valueScanned = this[i].Y;
            bool found = false;

            for (int j = i - order; j <= (i + order); j++)
            {
                if (j == i)
                    continue;
                if (j < 0)
                    continue; // bord gauche
                if (j >= Count)
                    continue; // bord droite

                // This is symmetric with the maximum search: a point is kept when no neighbour in
                // the window is strictly lower.
                if (this[j].Y < valueScanned)
                {
                    // localement une valeur est plus basse, on ignore cette valeur
                    found = true;
                }
            }

            if (!found)
            {
                // si le voisinage vient pas de gauche mais que la valeur de   gauche est égale à la valeur courante
                if (i == 0)
                {
                    // bord gauche
                    indexes.Add(i);

                }
                else if (this[i - 1].Y != this[i].Y)
                {
                    indexes.Add(i);
                }
            }

        }

        return indexes;
    }
}
