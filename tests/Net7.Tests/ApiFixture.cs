using System.Data.SqlClient;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Net7.Herramientas;
using Net7.Models;
using Net7.Stubs.SqlServer;
using Net7.WebApi;

namespace Net7.Tests;

/// <summary>
/// The real program over HTTP, with its connection strings pointed at SQL Server stand-ins on
/// free ports: Default at one started with the shipped PASSWORDSQL, Region9 at one that refuses it.
/// </summary>
public class ApiFixture : IDisposable
{
    private readonly ServidorSql _servidor = new ServidorSql("Net7Sql!2026");
    private readonly ServidorSql _servidorOtraClave = new ServidorSql("OtraClave");
    public WebApplicationFactory<Program> Factory { get; }
    public HttpClient Cliente { get; }

    public ApiFixture()
    {
        var cadena = "Data Source=127.0.0.1,{0};User ID=sa;Encrypt=False;Connect Timeout=5";
        var puerto = _servidor.Iniciar(0);
        var puertoOtraClave = _servidorOtraClave.Iniciar(0);
        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b
            .UseSetting("ConnectionStrings:Default", string.Format(cadena, puerto))
            .UseSetting("ConnectionStrings:Region9", string.Format(cadena, puertoOtraClave) + ";Pooling=false"));
        Cliente = Factory.CreateClient();
        // .Result blocks because a constructor cannot await; if the token request fails, it throws
        // here and every test in the class fails.
        var token = Post("api/Token", new { IdEmpresa = Seguridad.Encrypt("1001"), LlaveAutorizacion = "LlaveSiadcoDePrueba" }).Result;
        Cliente.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.Data);
    }

    public async Task<ResultadoDto> Post(string pRuta, object pCuerpo)
    {
        var respuesta = await Cliente.PostAsJsonAsync(pRuta, pCuerpo);
        // Any non-2xx status throws here, so tests that expect 401 or 400 call the client directly
        // instead.
        respuesta.EnsureSuccessStatusCode();
        return (await respuesta.Content.ReadFromJsonAsync<ResultadoDto>())!;
    }

    public void Dispose()
    {
        Factory.Dispose();
        SqlConnection.ClearAllPools();
        _servidor.Detener();
        _servidorOtraClave.Detener();
    }
}
