/*
 * Issues a token only after two checks pass: the decrypted company id in the request must equal
 * the configured WCoi value, and the authorization key must equal SettingDto.SIADCOSRLID. The
 * stored JWT key is then decrypted and passed, with the configured expiration, to
 * WebToken.BuildToken. Every outcome comes back as a ResultadoDto rather than an exception:
 * Success 0 with the token, -4 or -3 for the failed checks, and -2 for anything thrown.
 */
using Net7.Models;
using Net7.Services.Interfaces;
using Net7.Herramientas;
using Microsoft.Extensions.Configuration;

namespace Net7.Services
{
    public class TokenServices : ITokenServices
    {
        private readonly IConfiguration          _configuration;
        public SettingDto SettingDto { get; set; }

        public TokenServices(IConfiguration configuration, SettingDto settingDto)
        {
            _configuration = configuration;
            SettingDto = settingDto;
        }

        public ResultadoDto GenerarToken(TokenRequestDto requestDto)
        {
            try
            {
                var wcoi = _configuration["WCoi"];
                var siadcosrlid = SettingDto.SIADCOSRLID;
                var jwt = SettingDto.JWTKEY;
                // Convert.ToInt32 gives 0 when the setting is missing and throws on non-numeric
                // text, which the catch turns into Success -2.
                var exp = Convert.ToInt32(_configuration["TokenExpiracion"]);

                // The company id arrives encrypted, so it is decrypted before the comparison,
                // while the authorization key below is compared exactly as received.
                var wIdEmpresa = Seguridad.Decrypt(requestDto.IdEmpresa);
                if (wIdEmpresa != wcoi)
                    return new ResultadoDto
                    {
                        Data = "",
                        MensajeError = "El Id de empresa no es valido, por favor revise.",
                        Success = -4
                    };

                if (requestDto.LlaveAutorizacion != siadcosrlid)
                    return new ResultadoDto
                    {
                        Data = "",
                        MensajeError = "La llave de autorización no es valida, por favor revise.",
                        Success = -3
                    };

                // The key is decrypted only once both checks have passed.
                jwt = Seguridad.Decrypt(jwt);
                var tokenStr = WebToken.BuildToken(jwt, exp, "", "Ralretor Srl", "");

                return new ResultadoDto
                {
                    Data = tokenStr,
                    MensajeError = "",
                    Success = 0
                };
            }
            catch (Exception ex)
            {
                return new ResultadoDto
                {
                    Data = "",
                    MensajeError = ex.Message,
                    Success = -2
                };
            }
        }
    }
}
