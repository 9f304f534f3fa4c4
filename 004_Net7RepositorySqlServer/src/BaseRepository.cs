/*
 * Runs the stored procedures behind a generic request and turns the first row they return into a
 * result. InsertUpdateRepository and ConsultasRepository build the procedure name from the
 * request's Sp value and pass its Data and Opcion as the two parameters. They read every row
 * through MapToResultadoDto and then dispose the shared connection. A subclass must set _Context
 * before either method is called.
 */
using Net7.Models;

namespace Net7.Repository.SqlServer
{
    public abstract class BaseRepository
    {
        /// <summary>
        /// Connection used by every command this class builds; the subclass constructor assigns it.
        /// </summary>
        protected System.Data.SqlClient.SqlConnection _Context = null;
        protected System.Data.SqlClient.SqlCommand CreateCommand(string pQuery, int pTimeOut)
        {
            // Commands always run as stored procedures on _Context, with the caller's timeout in
            // seconds.
            return new System.Data.SqlClient.SqlCommand(pQuery, _Context) { CommandType = System.Data.CommandType.StoredProcedure, CommandTimeout = pTimeOut };
        }

        /// <summary>
        /// Reads columns by position: 0 as an int, 1 and 2 as strings. A NULL in any of them makes
        /// the typed getter throw.
        /// </summary>
        protected static ResultadoDto MapToResultadoDto(System.Data.SqlClient.SqlDataReader reader)
        {
            return new ResultadoDto
            {
                Success = reader.GetInt32(0),
                Data = reader.GetString(1),
                MensajeError = reader.GetString(2)
            };
        }


        protected async Task<ResultadoDto> InsertUpdateRepository(RequestDto pRequest, int pTimeOut=120)
        {
            string vEntidad = pRequest.Data;
            int vOpcion = pRequest.Opcion;
            // Doubling any ] keeps Sp inside the bracketed name. For example, Sp "Cliente" gives
            // [dbo].[paClienteInsertUpdate], and a null Sp gives [dbo].[paInsertUpdate].
            string vQuery = "[dbo].[pa" + pRequest.Sp?.Replace("]", "]]") + "InsertUpdate]";
            using var command = CreateCommand(vQuery, pTimeOut);
            command.Parameters.AddWithValue("@pEntidad", vEntidad);
            command.Parameters.AddWithValue("@pOpciones", vOpcion);
            var resultadoDtoList = new List<ResultadoDto>();
            try
            {
                using var reader = await command.ExecuteReaderAsync();
                while (await reader.ReadAsync())
                {
                    resultadoDtoList.Add(MapToResultadoDto(reader));
                }
                // The connection is disposed only on this success path, after every row has been
                // read.
                _Context.Dispose();
                // Only the first row is returned. With no rows, First throws, and the catch wraps
                // that again with the same message.
                return resultadoDtoList.First();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

        }

        protected async Task<ResultadoDto> ConsultasRepository(RequestDto pRequest, int pTimeOut=120)
        {
            string vEntidad = pRequest.Data;
            int vOpcion = pRequest.Opcion;
            // Same naming rule with the Consultas suffix: Sp "Cliente" gives
            // [dbo].[paClienteConsultas].
            string vQuery = "[dbo].[pa" + pRequest.Sp?.Replace("]", "]]") + "Consultas]";
            using var command = CreateCommand(vQuery, pTimeOut);
            command.Parameters.AddWithValue("@pEntidad", vEntidad);
            command.Parameters.AddWithValue("@pOpciones", vOpcion);
            var resultadoDtoList = new List<ResultadoDto>();
            try
            {
                using var reader = await command.ExecuteReaderAsync();
                while (await reader.ReadAsync())
                {
                    resultadoDtoList.Add(MapToResultadoDto(reader));
                }
                _Context.Dispose();
                return resultadoDtoList.First();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }

        }

    }
}
