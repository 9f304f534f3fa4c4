// Part of the SQL Server stand-in: the stored procedures that the back end calls, computed from
// their parameters over tables kept in memory for the stand-in's lifetime.
using System.Text;
using System.Text.Json.Nodes;

namespace Net7.Stubs.SqlServer;

public class ErrorSql : Exception
{
    public int Numero { get; }

    public ErrorSql(int pNumero, string pMensaje) : base(pMensaje)
    {
        Numero = pNumero;
    }
}

public class Procedimientos
{
    private static readonly string[] _Columnas = { "Success", "Data", "MensajeError" };
    private readonly Dictionary<string, List<JsonObject>> _tablas = new Dictionary<string, List<JsonObject>>(StringComparer.OrdinalIgnoreCase);
    private readonly List<object[]> _configuracion;

    public Procedimientos()
    {
        var filas = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Configuracion.json")))!.AsArray();
        _configuracion = filas.Select(f => new object[] { (string)f!["Variable"]!, (string)f["Tipo"]!, (string)f["Valor"]! }).ToList();
    }

    /// <summary>
    /// Schema and name are compared without regard to case, as SQL Server does; a name it does not
    /// serve throws error 2812.
    /// </summary>
    public (string[], List<object[]>) Ejecutar(string pNombre, Dictionary<string, object?> pParametros)
    {
        var partes = Partes(pNombre);
        var esquema = partes.Length > 1 ? partes[^2].ToLowerInvariant() : "dbo";
        var nombre = partes[^1];
        lock (_tablas)
        {
            if (esquema == "coi" && nombre.Equals("spConfigConsultas", StringComparison.OrdinalIgnoreCase))
                return (new[] { "Variable", "Tipo", "Valor" }, _configuracion);
            if (esquema == "coi" && nombre.Equals("spValesLiberadosOnlineInsertUpdate", StringComparison.OrdinalIgnoreCase))
                return Resultado(0, Vales((string)pParametros["@nvcValesLiberadosOnline"]!, (int)pParametros["@pOpciones"]!), "");
            if (esquema == "dbo" && nombre.StartsWith("pa", StringComparison.OrdinalIgnoreCase))
            {
                if (nombre.EndsWith("InsertUpdate", StringComparison.OrdinalIgnoreCase))
                    return InsertUpdate(nombre[2..^"InsertUpdate".Length], (string)pParametros["@pEntidad"]!);
                // A table's query procedure exists once an InsertUpdate has made the table.
                if (nombre.EndsWith("Consultas", StringComparison.OrdinalIgnoreCase) && _tablas.ContainsKey(nombre[2..^"Consultas".Length]))
                    return Consultas(nombre[2..^"Consultas".Length], (string)pParametros["@pEntidad"]!);
            }
        }
        throw new ErrorSql(2812, $"Could not find stored procedure '{string.Join(".", partes)}'.");
    }

    /// <summary>
    /// Splits a name such as [dbo].[paA]]B] into its parts, without brackets and with ]] undone.
    /// </summary>
    private static string[] Partes(string pNombre)
    {
        var partes = new List<string>();
        var actual = new StringBuilder();
        var corchete = false;
        for (int i = 0; i < pNombre.Length; i++)
        {
            var c = pNombre[i];
            if (corchete && c == ']' && i + 1 < pNombre.Length && pNombre[i + 1] == ']')
                actual.Append(pNombre[i++]);
            else if (c == (corchete ? ']' : '['))
                corchete = !corchete;
            else if (c == '.' && !corchete)
            {
                partes.Add(actual.ToString());
                actual.Clear();
            }
            else
                actual.Append(c);
        }
        partes.Add(actual.ToString());
        return partes.ToArray();
    }

    private static (string[], List<object[]>) Resultado(int pSuccess, string pData, string pMensajeError)
    {
        return (_Columnas, new List<object[]> { new object[] { pSuccess, pData, pMensajeError } });
    }

    private List<JsonObject> Tabla(string pNombre)
    {
        if (!_tablas.TryGetValue(pNombre, out var tabla))
            _tablas[pNombre] = tabla = new List<JsonObject>();
        return tabla;
    }

    /// <summary>
    /// Stores each voucher with the next CodVale and returns them with CodVale, CodValeQr and
    /// CodReferencia; value vouchers (1) get a FechaExpiracion 30 days after FechaInicio.
    /// </summary>
    private string Vales(string pVales, int pOpciones)
    {
        var tabla = Tabla("ValesLiberadosOnline");
        var vales = JsonNode.Parse(pVales)!.AsArray();
        foreach (var vale in vales.Select(v => v!.AsObject()))
        {
            var codVale = tabla.Count + 1;
            vale["CodVale"] = codVale;
            vale["CodValeQr"] = (long)vale["NumLiberado"]! * 1000000 + codVale;
            vale["CodReferencia"] = $"{vale["CodCliente"]}-{codVale:D6}";
            if (pOpciones == 1)
                vale["FechaExpiracion"] = ((DateTime)vale["FechaInicio"]!).AddDays(30);
            tabla.Add(vale.DeepClone().AsObject());
        }
        return vales.ToJsonString();
    }

    /// <summary>
    /// Replaces the row with the object's Id when one is stored, else adds it with the next Id.
    /// </summary>
    private (string[], List<object[]>) InsertUpdate(string pTabla, string pEntidad)
    {
        var tabla = Tabla(pTabla);
        var entidad = JsonNode.Parse(pEntidad)!.AsObject();
        var indice = entidad["Id"] == null ? -1 : tabla.FindIndex(f => f["Id"]?.ToString() == entidad["Id"]!.ToString());
        if (indice >= 0)
            tabla[indice] = entidad;
        else
        {
            entidad["Id"] = tabla.Count + 1;
            tabla.Add(entidad);
        }
        return Resultado(0, entidad["Id"]!.ToString(), "");
    }

    /// <summary>
    /// The rows whose fields equal every field of the given object.
    /// </summary>
    private (string[], List<object[]>) Consultas(string pTabla, string pEntidad)
    {
        var filtro = JsonNode.Parse(pEntidad)!.AsObject();
        var filas = _tablas[pTabla].Where(f => filtro.All(c => JsonNode.DeepEquals(f[c.Key], c.Value))).ToList();
        if (filas.Count == 0)
            return Resultado(-1, "", "No existe un registro que coincida con la consulta.");
        return Resultado(0, new JsonArray(filas.Select(f => f.DeepClone()).ToArray()).ToJsonString(), "");
    }
}
