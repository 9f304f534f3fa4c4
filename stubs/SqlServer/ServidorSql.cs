// Stand-in for SQL Server: speaks only the part of TDS 7.4 that System.Data.SqlClient uses here
// (PRELOGIN without TLS, LOGIN7 with a password, RPC calls of stored procedures, ATTENTION), and
// serves only the procedures that this back end calls (see Procedimientos). It is not SQL Server.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Net7.Stubs.SqlServer;

public class ServidorSql
{
    private static readonly byte[] _Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    private readonly string _password;
    private readonly Procedimientos _procedimientos = new Procedimientos();
    private TcpListener? _listener;

    public ServidorSql(string pPassword)
    {
        _password = pPassword;
    }

    /// <summary>
    /// Listens on 127.0.0.1 (port 0 takes a free one) and returns the bound port.
    /// </summary>
    public int Iniciar(int pPuerto)
    {
        _listener = new TcpListener(IPAddress.Loopback, pPuerto);
        _listener.Start();
        _ = Task.Run(Aceptar);
        return ((IPEndPoint)_listener.LocalEndpoint).Port;
    }

    public void Detener()
    {
        _listener?.Stop();
    }

    private async Task Aceptar()
    {
        try
        {
            while (true)
            {
                var cliente = await _listener!.AcceptTcpClientAsync();
                _ = Task.Run(() => Atender(cliente));
            }
        }
        catch (Exception)
        {
            // The listener was stopped.
        }
    }

