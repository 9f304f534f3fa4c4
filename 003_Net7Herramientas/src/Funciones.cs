/*
 * Turns an optional date into compact or ISO-style strings, using the current local time when none
 * is given, and formats decimals to two places.
 */
namespace Net7.Herramientas
{
    public class Funciones
    {
        public static string FechaToStringIso(DateTime? pFecha)
        {
            DateTime xFecha = DateTime.Now;
            // A null date falls back to DateTime.Now, the local time, so two calls without a date
            // can give different results.
            if (pFecha != null)
                xFecha = (DateTime)pFecha;

            return xFecha.ToString("yyyyMMdd");
        }

        public static string FechaToStringIso2(DateTime? pFecha)
        {
            DateTime xFecha = DateTime.Now;
            if (pFecha != null)
                xFecha = (DateTime)pFecha;

            return xFecha.ToString("yyyy-MM-dd");
        }

        public static string FechaToStringIso3(DateTime? pFecha)
        {
            DateTime xFecha = DateTime.Now;
            if (pFecha != null)
                xFecha = (DateTime)pFecha;

            return xFecha.ToString("yyyy-MM-ddTHH:mm:ss.fff");
        }

        public static string FechaToStringIso4(DateTime? pFecha)
        {
            DateTime xFecha = DateTime.Now;
            if (pFecha != null)
                xFecha = (DateTime)pFecha;

            return xFecha.ToString("yyyyMMddHHmmss");
        }

        public static string Formato2Decimales(Decimal pNumero)
        {
            // Midpoints go away from zero, so 2.345 gives 2.35 and -2.345 gives -2.35.
            Decimal xNumero = Math.Round(pNumero, 2, MidpointRounding.AwayFromZero);
            // The rightmost '0' after the point keeps two decimals, so 3 prints as "3.00"; the
            // separator follows the current culture.
            return xNumero.ToString("0.#0");
        }
    }
}
