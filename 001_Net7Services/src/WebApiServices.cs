/*
 * Runs generic requests through the WebApiRepository of a unit-of-work context. The constructor
 * reads WCoi and decrypts the SQL password once. Each call then opens a context with that
 * password, the region id and the branch id, and the ids default to -1 when omitted. InsertUpdate,
 * Consultas and Login catch every exception and return Data "Error Sistema", the exception message
 * and Success -2, so callers must check Success rather than catch.
 */
using Net7.Models;
using Net7.Services.Interfaces;
using Net7.Herramientas;
using Net7.UnitOfWork.Interfaces;
using Microsoft.Extensions.Configuration;

namespace Net7.Services
{
    public class WebApiServices : IWebApiServices, IBaseServices
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly IConfiguration          _configuration;
        public string NombreSpConsultas { get; set; }
        public string NombreSpInsertUpdate { get; set; }
        public int WCoi { get; set; }
        public SettingDto SettingDto { get; }
        private string           _PassSql;

        public WebApiServices(IUnitOfWork unitOfWork, IConfiguration configuration, SettingDto settingDto)
        {
            _unitOfWork = unitOfWork;
            _configuration = configuration;
            SettingDto = settingDto;
            // A missing WCoi gives 0, while non-numeric text throws here, so the service cannot be
            // constructed.
            WCoi = Convert.ToInt32(_configuration["WCoi"]);
            // Anything Decrypt throws surfaces from the constructor, outside the methods' catch
            // blocks.
            _PassSql = Seguridad.Decrypt(SettingDto.PASSWORDSQL);
        }

        public async Task<ResultadoDto> InsertUpdate(RequestDto pRequest, int pRegion = -1, int pSucursalId=-1)
        {
            try
            {
                // Each repository call receives 120. Awaiting inside the using block keeps the
                // context open until the call completes.
                using (var context = _unitOfWork.CrearCadenaConexion(_PassSql, pRegion, pSucursalId))
                {
                    switch (pRequest.Opcion)
                    {
                        case 1:
                            return await context.Repositories.WebApiRepository.InsertUpdate(pRequest, 120);
                        default:
                            return await context.Repositories.WebApiRepository.InsertUpdate(pRequest, 120);
                    }
                }
            }
            catch (Exception ex)
            {
                return new ResultadoDto
                {
                    Data = "Error Sistema",
                    MensajeError = ex.Message,
                    Success = -2
                };
            }
        }

        public async Task<ResultadoDto> Consultas(RequestDto pRequest, int pRegion = -1, int pSucursalId = -1)
        {
            try
            {
                using (var context = _unitOfWork.CrearCadenaConexion(_PassSql, pRegion, pSucursalId))
                {
                    switch (pRequest.Opcion)
                    {
                        default:
                            return await context.Repositories.WebApiRepository.Consultas(pRequest, 120);
                    }
                }
            }
            catch (Exception ex)
            {
                return new ResultadoDto
                {
                    Data = "Error Sistema",
                    MensajeError = ex.Message,
                    Success = -2
                };
            }
        }

        public async Task<ResultadoDto> Login(RequestDto pRequest, int pRegion = -1, int pSucursalId = -1)
        {
            try
            {
                using (var context = _unitOfWork.CrearCadenaConexion(_PassSql, pRegion, pSucursalId))
                {
                    // Login passes the request unchanged to the repository's Consultas call.
                    return await context.Repositories.WebApiRepository.Consultas(pRequest, 120);
                }
            }
            catch (Exception ex)
            {
                return new ResultadoDto
                {
                    Data = "Error Sistema",
                    MensajeError = ex.Message,
                    Success = -2
                };
            }
        }
    }
}
