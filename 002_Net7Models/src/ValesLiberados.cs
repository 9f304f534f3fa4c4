/*
 * Four record shapes for liberated vales. The two Respuesta classes carry the full row, including
 * CodValeQr and DatosEncriptados, while the two Online classes keep only the client, release, date
 * and quantity fields. Within each pair, one shape holds an integer Valor and the other holds a
 * CodProducto with a Cantidad.
 */
namespace Net7.Models;

public class RespuestaValesLiberadosDto
{
    public required string CodReferencia { get; set; }
    public int CodVale { get; set; }
    public required string CodCliente { get; set; }
    public int NumLiberado { get; set; }
    public int Valor { get; set; }
    /// <summary>
    /// CodValeQr is a long, unlike the int CodVale, so it can hold values beyond the Int32 range.
    /// </summary>
    public long CodValeQr { get; set; }
    public DateTime FechaInicio { get; set; }
    public DateTime FechaExpiracion { get; set; }
    public int FacturaRespaldo { get; set; }
    public string NombreCliente { get; set; }
    public string DatosEncriptados { get; set; }
    public int CantidadVales { get; set; }
}

/// <summary>
/// Product variant of the response: it has no required members, and CodProducto plus Cantidad take
/// the place of Valor.
/// </summary>
public class RespuestaValesLiberadosProdDto
{
    public string CodReferencia { get; set; }
    public int CodVale { get; set; }
    public string CodCliente { get; set; }
    public int NumLiberado { get; set; }
    public string CodProducto { get; set; }
    public DateTime FechaInicio { get; set; }
    public DateTime FechaExpiracion { get; set; }
    public long CodValeQr { get; set; }
    public int FacturaRespaldo { get; set; }
    public string NombreCliente { get; set; }
    public int Cantidad { get; set; }
    public int CantidadVales { get; set; }
    public string DatosEncriptados { get; set; }
}
public class ValesLiberadosOnlineDto
{
    public DateTime FechaInicio { get; set; }
    public string NombreCliente { get; set; }

    public string CodCliente { get; set; }

    public int NumLiberado { get; set; }

    public int Valor { get; set; }

    public int CantidadVales { get; set; }

    public int FacturaRespaldo { get; set; }
}

public class ValesLiberadosProductoOnlineDto
{
    public DateTime FechaInicio { get; set; }
    public DateTime FechaExpiracion { get; set; }
    public string NombreCliente { get; set; }

    public string CodCliente { get; set; }

    public int NumLiberado { get; set; }

    /// <summary>
    /// CodProducto is nullable here, although the full product record types it as a non-nullable
    /// string.
    /// </summary>
    public string? CodProducto { get; set; }

    public int Cantidad { get; set; }

    public int CantidadVales { get; set; }

    public int FacturaRespaldo { get; set; }
}
