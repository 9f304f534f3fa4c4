/*
 * Checks that Seguridad encryption round-trips text, that its SHA-256 gives lowercase hex, and
 * that the Funciones date and two-decimal formatters give fixed strings.
 */
using System.Globalization;
using Net7.Herramientas;
using Xunit;

namespace Net7.Tests;

public class HerramientasTests
{
    [Fact]
    public void Seguridad_CifraDescifraYSha256()
    {
        // The "ñ" checks that non-ASCII text survives the round trip.
        Assert.Equal("Texto de prueba ñ", Seguridad.Decrypt(Seguridad.Encrypt("Texto de prueba ñ")));
        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Seguridad.GetSHA256("abc"));
        Assert.Equal("024bb90888ca89a15a19e9bdd8c712bfb070465fce1ef25e43c170ea44fc5e5f", Seguridad.GetSHA256("ñ"));
    }

    [Fact]
    public void Funciones_FormatosDeFechaYRedondeo()
    {
        // Invariant culture makes the expected decimal separator a dot on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The 89 ms must show as ".089" in the third ISO form.
        var fecha = new DateTime(2026, 3, 4, 5, 6, 7, 89);

        Assert.Equal("20260304", Funciones.FechaToStringIso(fecha));
        Assert.Equal("2026-03-04", Funciones.FechaToStringIso2(fecha));
        Assert.Equal("2026-03-04T05:06:07.089", Funciones.FechaToStringIso3(fecha));
        Assert.Equal("20260304050607", Funciones.FechaToStringIso4(fecha));
        // The midpoint 2.345 must give 2.35, and -2.345 must give -2.35, so halves round away from
        // zero rather than to even.
        Assert.Equal("2.35", Funciones.Formato2Decimales(2.345m));
        Assert.Equal("-2.35", Funciones.Formato2Decimales(-2.345m));
    }
}
