/*
 * Works on the unit of work's shared connection: two list inserts whose options default to 1, plus
 * a configuration listing.
 */
using Net7.Models;

namespace Net7.Repository.Interfaces;

public interface IValesLiberadosRepository
{
    Task<ResultadoDto> Insert(List<ValesLiberadosOnlineDto> pEntidad, int pOpciones = 1);
    Task<ResultadoDto> InsertProd(List<ValesLiberadosProductoOnlineDto> pEntidad, int pOpciones = 1);
    Task<IEnumerable<ConfigDto>> ListarConfig();
}
