// Stand-in for SQL Server that serves only what this back end calls, for trying it on a machine without one:
// dotnet run --project stubs/SqlServer -- --port 1433 --password <pw>
using Net7.Stubs.SqlServer;

var puerto = 1433;
var password = "";
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--port")
        puerto = int.Parse(args[i + 1]);
    else if (args[i] == "--password")
        password = args[i + 1];
}
var servidor = new ServidorSql(password);
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{servidor.Iniciar(puerto)}");
await Task.Delay(Timeout.Infinite);
