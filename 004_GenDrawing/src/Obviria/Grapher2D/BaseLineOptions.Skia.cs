using GenDrawing;

namespace Obviria.Grapher2D;

/// <summary>
/// Options de dessin de la ligne de base.
/// </summary>
public class BaseLineOptions
{
    /// <summary>
    /// This is the minimum screen spacing between two successive Y-axis values.
    /// </summary>
    private int _EspacePixelsEntreValeursOrdonnee = 40;
    private float _BigFontSize = 13;
    private float _SmallFontSize = 8;
    private GenColor _XValuesColor = GenColor.Black;
    private GenColor _YValuesColor = GenColor.Black;
    private float _Border = 5;
    private bool _YValuesOnTheRight;
    private bool _DayTextOnTop = true;
    /// <summary>
    /// The grid lines are drawn in black at alpha 50, which keeps them faint behind the data.
    /// </summary>
    private GenColor _LinesColor = GenColor.FromArgb(50, GenColor.Black);
    private GenColor _RepereColor = GenColor.Black;
    /// <summary>
    /// When true, small hour texts are drawn large if the day line refers to them.
    /// </summary>
    private bool _ValeursTailleHoule = true;
    /// <summary>
    /// When true, small texts are put in parentheses.
    /// </summary>
    private bool _TicksHeures;

    /// <summary>
    /// Nombre de pixels écran minimum entre deux valeurs successives de l'axe des ordonnées.
    /// </summary>
    public int EspacePixelsEntreValeursOrdonnee { get => _EspacePixelsEntreValeursOrdonnee; set => _EspacePixelsEntreValeursOrdonnee = value; }
    /// <summary>
    /// Taille de la police pour les grands textes.
    /// </summary>
    public float BigFontSize { get => _BigFontSize; set => _BigFontSize = value; }
    /// <summary>
    /// Taille de la police pour les petits textes.
    /// </summary>
    public float SmallFontSize { get => _SmallFontSize; set => _SmallFontSize = value; }
    /// <summary>
    /// Couleur des textes pour les valeurs de l'axe des abscisses.
    /// </summary>
    public GenColor XValuesColor { get => _XValuesColor; set => _XValuesColor = value; }
    /// <summary>
    /// Couleur des textes pour les valeurs de l'axe des ordonnées.
    /// </summary>
    public GenColor YValuesColor { get => _YValuesColor; set => _YValuesColor = value; }
    /// <summary>
    /// Les valeurs de l'axe des ordonnées seront-elles affiché sur le bord gauche ou bord droit de l'écran?
    /// </summary>
    public bool YValuesOnTheRight { get => _YValuesOnTheRight; set => _YValuesOnTheRight = value; }
    /// <summary>
    /// Espace en pixels à laisser libre sur les bord gauche, bord droit, bord haut, bord bas de l'écran.
    /// </summary>
    public float Border { get => _Border; set => _Border = value; }
    /// <summary>
    /// Les textes sous l'axe des abscisses seront-ils en haut ?
    /// </summary>
    public bool DayTextOnTop { get => _DayTextOnTop; set => _DayTextOnTop = value; }
    /// <summary>
    /// La couleurs des lignes horizontales et verticales de la grille de base pour les unités de x et y
    /// </summary>
    public GenColor LinesColor { get => _LinesColor; set => _LinesColor = value; }
    /// <summary>
    /// Couleur des lignes pour les valeurs 0 en x et en y.
    /// </summary>
    public GenColor RepereColor { get => _RepereColor; set => _RepereColor = value; }
    /// <summary>
    /// Les petits textes pour les heures seront-ils de grandes tailles si la ligne du jour y fait référence?
    /// </summary>
    public bool ValeursTailleHoule { get => _ValeursTailleHoule; set => _ValeursTailleHoule = value; }
    /// <summary>
    /// Les petits textes seront-ils mis entre parenthèses?
    /// </summary>
    public bool TicksHeures { get => _TicksHeures; set => _TicksHeures = value; }
}