    private async Task Atender(TcpClient pCliente)
    {
        using (pCliente)
        {
            try
            {
                var stream = pCliente.GetStream();
                while (true)
                {
                    var (tipo, mensaje) = await LeerMensaje(stream);
                    var respuesta = new BinaryWriter(new MemoryStream());
                    var seguir = true;
                    switch (tipo)
                    {
                        case 0x12:
                            // VERSION and ENCRYPTION = 0x02 (not supported), so the client stays without TLS.
                            respuesta.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 7, 0xD0, 0, 0, 2 });
                            break;
                        case 0x10:
                            seguir = Login(mensaje, respuesta);
                            break;
                        case 0x03:
                            Rpc(mensaje, respuesta);
                            break;
                        case 0x06:
                            Done(respuesta, 0x20, 0);
                            break;
                        // Any other message type, such as a SQL batch, closes the connection
                        // without a reply, whereas SQL Server would answer it.
                        default:
                            return;
                    }
                    await Enviar(stream, ((MemoryStream)respuesta.BaseStream).ToArray());
                    if (!seguir)
                        return;
                }
            }
            catch (Exception)
            {
                // The client closed the connection.
            }
        }
    }

    /// <summary>
    /// Joins the packets of one message until the end-of-message bit; other status bits are ignored.
    /// </summary>
    private static async Task<(byte, byte[])> LeerMensaje(NetworkStream pStream)
    {
        var mensaje = new MemoryStream();
        var cabecera = new byte[8];
        do
        {
            await pStream.ReadExactlyAsync(cabecera);
            var cuerpo = new byte[(cabecera[2] << 8 | cabecera[3]) - 8];
            await pStream.ReadExactlyAsync(cuerpo);
            mensaje.Write(cuerpo);
        } while ((cabecera[1] & 0x01) == 0);
        return (cabecera[0], mensaje.ToArray());
    }

    private static async Task Enviar(NetworkStream pStream, byte[] pDatos)
    {
        // Packets are always cut at 4096 bytes, whatever packet size the client asked for, whereas
        // SQL Server uses the negotiated size.
        const int Maximo = 4096 - 8;
        byte numero = 1;
        for (int i = 0; i == 0 || i < pDatos.Length; i += Maximo)
        {
            var largo = Math.Min(Maximo, pDatos.Length - i);
            var paquete = new byte[largo + 8];
            paquete[0] = 0x04;
            paquete[1] = (byte)(i + largo >= pDatos.Length ? 1 : 0);
            paquete[2] = (byte)((largo + 8) >> 8);
            paquete[3] = (byte)(largo + 8);
            paquete[6] = numero++;
            Array.Copy(pDatos, i, paquete, 8, largo);
            await pStream.WriteAsync(paquete);
        }
    }

    private bool Login(byte[] pMensaje, BinaryWriter pRespuesta)
    {
        var usuario = Campo(pMensaje, 40, false);
        // Only the password is compared, so any user name is accepted, whereas SQL Server also
        // requires the login to exist.
        if (Campo(pMensaje, 44, true) != _password)
        {
            Error(pRespuesta, 18456, 14, $"Login failed for user '{usuario}'.");
            Done(pRespuesta, 0x02, 0);
            return false;
        }
        var nombre = Encoding.Unicode.GetBytes("SQL Server stand-in");
        pRespuesta.Write((byte)0xAD);
        pRespuesta.Write((ushort)(10 + nombre.Length));
        pRespuesta.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(nombre.Length / 2) });
        pRespuesta.Write(nombre);
        pRespuesta.Write(new byte[] { 15, 0, 7, 0xD0 });
        pRespuesta.Write(new byte[] { 0xE3, 7, 0, 7, 5 });
        pRespuesta.Write(_Collation);
        pRespuesta.Write((byte)0);
        Done(pRespuesta, 0, 0);
        return true;
    }

    /// <summary>
    /// A LOGIN7 text field from its offset and length pair; the password bytes are XOR 0xA5 with
    /// their nibbles swapped.
    /// </summary>
    private static string Campo(byte[] pMensaje, int pPosicion, bool pPassword)
    {
        int inicio = BitConverter.ToUInt16(pMensaje, pPosicion), largo = BitConverter.ToUInt16(pMensaje, pPosicion + 2) * 2;
        var bytes = pMensaje.Skip(inicio).Take(largo).Select(b => pPassword ? (byte)((b ^ 0xA5) << 4 | (b ^ 0xA5) >> 4) : b);
        return Encoding.Unicode.GetString(bytes.ToArray());
    }

    private void Rpc(byte[] pMensaje, BinaryWriter pRespuesta)
    {
        // ALL_HEADERS: its first 4 bytes hold its whole length.
        var p = BitConverter.ToInt32(pMensaje, 0);
        var largo = BitConverter.ToUInt16(pMensaje, p) * 2;
        var nombre = Encoding.Unicode.GetString(pMensaje, p + 2, largo);
        p += 2 + largo + 2;
        try
        {
            var parametros = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
            while (p < pMensaje.Length)
            {
                var nombreParametro = Encoding.Unicode.GetString(pMensaje, p + 1, pMensaje[p] * 2);
                p += 1 + pMensaje[p] * 2 + 1;
                parametros[nombreParametro] = LeerValor(pMensaje, ref p);
            }
            var (columnas, filas) = _procedimientos.Ejecutar(nombre, parametros);
            Resultado(pRespuesta, columnas, filas);
        }
        catch (Exception ex)
        {
            var numero = ex is ErrorSql errorSql ? errorSql.Numero : ex is System.Text.Json.JsonException ? 13609 : 50000;
            Error(pRespuesta, numero, 16, ex.Message);
            Done(pRespuesta, 0x02, 0);
        }
    }

    /// <summary>
    /// Reads an INTN or an NVARCHAR value (PLP when its max length is 0xFFFF).
    /// </summary>
    private static object? LeerValor(byte[] m, ref int p)
    {
        var tipo = m[p++];
        if (tipo == 0x26)
        {
            var largoInt = m[p + 1];
            p += 2 + largoInt;
            return largoInt == 0 ? null : BitConverter.ToInt32(m, p - largoInt);
        }
        // Parameter types other than INTN and NVARCHAR fail the whole call with error 50000
        // through Rpc's catch, whereas SQL Server accepts them.
        if (tipo != 0xE7)
            throw new NotSupportedException($"Parameter type 0x{tipo:X2} is not supported by the stand-in.");
        var maximo = BitConverter.ToUInt16(m, p);
        p += 7;
        if (maximo != 0xFFFF)
        {
            var largo = BitConverter.ToUInt16(m, p);
            p += 2;
            if (largo == 0xFFFF)
                return null;
            p += largo;
            return Encoding.Unicode.GetString(m, p - largo, largo);
        }
        var total = BitConverter.ToInt64(m, p);
        p += 8;
        if (total == -1)
            return null;
        var texto = new MemoryStream();
        int trozo;
        while ((trozo = BitConverter.ToInt32(m, p)) != 0)
        {
            texto.Write(m, p + 4, trozo);
            p += 4 + trozo;
        }
        p += 4;
        return Encoding.Unicode.GetString(texto.ToArray());
    }

    /// <summary>
    /// COLMETADATA (int columns as nullable INTN, the others as NVARCHAR(MAX)), a ROW each, DONE.
    /// </summary>
    private static void Resultado(BinaryWriter w, string[] pColumnas, List<object[]> pFilas)
    {
        w.Write((byte)0x81);
        w.Write((ushort)pColumnas.Length);
        for (int i = 0; i < pColumnas.Length; i++)
        {
            w.Write(0);
            w.Write((ushort)1);
            // Column types are taken from the first row's values rather than from a declared
            // result, and every column is marked nullable.
            if (pFilas.Count > 0 && pFilas[0][i] is int)
                w.Write(new byte[] { 0x26, 4 });
            else
            {
                w.Write(new byte[] { 0xE7, 0xFF, 0xFF });
                w.Write(_Collation);
            }
            BVarchar(w, pColumnas[i]);
        }
        foreach (var fila in pFilas)
        {
            w.Write((byte)0xD1);
            foreach (var valor in fila)
            {
                if (valor is int numero)
                {
                    w.Write((byte)4);
                    w.Write(numero);
                    continue;
                }
                var bytes = Encoding.Unicode.GetBytes((string)valor);
                w.Write((long)bytes.Length);
                if (bytes.Length > 0)
                {
                    w.Write(bytes.Length);
                    w.Write(bytes);
                }
                w.Write(0);
            }
        }
        Done(w, 0x10, pFilas.Count);
    }

    private static void Error(BinaryWriter w, int pNumero, byte pClase, string pMensaje)
    {
        var cuerpo = new BinaryWriter(new MemoryStream());
        cuerpo.Write(pNumero);
        cuerpo.Write((byte)1);
        cuerpo.Write(pClase);
        cuerpo.Write((ushort)pMensaje.Length);
        cuerpo.Write(Encoding.Unicode.GetBytes(pMensaje));
        BVarchar(cuerpo, "SQLSTANDIN");
        BVarchar(cuerpo, "");
        cuerpo.Write(1);
        var bytes = ((MemoryStream)cuerpo.BaseStream).ToArray();
        w.Write((byte)0xAA);
        w.Write((ushort)bytes.Length);
        w.Write(bytes);
    }

    private static void Done(BinaryWriter w, ushort pEstado, long pFilas)
    {
        w.Write((byte)0xFD);
        w.Write(pEstado);
        w.Write((ushort)0);
        w.Write(pFilas);
    }

    private static void BVarchar(BinaryWriter w, string pTexto)
    {
        w.Write((byte)pTexto.Length);
        w.Write(Encoding.Unicode.GetBytes(pTexto));
    }
}
