/*
 * Saves released vouchers through one stored procedure and, when it returns beneficiary data, adds
 * an encrypted QR payload to each beneficiary. Insert and InsertProd serialize their list to JSON
 * for InsertUpdate. They then load configuration with ListarConfig so that encriptarQR can find
 * the AES key and IV. Each beneficiary gets one pipe-delimited string, which is encrypted, and the
 * list is written back as JSON into every result row. All commands share the connection passed to
 * the constructor, and this class never closes it.
 */
using Net7.Models;
using Net7.Repository.Interfaces;
using Net7.Herramientas;
using static Net7.Herramientas.Seguridad.Encriptar_Aes_256;

namespace Net7.Repository.SqlServer;
public class ValesLiberadosRepository : Repository, IValesLiberadosRepository
{
    public ValesLiberadosRepository(System.Data.SqlClient.SqlConnection context)
    {
        _context = context;
    }

    /// <summary>
    /// Key and IV, copied again from configuration on every encriptarQR call.
    /// </summary>
    private string _WC_KEY_AES;
    private string _WC_KEY_IVAES;
    /// <summary>
    /// Must be loaded before encriptarQR runs, because that method reads it without a check.
    /// </summary>
    private IEnumerable<ConfigDto> _ConfigDtos;

    public async Task<ResultadoDto> Insert(List<ValesLiberadosOnlineDto> pEntidad, int pOpciones = 1)
    {
        try
        {
            var resultado = await InsertUpdate<ValesLiberadosOnlineDto>(pEntidad, pOpciones);
            // Encryption runs only when the first row carries non-empty Data. If the procedure
            // returned no rows, First throws and the catch wraps the error again.
            if (resultado.First().Data != null && resultado.First().Data != "")
            {
                _ConfigDtos = await ListarConfig();
                var beneficiarios = SerializarJson.DesSerializar<List<RespuestaValesLiberadosDto>>(resultado.First().Data);
                foreach (var beneficiario in beneficiarios)
                {
                    // Eleven pipe-separated fields: reference, voucher, the fixed 01, client,
                    // release number, start date, expiry date, amount, then 0 and x in the
                    // quantity and product slots, then the client name. Dates use the current
                    // culture's short date format.
                    var strencriptar = $"{beneficiario.CodReferencia}|{beneficiario.CodVale}|01|{beneficiario.CodCliente}|{beneficiario.NumLiberado}|{beneficiario.FechaInicio.ToShortDateString()}|{beneficiario.FechaExpiracion.ToShortDateString()}|{beneficiario.Valor}|0|x|{beneficiario.NombreCliente}";
                    beneficiario.DatosEncriptados = await encriptarQR(strencriptar);
                }
                foreach (var resultadoDto in resultado)
                {
                    // Every row receives the same JSON of all beneficiaries, now including their
                    // encrypted data.
                    resultadoDto.Data = SerializarJson.Serializar<RespuestaValesLiberadosDto>(beneficiarios);
                }
            }

            return resultado.First();
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }

    }

    public async Task<ResultadoDto> InsertProd(List<ValesLiberadosProductoOnlineDto> pEntidad, int pOpciones = 1)
    {
        try
        {
            var resultado = await InsertUpdate<ValesLiberadosProductoOnlineDto>(pEntidad, pOpciones);
            if (resultado.First().Data != null && resultado.First().Data != "")
            {
                _ConfigDtos = await ListarConfig();
                var beneficiarios = SerializarJson.DesSerializar<List<RespuestaValesLiberadosProdDto>>(resultado.First().Data);
                foreach (var beneficiario in beneficiarios)
                {
                    // Same layout as Insert, but 0 fills the amount slot, and the quantity and
                    // product code fill the two slots before the name.
                    var strencriptar = $"{beneficiario.CodReferencia}|{beneficiario.CodVale}|01|{beneficiario.CodCliente}|{beneficiario.NumLiberado}|{beneficiario.FechaInicio.ToShortDateString()}|{beneficiario.FechaExpiracion.ToShortDateString()}|0|{beneficiario.Cantidad}|{beneficiario.CodProducto}|{beneficiario.NombreCliente}";
                    beneficiario.DatosEncriptados = await encriptarQR(strencriptar);
                }
                foreach (var resultadoDto in resultado)
                {
                    resultadoDto.Data = SerializarJson.Serializar<RespuestaValesLiberadosProdDto>(beneficiarios);
                }
            }

            return resultado.First();
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }

    }


