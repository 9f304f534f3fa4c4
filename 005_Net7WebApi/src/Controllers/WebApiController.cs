/*
 * Three authorized POST endpoints that pass the body's RequestDto and the region and branch ids to
 * the web API service, and return its ResultadoDto unchanged. The ids are read from the query
 * string and stay -1 when omitted. Because of [ApiController], an invalid body is answered with
 * 400 before any method runs.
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
    public class WebApiController : ControllerBase
    {
        private readonly IWebApiServices _webApiServices;

        public WebApiController(IWebApiServices webApiServices)
        {
            _webApiServices = webApiServices;
        }

        [HttpPost("Consultas")]
        public async Task<ResultadoDto> Consultas(RequestDto pRequest, int pRegion = -1, int pSucursalId = -1)
        {
            return await _webApiServices.Consultas(pRequest, pRegion, pSucursalId);
        }

        [HttpPost("InsertUpdate")]
        public async Task<ResultadoDto> InsertUpdate(RequestDto pRequest, int pRegion = -1, int pSucursalId = -1)
        {
            return await _webApiServices.InsertUpdate(pRequest, pRegion, pSucursalId);
        }

        [HttpPost("Login")]
        public async Task<ResultadoDto> Login(RequestDto pRequest, int pRegion = -1, int pSucursalId = -1)
        {
            return await _webApiServices.Login(pRequest, pRegion, pSucursalId);
        }
    }
}
