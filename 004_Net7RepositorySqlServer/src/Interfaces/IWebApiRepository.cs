/*
 * Query and insert-update calls on the shared connection, with timeouts defaulting to 120.
 */
using Net7.Models;

namespace Net7.Repository.Interfaces;

public interface IWebApiRepository
{
    Task<ResultadoDto> Consultas(RequestDto pRequest, int pTimeOut = 120);
    Task<ResultadoDto> InsertUpdate(RequestDto pRequest, int pTimeOut = 120);
}
