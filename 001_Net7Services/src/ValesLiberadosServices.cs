/*
 * Stores released vouchers and their product lines through ValesLiberadosRepository, reached from
 * a unit-of-work context opened for "00" and the current IdRegion. Callers must set IdRegion
 * before calling Insert or InsertProd, because both methods read _IdRegion when they create the
 * connection. A SqlException is logged and returned as a ResultadoDto that carries the error
 * number. Any other exception is thrown again, wrapped with the same message.
 */
using log4net;

using Net7.Models;
using Net7.Services.Interfaces;
using Net7.UnitOfWork.Interfaces;

using System.Data.SqlClient;

namespace Net7.Services
{
    public class ValesLiberadosServices : IValesLiberadosServices
    {
        private readonly           IUnitOfWork _unitOfWork;
        /// <summary>
        /// This field is set only through IdRegion and stays null until it is assigned. If it is
        /// still null, that null is what reaches CrearCadenaConexion.
        /// </summary>
        private                    string      _IdRegion;

        private static readonly ILog LogUtil = LogManager.GetLogger(typeof(ValesLiberadosServices));

        public string IdRegion
        {
            get { return _IdRegion; }
            set { _IdRegion = value; }
        }

        public ValesLiberadosServices(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }
        public async Task<ResultadoDto> Insert(List<ValesLiberadosOnlineDto> pEntity)
        {
            try
            {
                // Because the result is awaited inside the using block, the context is disposed
                // only after the insert finishes.
                using (var context = _unitOfWork.CrearCadenaConexion("00", _IdRegion))
                {
                    return await context.Repositories.ValesLiberadosRepository.Insert(pEntity, 1);
                }
            }
            catch (SqlException ex)
            {
                LogUtil.Error("VALES Error en Insert Cod:" + ex.Number, ex);
                LogUtil.Error("Detalle: " + pEntity.ToString());

                // The SQL error number becomes both the status and the data, so error 547 yields
                // Success 547 and Data "547". Callers can tell it apart from the 0-or-negative
                // codes used elsewhere.
                return new ResultadoDto
                {
                    Data = ex.Number.ToString(),
                    MensajeError = ex.Message,
                    Success = ex.Number
                };
            }
            catch(Exception ex)
            {
                // The original exception is kept as InnerException, so its stack trace survives
                // the rethrow.
                throw new Exception(ex.Message, ex);
            }
        }

        public async Task<ResultadoDto> InsertProd(List<ValesLiberadosProductoOnlineDto> pEntity)
        {
            try
            {
                using (var context = _unitOfWork.CrearCadenaConexion("00", _IdRegion))
                {
                    // This follows the same flow as Insert, but for product lines, and the
                    // repository receives 2 instead of 1.
                    return await context.Repositories.ValesLiberadosRepository.InsertProd(pEntity, 2);
                }
            }
            catch (SqlException ex)
            {
                LogUtil.Error("VALES Error en Insert Cod:" + ex.Number, ex);
                LogUtil.Error("Detalle: " + pEntity.ToString());

                return new ResultadoDto
                {
                    Data = ex.Number.ToString(),
                    MensajeError = ex.Message,
                    Success = ex.Number
                };
            }
            catch(Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }
    }
}
