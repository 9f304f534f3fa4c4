/*
 * Pairs UsuarioId with Password; object initializers must set both required properties.
 */
namespace Net7.Models;

public class LoginUsuarioDto
{

    public required string UsuarioId { get; set; }


    public required string Password { get; set; }
}
