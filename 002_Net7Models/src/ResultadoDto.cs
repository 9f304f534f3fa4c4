/*
 * Result envelope: an integer Success code plus required Data and MensajeError strings.
 */
namespace Net7.Models;

public class ResultadoDto
{
    public int Success { get; set; }
    public required string Data { get; set; }
    public required string MensajeError { get; set; }
}
