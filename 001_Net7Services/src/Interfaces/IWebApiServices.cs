/*
 * Contract behind the WebApi endpoints; each call takes a request plus region and branch ids, both
 * defaulting to -1.
 */
using Net7.Models;

namespace Net7.Services.Interfaces;

public interface IWebApiServices
{
    Task<ResultadoDto> InsertUpdate(RequestDto pRequest, int pRegion = -1, int pSucursalId = -1);
    Task<ResultadoDto> Consultas(RequestDto pRequest, int pRegion = -1, int pSucursalId = -1);
    Task<ResultadoDto> Login(RequestDto pRequest, int pRegion = -1, int pSucursalId = -1);
}
