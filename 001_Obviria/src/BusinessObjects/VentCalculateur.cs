/*
 * Classifies a wind relative to the spot's stored offshore heading and scores it. Every method
 * starts from the cosine of the angle between the wind heading and _OffshoreWindHeading.
 * GetWindOffShore and GetWindSuperOffShore band that cosine. GetWindQuality combines the
 * GetWindOffShore band with the Beaufort force into a score from 0 to 1. GetWindColor buckets that
 * score, and WindColorToWindColor turns the bucket into a drawing colour.
 */
using ReefExplorer;
using System;
using Obviria.CoreUnits;
using GenDrawing;


namespace Obviria.BusinessObjects;

public class VentCalculateur {
    public enum WindColor {
        Yellow,
        Orange,
        Red,
        White,
        GreenAllGood
    }

    private Angle _OffshoreWindHeading;

    public VentCalculateur(Angle offshoreWindHeading) {
        _OffshoreWindHeading = offshoreWindHeading;

    }

    public WindOffShore GetWindOffShore(Angle windHeading) {

        // A cosine above 0.2 means the wind lies within about 78 degrees of the offshore heading,
        // and below -0.2 it points the other way. Example: offshore 90 and wind 180 give cos 90° =
        // 0, so the result is SideShore.
        double cl = Math.Cos((windHeading - _OffshoreWindHeading).AngleRad);

        float limit1 = 0.2f;
        float limit2 = -0.2f;

        if (cl < limit2)
        {
            return WindOffShore.OnShore;
        } else if (cl > limit1) {
            return WindOffShore.OffShore;
        } else {
            return WindOffShore.SideShore;
        }
    }

    public SuperWindOffShore GetWindSuperOffShore(Angle windHeading, WindSpeed windForce) {
        double cl = Math.Cos((windHeading - _OffshoreWindHeading).AngleRad);
        // These bands differ from GetWindOffShore: a cosine from 0 to 0.2 inclusive is side shore,
        // above 0.2 is offshore, and any negative cosine is onshore. A force under Beaufort 4
        // selects the Faible variants.
        if (cl <= 0.2 && cl >= -0.0) {
         

            if (windForce.Beaufort < 4.0) {
                return SuperWindOffShore.SideShoreFaible;
            }

            return SuperWindOffShore.SideShoreFort;
        }
        else if (cl > 0) {
            return SuperWindOffShore.OffShore;
        }
        else {
            if (windForce.Beaufort < 4.0) {
                return SuperWindOffShore.OnShoreFaible;
            }
            else {
                return SuperWindOffShore.OnShoreFort;
            }

        }



    }


    /// <summary>
    /// A score of 0.6 or more gives Yellow, 0.2 or less gives Red, and anything between gives
    /// Orange. White and GreenAllGood are never returned here. Example: offshore at force 2 scores
    /// 0.95, so the colour is Yellow.
    /// </summary>
    public WindColor GetWindColor(Angle windHeading, WindSpeed forceVent) {
        float windQ = GetWindQuality(windHeading, forceVent);
        WindColor wc;
        if (windQ >= 0.6f) {
            wc = WindColor.Yellow;
        } else if (windQ <= 0.2f) {
            wc = WindColor.Red;
        } else {
            wc = WindColor.Orange;
        }

        return wc;
    }

    /// <summary>
    /// Yellow is the only partly transparent colour, with alpha 178. Any value outside the switch
    /// falls back to Black.
    /// </summary>
    public static GenColor WindColorToWindColor(WindColor windColor) {
        switch (windColor) {
            case WindColor.Yellow: return GenColor.FromArgb(178, 254, 233, 50); //FFFEE932
            case WindColor.Orange: return GenColor.FromArgb(255, 255, 128, 38); // FFFF8026
            case WindColor.Red: return GenColor.FromArgb(255, 252, 27, 43); // FFFC1B2B
            case WindColor.White: return GenColor.FromArgb(255, 252, 252, 252); // FFFCFCFC
            case WindColor.GreenAllGood: return GenColor.Green;
        }

        return GenColor.Black;
    }

    /// <summary>
    /// Offshore scores highest: 1.0 above Beaufort 3 and 0.95 otherwise. Side shore falls from 0.8
    /// under force 2 to 0.2 at force 4 and up. Onshore falls from 0.7 at force 0 to 0.0 at force 4
    /// and up. Example: onshore at force 2 gives 0.5, which GetWindColor maps to Orange.
    /// </summary>
    public float GetWindQuality(Angle windHeading, WindSpeed forceVent) {
        int force = forceVent.Beaufort;
        WindOffShore wos = GetWindOffShore(windHeading);

        switch (wos) {
            case WindOffShore.SideShore: {
                    if (force < 2) {
                        return 0.8f;
                    }
                    else if (force < 3) {
                        return 0.6f;
                    }
                    else if (force < 4) {
                        return 0.4f;
                    }
                    else {
                        return 0.2f;
                    }
                }
            case WindOffShore.OffShore: {
                    if (force > 3) {
                        return 1.0f;
                    }
                    else {
                        return 0.95f;
                    }
                }
            case WindOffShore.OnShore: {
                    if (force < 1) {
                        return 0.7f;
                    } else if (force < 2) {
                        return 0.6f;
                    } else if (force < 3) {
                        return 0.5f;
                    } else if (force < 4) {
                        return 0.2f;
                    }
                    else {
                        return 0.0f;
                    }
                }
        }


        // Reached only for a WindOffShore value the switch does not handle.
        return 0.0f;
    }

}
