namespace Obviria.BusinessObjects
{
    public enum Quality
    {
        /// <summary>
        /// Values are scores out of ten, so ordering and thresholds can use the numbers.
        /// </summary>
        Perfect = 10,
        VeryGood = 9,
        Good = 7,
        Bof = 5,
        Bad = 3,
        VeryBad = 1,
        Catastrophic = 0,
    };
    /// <summary>
    /// Permet de calculer la qualite d'une vague a une heure donnee, en fonction de plusieurs criteres
    /// </summary>
    public enum SuperWindOffShore
    {
        OffShore,           // Off shore
        SideShoreFaible,    // Lateral, wind may be conflictual
        SideShoreFort,      // Lateral wind too strong
        OnShoreFaible,      // On shore, but there is still a chance !
        OnShoreFort,        // On shore, will be bad of irrelevant
    };
    

    /// <summary>
    /// The hour ranges in the member notes overlap, so they can't be read as exact bounds.
    /// </summary>
    public enum PeriodOfDay
    {
        Night = 0,          // Between 0 and 6 am
        EarlyMorning,       // Between 5 am and 11 am     
        LateMorning,        // Between 11 am and 13pm
        Afternoon,          // Between 13 pm and 0 am
        Ego,                // Between 18 pm and 22 pm marche pas
    }

    /// <summary>
    /// A WW3 coverage zone to which correspond a Swan processing area
    /// </summary>
    public enum SwanZoneLevel
    {
        /// <summary>
        /// NotDefined is -1, so Km001 is 0 and indexes from Km001 to Last run from zero.
        /// </summary>
        NotDefined = -1,
        Km001,
        Km002,
        Km004,
        Km008,
        Km016,
        Km032,
        Km065,
        Km130,      // 44 kms 35'
        Km260,
        Km500,
        Km1000,
        /// <summary>
        /// Alias of the last real level, for loop bounds.
        /// </summary>
        Last = Km1000
    } 
}
