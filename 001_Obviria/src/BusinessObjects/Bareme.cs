/*
 * Holds the star thresholds for one wave size and turns a wind-quality score into a 0 to 3 star
 * note. Interpole builds an intermediate threshold set between two known wave sizes, and Multiply
 * scales a set in place.
 */
namespace Obviria.BusinessObjects
{
    internal struct Bareme
    {
        internal float TailleVague;
        internal float UneEtoile;
        internal float DeuxEtoiles;
        internal float TroisEtoiles;

        public Bareme(float tailleVague, float uneEtoile, float deuxEtoiles, float troisEtoiles)
        {
            this.TailleVague = tailleVague;
            this.UneEtoile = uneEtoile;
            this.DeuxEtoiles = deuxEtoiles;
            this.TroisEtoiles = troisEtoiles;
        }

        /// <summary>
        /// Linear blend where t is the position of tailleVague between the two sizes. For example,
        /// sizes 1 and 3 with tailleVague 2 give t = 0.5, so each threshold becomes the mean of the
        /// two. Equal sizes make the divisor zero, and sizes outside the pair extrapolate.
        /// </summary>
        public static Bareme Interpole(float tailleVague, Bareme bareme1, Bareme bareme2)
        {
            float t = (tailleVague - bareme1.TailleVague) / (bareme2.TailleVague - bareme1.TailleVague);
            float t2 = 1 - t;
            Bareme result = new Bareme(tailleVague, bareme1.UneEtoile * t2 + bareme2.UneEtoile * t, bareme1.DeuxEtoiles * t2 + bareme2.DeuxEtoiles * t, bareme1.TroisEtoiles * t2 + bareme2.TroisEtoiles * t);
            return result;
        }

        /// <summary>
        /// Thresholds are strict, so a score equal to a threshold gets the lower note.
        /// </summary>
        public int GetNote(float qualiteVent)
        {
            if (qualiteVent > TroisEtoiles) return 3;
            if (qualiteVent > DeuxEtoiles) return 2;
            if (qualiteVent > UneEtoile) return 1;
            return 0;
        }

        /// <summary>
        /// Continuous version of GetNote. With thresholds 10, 20 and 30, a score of 25 gives 2 +
        /// 5/10 = 2.5 and a score of 5 gives 0.5. Above the top threshold the raw excess is added
        /// unscaled, so 32 gives 5.
        /// </summary>
        public float GetNoteFloat(float qualiteVent)
        {
            if (qualiteVent > TroisEtoiles) return 3 + (qualiteVent - TroisEtoiles);
            if (qualiteVent > DeuxEtoiles)
            {
                float t = (qualiteVent - DeuxEtoiles) / (TroisEtoiles - DeuxEtoiles);
                return 2 + t;
            }

            if (qualiteVent > UneEtoile)
            {
                float t = (qualiteVent - UneEtoile) / (DeuxEtoiles - UneEtoile);
                return 1 + t;
            }

            else
            {
                float t = qualiteVent / UneEtoile;
                return 0 + t;
            }
        }

        /// <summary>
        /// Mutates the fields in place, so calling it on a struct copy, such as one read from a
        /// property, leaves the original unchanged.
        /// </summary>
        public void Multiply(float coef)
        {
            TailleVague *= coef;
            UneEtoile *= coef;
            DeuxEtoiles *= coef;
            TroisEtoiles *= coef;
        }
    }
}
