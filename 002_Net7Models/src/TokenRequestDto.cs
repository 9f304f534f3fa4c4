/*
 * Pairs IdEmpresa with LlaveAutorizacion; object initializers must set both required strings.
 */
namespace Net7.Models;

public class TokenRequestDto
{
    public required string IdEmpresa { get; set; }

    public required string LlaveAutorizacion { get; set; }
}
