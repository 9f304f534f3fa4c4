/*
 * Authorized POST endpoints that take a list of vouchers or product vouchers from the body and an
 * optional idRegion from the query string. Each stores the region on the service, then passes the
 * list to it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Net7.Models;
using Net7.Services.Interfaces;

namespace Net7.WebApi.Controllers
{
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class ValesLiberadosController : ControllerBase
    {
        private readonly IValesLiberadosServices _valesLiberadosServices;

        public ValesLiberadosController(IValesLiberadosServices valesLiberadosServices)
        {
            _valesLiberadosServices = valesLiberadosServices;
        }

        [HttpPost("Insert")]
        public async Task<ResultadoDto> Insert(List<ValesLiberadosOnlineDto> pEntity, string? idRegion)
        {
            // This is set first because the service reads the region from this property; the
            // service is scoped per request, so the value does not reach other requests.
            _valesLiberadosServices.IdRegion = idRegion!;
            return await _valesLiberadosServices.Insert(pEntity);
        }

        [HttpPost("InsertProd")]
        public async Task<ResultadoDto> InsertProd(List<ValesLiberadosProductoOnlineDto> pEntity, string? idRegion)
        {
            _valesLiberadosServices.IdRegion = idRegion!;
            return await _valesLiberadosServices.InsertProd(pEntity);
        }
    }
}
