/*
 * Contract the ValesLiberados endpoints use; callers assign IdRegion before calling Insert or
 * InsertProd.
 */
using Net7.Models;

namespace Net7.Services.Interfaces;

public interface IValesLiberadosServices
{
    string IdRegion { get; set; }
    Task<ResultadoDto> Insert(List<ValesLiberadosOnlineDto> pEntity);
    Task<ResultadoDto> InsertProd(List<ValesLiberadosProductoOnlineDto> pEntity);
}
