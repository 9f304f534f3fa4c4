using Net7.Repository.Interfaces;

namespace Net7.UnitOfWork.Interfaces;

/// <summary>
/// Opens the connection for a region (and branch) and hands it to the repositories.
/// </summary>
public interface IUnitOfWork
{
    IUnitOfWorkAdapter CrearCadenaConexion(string pSucursal, string pRegion);
    IUnitOfWorkAdapter CrearCadenaConexion(string pPassSql, int pRegion, int pSucursalId);
}

/// <summary>
/// Disposing the adapter closes the connection that its repositories share.
/// </summary>
public interface IUnitOfWorkAdapter : IDisposable
{
    IUnitOfWorkRepository Repositories { get; }
}

public interface IUnitOfWorkRepository
{
    IValesLiberadosRepository ValesLiberadosRepository { get; }
    IWebApiRepository WebApiRepository { get; }
}