    public async Task<IEnumerable<ConfigDto>> ListarConfig()
    {
        try
        {
            return await ConsultasConfig();
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }
    }

    /// <summary>
    /// Reads columns by name. A NULL or a different column type makes the cast throw.
    /// </summary>
    private ResultadoDto MapToResultadoDto(System.Data.SqlClient.SqlDataReader reader)
    {
        return new ResultadoDto
        {
            Success = (int)reader["Success"],
            Data = (string)reader["Data"],
            MensajeError = (string)reader["MensajeError"]
        };
    }

    private ConfigDto MapToConfigDto(System.Data.SqlClient.SqlDataReader reader)
    {
        return new ConfigDto
        {
            Variable = (string)reader["Variable"],
            Tipo = (string)reader["Tipo"],
            Valor = (string)reader["Valor"],
        };
    }

    private async Task<IEnumerable<ConfigDto>> ConsultasConfig()
    {
        try
        {
            // Sends no parameters and returns every configuration row.
            var command = CreateCommand("[COI].[spConfigConsultas]");
            var configDtoList = new List<ConfigDto>();
            // The reader closes before the method returns, so later commands on the same
            // connection can open their own reader.
            using (var reader = await command.ExecuteReaderAsync())
            {
                while (await reader.ReadAsync())
                {
                    configDtoList.Add(MapToConfigDto(reader));
                }
            }
            command.Dispose();
            return configDtoList;

        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }
    }

    /// <summary>
    /// Both Insert variants use this one procedure. The whole generic list goes as a single JSON
    /// parameter, and all result rows are returned.
    /// </summary>
    private async Task<IEnumerable<ResultadoDto>> InsertUpdate<TEntidad>(List<TEntidad> pEntidad, int pOpciones)
    {
        var serializado = SerializarJson.Serializar(pEntidad);
        var command = CreateCommand("[coi].[spValesLiberadosOnlineInsertUpdate]");
        command.Parameters.AddWithValue("@nvcValesLiberadosOnline", serializado);
        command.Parameters.AddWithValue("@pOpciones", pOpciones);
        var resultadoDtoList = new List<ResultadoDto>();

        try
        {
            using (var reader = await command.ExecuteReaderAsync())
            {
                while (await reader.ReadAsync())
                {
                    resultadoDtoList.Add(MapToResultadoDto(reader));
                }
            }
            command.Dispose();
            return resultadoDtoList;
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }
    }

    private Task<string> encriptarQR(string texto)
    {
        // First throws if WC_KEYAES or WC_KEY_IVAES is missing from the configuration.
        var wc_keyaes = _ConfigDtos.ToList().Where(x => x.Variable == "WC_KEYAES").First();
        var wc_key_ivaes = _ConfigDtos.ToList().Where(x => x.Variable == "WC_KEY_IVAES").First();

        _WC_KEY_IVAES = wc_key_ivaes.Valor;
        _WC_KEY_AES = wc_keyaes.Valor;

        var encriptarAES = new AES();
        var encriptarCesar = new Cesar(3);
        encriptarAES.DefineLlaves(_WC_KEY_AES, _WC_KEY_IVAES);
        // Order matters: the text passes through Cesar(3) first, and the AES step encrypts that
        // output with the configured key and IV.
        var encriptarCesardto = encriptarCesar.Cifra(texto);
        var encriptarAESdto = encriptarAES.Cifra(encriptarCesardto.Mensaje);
        // The work is synchronous; the string is only wrapped in a completed task.
        return Task.FromResult(encriptarAESdto.Mensaje);
    }

}
