using System.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Net7.Herramientas;
using Net7.Models;
using Net7.Repository.Interfaces;
using Net7.Repository.SqlServer;
using Net7.UnitOfWork.Interfaces;

namespace Net7.UnitOfWork.SqlServer;

/// <summary>
/// Takes the connection string of the region from ConnectionStrings:Region{n}, or from
/// ConnectionStrings:Default when the caller names no region (-1 or null). Every branch of a
/// region shares its database. The SQL password is set on it and the connection is opened here.
/// </summary>
public class UnitOfWorkSqlServer : IUnitOfWork
{
    private readonly IConfiguration _configuration;
    private readonly SettingDto _settingDto;

    public UnitOfWorkSqlServer(IConfiguration configuration, SettingDto settingDto)
    {
        _configuration = configuration;
        _settingDto = settingDto;
    }

    public IUnitOfWorkAdapter CrearCadenaConexion(string pSucursal, string pRegion)
    {
        // This form gets no password from its caller, so it uses the one kept in the settings.
        return Conectar(Seguridad.Decrypt(_settingDto.PASSWORDSQL!), pRegion);
    }

    public IUnitOfWorkAdapter CrearCadenaConexion(string pPassSql, int pRegion, int pSucursalId)
    {
        return Conectar(pPassSql, pRegion.ToString());
    }

    private IUnitOfWorkAdapter Conectar(string pPassSql, string? pRegion)
    {
        var nombre = pRegion == null || pRegion == "-1" ? "Default" : "Region" + pRegion;
        var cadena = new SqlConnectionStringBuilder(_configuration.GetConnectionString(nombre)) { Password = pPassSql };
        return new UnitOfWorkSqlServerAdapter(new SqlConnection(cadena.ConnectionString));
    }
}

/// <summary>
/// Opens the connection it is given; a refused login throws the SqlException here.
/// </summary>
public class UnitOfWorkSqlServerAdapter : IUnitOfWorkAdapter
{
    private readonly SqlConnection _context;
    public IUnitOfWorkRepository Repositories { get; }

    public UnitOfWorkSqlServerAdapter(SqlConnection pContext)
    {
        _context = pContext;
        _context.Open();
        Repositories = new UnitOfWorkSqlServerRepository(_context);
    }

    public void Dispose()
    {
        _context.Dispose();
    }
}

public class UnitOfWorkSqlServerRepository : IUnitOfWorkRepository
{
    public IValesLiberadosRepository ValesLiberadosRepository { get; }
    public IWebApiRepository WebApiRepository { get; }

    public UnitOfWorkSqlServerRepository(SqlConnection pContext)
    {
        ValesLiberadosRepository = new ValesLiberadosRepository(pContext);
        WebApiRepository = new WebApiRepository(pContext);
    }
}
