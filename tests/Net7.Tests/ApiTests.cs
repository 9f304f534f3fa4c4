using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Net7.Herramientas;
using Net7.Models;
using Xunit;
using static Net7.Herramientas.Seguridad.Encriptar_Aes_256;

namespace Net7.Tests;

public class ApiTests : IClassFixture<ApiFixture>
{
    private readonly ApiFixture _api;

    public ApiTests(ApiFixture api)
    {
        _api = api;
    }

    private static object Request(string pSp, object pData)
    {
        // Data is serialized to a JSON string here, so the payload travels as text inside the
        // request body.
        return new { Sp = pSp, Opcion = 1, Data = SerializarJson.Serializar(pData) };
    }

    [Fact]
    public async Task Token_ValidoEsAceptadoPorLaApi()
    {
        var token = await _api.Post("api/Token", new { IdEmpresa = Seguridad.Encrypt("1001"), LlaveAutorizacion = "LlaveSiadcoDePrueba" });
        Assert.Equal(0, token.Success);

        // Any authorized endpoint would do here; a 200 shows that the freshly issued token passes
        // the bearer validation set up in Program.
        var mensaje = new HttpRequestMessage(HttpMethod.Post, "api/WebApi/InsertUpdate") { Content = JsonContent.Create(Request("Token", new { A = 1 })) };
        mensaje.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.Data);
        Assert.Equal(HttpStatusCode.OK, (await _api.Cliente.SendAsync(mensaje)).StatusCode);
    }

    [Fact]
    public async Task InsertUpdate_LuegoConsultas_DevuelveLoGuardado()
    {
        var id = await _api.Post("api/WebApi/InsertUpdate", Request("Cliente", new { Nombre = "Ana", Ciudad = "Lima" }));
        var consulta = await _api.Post("api/WebApi/Consultas", Request("Cliente", new { Nombre = "Ana" }));

        Assert.Equal(0, consulta.Success);
        var fila = JsonNode.Parse(consulta.Data)!.AsArray().Single()!;
        Assert.Equal("Lima", (string)fila["Ciudad"]!);
        Assert.Equal(id.Data, fila["Id"]!.ToString());
    }

    [Fact]
    public async Task Login_AceptaLaClaveGuardadaYRechazaOtra()
    {
        await _api.Post("api/WebApi/InsertUpdate", Request("Usuario", new { UsuarioId = "luis", Password = "Clave123" }));

        Assert.Equal(0, (await _api.Post("api/WebApi/Login", Request("Usuario", new { UsuarioId = "luis", Password = "Clave123" }))).Success);
        // The same user with a different password must give -1.
        Assert.Equal(-1, (await _api.Post("api/WebApi/Login", Request("Usuario", new { UsuarioId = "luis", Password = "Otra" }))).Success);
    }

    [Fact]
    public async Task ValesLiberados_DatosEncriptadosDanElTextoDelQr()
    {
        var inicio = new DateTime(2026, 12, 13);
        var vales = await _api.Post("api/ValesLiberados/Insert", new[] { 1, 2 }.Select(i => new ValesLiberadosOnlineDto { FechaInicio = inicio, NombreCliente = "Ana" + i, CodCliente = "C" + i, NumLiberado = i, Valor = 50 * i }));
        var productos = await _api.Post("api/ValesLiberados/InsertProd", new[] { 1, 2 }.Select(i => new ValesLiberadosProductoOnlineDto { FechaInicio = inicio, FechaExpiracion = inicio.AddDays(9), NombreCliente = "Ana" + i, CodCliente = "C" + i, NumLiberado = i, CodProducto = "P" + i, Cantidad = i }));

        // Rebuilds, field by field with | separators, the text each voucher should encode. Value
        // vouchers put Valor, 0 and x in the middle slots, and product vouchers put 0, Cantidad
        // and CodProducto there.
        var textos = SerializarJson.DesSerializar<List<RespuestaValesLiberadosDto>>(vales.Data)!.Select(v => (v.DatosEncriptados, $"{v.CodReferencia}|{v.CodVale}|01|{v.CodCliente}|{v.NumLiberado}|{v.FechaInicio.ToShortDateString()}|{v.FechaExpiracion.ToShortDateString()}|{v.Valor}|0|x|{v.NombreCliente}"))
            .Concat(SerializarJson.DesSerializar<List<RespuestaValesLiberadosProdDto>>(productos.Data)!.Select(v => (v.DatosEncriptados, $"{v.CodReferencia}|{v.CodVale}|01|{v.CodCliente}|{v.NumLiberado}|{v.FechaInicio.ToShortDateString()}|{v.FechaExpiracion.ToShortDateString()}|0|{v.Cantidad}|{v.CodProducto}|{v.NombreCliente}"))).ToList();

        // The AES keys are the first two Valor entries of the same configuration file that
        // spConfigConsultas returns to the server.
        var llaves = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Configuracion.json")))!.AsArray();
        var aes = new AES();
        aes.DefineLlaves((string)llaves[0]!["Valor"]!, (string)llaves[1]!["Valor"]!);
        Assert.Equal(4, textos.Count);
        foreach (var (datosEncriptados, texto) in textos)
        {
            // The layers are undone in reverse order, AES first and then Cesar(3), and the result
            // must equal the rebuilt text.
            Assert.Equal(texto, new Cesar(3).Descifra(aes.Descifra(datosEncriptados).Mensaje).Mensaje);
        }
    }

    [Fact]
    public async Task Token_RechazaEmpresaLlaveYEmpresaSinCifrar()
    {
        // Each rejection has its own code: -4 for an unknown IdEmpresa, -3 for a wrong key, and -2
        // when IdEmpresa is sent unencrypted.
        Assert.Equal(-4, (await _api.Post("api/Token", new { IdEmpresa = Seguridad.Encrypt("999"), LlaveAutorizacion = "LlaveSiadcoDePrueba" })).Success);
        Assert.Equal(-3, (await _api.Post("api/Token", new { IdEmpresa = Seguridad.Encrypt("1001"), LlaveAutorizacion = "Otra" })).Success);
        Assert.Equal(-2, (await _api.Post("api/Token", new { IdEmpresa = "1001", LlaveAutorizacion = "LlaveSiadcoDePrueba" })).Success);
    }

    [Fact]
    public async Task Errores_SinToken_SinSp_ProcedimientoDesconocido_ClaveSqlRechazada()
    {
        // A client created straight from the factory carries no bearer header, so [Authorize]
        // answers 401 before any service runs.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _api.Factory.CreateClient().PostAsJsonAsync("api/WebApi/Consultas", Request("Cliente", new { }))).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await _api.Cliente.PostAsJsonAsync("api/WebApi/Consultas", new { Data = "{}" })).StatusCode);

        var desconocido = await _api.Post("api/WebApi/Consultas", Request("NoExiste", new { }));
        Assert.Equal((-2, "Error Sistema"), (desconocido.Success, desconocido.Data));

        var rechazado = await _api.Post("api/ValesLiberados/Insert?idRegion=9", new[] { new ValesLiberadosOnlineDto { NombreCliente = "Ana", CodCliente = "C1" } });
        Assert.Equal(18456, rechazado.Success);
    }
}
