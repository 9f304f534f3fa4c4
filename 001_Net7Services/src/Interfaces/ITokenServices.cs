/*
 * Contract the token endpoint calls to turn a request into a result.
 */
using Net7.Models;

namespace Net7.Services.Interfaces;

public interface ITokenServices
{
    ResultadoDto GenerarToken(TokenRequestDto requestDto);
}
