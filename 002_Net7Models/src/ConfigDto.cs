/*
 * Groups three required strings, Variable, Tipo and Valor, which every object initializer must
 * set.
 */
namespace Net7.Models;

public class ConfigDto
{
    public required string Variable { get; set; }
    public required string Tipo { get; set; }
    public required string Valor { get; set; }
}
