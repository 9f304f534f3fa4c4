/*
 * Exposes the base class's generic stored-procedure calls through the repository interfaces.
 * Consultas and InsertUpdate pass the request and timeout straight to the base methods and wrap
 * any exception again with the same message. As a result, the database's own exception sits two
 * InnerException levels deep.
 */
using Net7.Models;
using Net7.Repository.Interfaces;

namespace Net7.Repository.SqlServer;

public class WebApiRepository : BaseRepository, IWebApiRepository, IBaseRepository
{
    public WebApiRepository(System.Data.SqlClient.SqlConnection context)
    {
        _Context = context;
    }

    public async  Task<ResultadoDto> Consultas(RequestDto pRequest, int pTimeOut = 120)
    {
        try
        {
            return await ConsultasRepository(pRequest, pTimeOut);
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }
    }

    public async  Task<ResultadoDto> InsertUpdate(RequestDto pRequest, int pTimeOut = 120)
    {
        try
        {
            return await InsertUpdateRepository(pRequest, pTimeOut);
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }
    }
}
