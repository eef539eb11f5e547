// The COM caller's part, without COM: creates AppServerClient and calls each member once.
// Usage: Example.exe server service user
using AppServerProxy;
using System;
using System.Linq;

/// <summary>
/// Needs at least three arguments: the server, the service name and the user. With fewer, indexing
/// args throws IndexOutOfRangeException.
/// </summary>
static class Program
{
    /// <summary>
    /// Formats a value for the console. An object[] becomes a bracketed list, and each item is
    /// formatted the same way, so nested arrays nest. Anything else goes through string
    /// concatenation, so null prints as nothing. Example: { "a", { 1, 2 } } gives "[a, [1, 2]]".
    /// </summary>
    static string Text(object value)
    {
        object[] items = value as object[];
        return items != null ? "[" + string.Join(", ", items.Select(Text)) + "]" : value + "";
    }

    static void Main(string[] args)
    {
        AppServerClient client = new AppServerClient();
        // The server and service are set before any other member is called.
        client.Set_Appserver(args[0], args[1]);

        object output;
        string error;
        // The user from the command line is the only login input.
        int result = client.ProgramLogin(new object[] { args[2] }, out output, out error);
        Console.WriteLine("ProgramLogin: " + result + " " + Text(output) + " " + error);
        // A result of 1 is a refused login. The client is still disposed before the program
        // leaves.
        if (result == 1)
        {
            client.Dispose();
            return;
        }

        int count;
        object owner = "owner";
        object parameters = DBNull.Value;
        // Inside the concatenation the call runs before count is read, so count already holds the
        // RecsOut value that the call set.
        Console.WriteLine("AS_GetRecords: " + client.AS_GetRecords("Clients", -1, out count, 0, "SELECT 1", ref parameters, ref owner) + ", RecsOut " + count);
        Console.WriteLine("AS_GetParams: " + client.AS_GetParams("Clients", ref owner));
        Console.WriteLine("AS_RowRequest: " + client.AS_RowRequest("Clients", "row", 1, ref owner));
        Console.WriteLine("AS_DataRequest: " + client.AS_DataRequest("Clients", new object[] { "a", 1 }));
        Console.WriteLine("AS_GetProviderNames: " + client.AS_GetProviderNames());
        Console.WriteLine("AS_ApplyUpdates: " + client.AS_ApplyUpdates("Clients", new byte[] { 1, 2 }, 0, out count, ref owner) + ", ErrorCount " + count);
        object sqlParams = "p";
        client.AS_Execute("Clients", "UPDATE x", ref sqlParams, ref owner);
        Console.WriteLine("AS_Execute: done");

        // DBNull.Value means no input. The tests show the client sends it as a one-element array,
        // so Generic answers with that array.
        Console.WriteLine("Generic: " + client.Generic(DBNull.Value, out output) + " " + Text(output));
        Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());
        client.ActualizarSalidas("PRG01");
        Console.WriteLine("ActualizarSalidas: done");
        // The empty string is the params argument, "U" is the type argument and the user from the
        // command line is the code argument.
        client.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "", "U", args[2], out output);
        Console.WriteLine("BuscarPathProgramaArreglo: " + Text(output));
        Console.WriteLine("GenerarRMT: " + client.GenerarRMT(new object[] { "RMT", 2026 }));
        client.AsignaEmpresa(new object[] { "E01" });
        Console.WriteLine("AsignaEmpresa: done");
        result = client.EjecutarSQL(new object[] { "SELECT 1" }, out output, out error);
        Console.WriteLine("EjecutarSQL: " + result + " " + Text(output) + " " + error);
        result = client.Procesar(new object[] { "P1", "run" }, out output, out error);
        Console.WriteLine("Procesar: " + result + " " + Text(output) + " " + error);
        result = client.Progreso(new object[] { "P1" }, out output, out error);
        Console.WriteLine("Progreso: " + result + " " + Text(output) + " " + error);

        // Releases the client's connection; the tests show later calls fail with
        // ObjectDisposedException.
        client.Dispose();
        Console.WriteLine("Dispose: done");
    }
}
