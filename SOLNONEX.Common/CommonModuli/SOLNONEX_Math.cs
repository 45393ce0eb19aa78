using System;

namespace SOLNONEX.CommonModuli
{
    public static class SOLNONEX_Math
    {
        /// <summary>
        /// Rounds an amount to the currency's cents, halves away from zero: 2.345 gives 2.35.
        /// </summary>
        public static decimal Approssimazione_Valuta(decimal Valore)
        {
            return Math.Round(Valore, 2, MidpointRounding.AwayFromZero);
        }
    }
}
