/*
 * Exposes POST api/Token without [Authorize], so a client that has no token can get one; the
 * request goes straight to the token service and its ResultadoDto is returned.
 */
using Microsoft.AspNetCore.Mvc;
using Net7.Models;
using Net7.Services.Interfaces;

namespace Net7.WebApi.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class TokenController : ControllerBase
    {
        private readonly ITokenServices _tokenServices;

        public TokenController(ITokenServices tokenServices)
        {
            _tokenServices = tokenServices;
        }

        [HttpPost]
        public ResultadoDto GenerarToken(TokenRequestDto pRequest)
        {
            return _tokenServices.GenerarToken(pRequest);
        }
    }
}
