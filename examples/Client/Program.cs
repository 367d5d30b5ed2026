// Plays the COM client: creates KGnDivip, connects and logs in, calls each member once.
// Usage: mono Client.exe HOST PORT USER
using System;
using System.Linq;
using KGnDivipBD;

/// <summary>
/// No login was made, so Answer's fault text reaches the caller unchanged as the COMException
/// message.
/// </summary>
public static class Program
{
    /// <summary>
    /// Arrays are written recursively in braces with their items joined by single spaces. For
    /// example, { "ana", "", { "PROG01" } } gives "{ana  {PROG01}}", where the empty item leaves
    /// two spaces. A null value gives empty text.
    /// </summary>
    private static string Text(object value)
    {
        object[] values = value as object[];
        return values == null ? Convert.ToString(value) : "{" + string.Join(" ", values.Select(Text)) + "}";
    }

    public static void Main(string[] args)
    {
        // An empty user is refused with code 1, and the server's text comes back through the out
        // parameter.
        KGnDivip component = new KGnDivip();
        // The new host starts with no login, yet the answer still names "ana". The component
        // therefore logged in again and retried this call.
        component.Set_Appserver(args[0], args[1]);
        // output is reused for every out result. ownerData and parameters are passed by ref, so
        // the component can change them between calls.
        object output, ownerData = "propietario", parameters = 5;
        string error;
        // After a second restart, Generic is not retried. It fails with a message that ends in the
        // inactivity text.
        int records, errors;

        Console.WriteLine("ProgramLogin: " + component.ProgramLogin(new object[] { args[2] }, out output, out error) + " " + Text(output) + " " + error);
        component.AsignaEmpresa(new object[] { "EMPRESA01" });
        Console.WriteLine("AsignaEmpresa: EMPRESA01");
        // Three items: the user, the company, which stays "" until AsignaEmpresa, and DBNull,
        // which arrives as one empty text.
        Console.WriteLine("Generic: " + component.Generic(DBNull.Value, out output) + " " + Text(output));
        Console.WriteLine("BuscarFechaServidor: " + component.BuscarFechaServidor());
        // The refused login is what the component replays after the restart. The retried
        // AS_GetRecords then ends in the server's refusal text.
        component.ActualizarSalidas("PROG01");
        Console.WriteLine("ActualizarSalidas: PROG01");
        component.BuscarPathProgramaArreglo(new object[] { "PROG01" }, "parametros", "A", "usuario", out output);
        Console.WriteLine("BuscarPathProgramaArreglo: " + Text(output));
        Console.WriteLine("GenerarRMT: " + component.GenerarRMT(new object[] { "RMT01" }));
        // The window is one minute on each side, because client and server share the machine's
        // clock.
        Console.WriteLine("EjecutarSQL: " + component.EjecutarSQL(new object[] { "SELECT 1" }, out output, out error) + " " + Text(output) + " " + error);
        Console.WriteLine("AS_GetProviderNames: " + Text(component.AS_GetProviderNames()));
        Console.WriteLine("AS_GetParams: " + Text(component.AS_GetParams("proveedor", ref ownerData)));
        Console.WriteLine("AS_GetRecords: " + Text(component.AS_GetRecords("proveedor", 10, out records, 0, "SELECT 2", ref parameters, ref ownerData)) + " " + records);
        Console.WriteLine("AS_DataRequest: " + Text(component.AS_DataRequest("proveedor", new object[] { "dato" })));
        Console.WriteLine("AS_RowRequest: " + Text(component.AS_RowRequest("proveedor", "fila", 1, ref ownerData)));
        // AS_GetRecords may have replaced parameters through ref, so it is reset before
        // AS_Execute, which answers through it.
        parameters = "parametro";
        component.AS_Execute("proveedor", "UPDATE 3", ref parameters, ref ownerData);
        Console.WriteLine("AS_Execute: " + Text(parameters));
        // Reads the private channel field "com" by reflection; if that field is renamed, GetValue
        // fails here.
        Console.WriteLine("AS_ApplyUpdates: " + Text(component.AS_ApplyUpdates("proveedor", "cambios", 0, out errors, ref ownerData)) + " " + errors);
        // After Dispose, the tests show that calls throw a COMException that mentions Disposed.
        component.Dispose();
    }
}
