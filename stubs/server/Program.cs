// Stand-in for the attendance server that SharkClock32 talks to: a small working replacement
// with only the four endpoints the program calls. Its token, settings entry and employees come
// from data.json beside it; punches and enrolled fingerprints are kept in memory while it runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.Create(args);
var datos = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
var empleados = datos["employees"].AsArray();
var checadas = new List<string>();

// Every request carries api_token in its JSON body; any other token is refused with 401.
void Ruta(string ruta, Func<JsonObject, IResult> atender) =>
    app.MapPost(ruta, async (HttpRequest request) =>
    {
        var cuerpo = (await JsonNode.ParseAsync(request.Body))?.AsObject() ?? new JsonObject();
        if ((string)cuerpo["api_token"] != (string)datos["api_token"]) return Results.StatusCode(401);
        lock (datos) return atender(cuerpo);
    });

Ruta("/api/getEmployees", cuerpo => Results.Json(new JsonObject
{
    ["message"] = "ok",
    ["result"] = new JsonObject { ["employees"] = empleados.DeepClone() }
}));

Ruta("/api/getSettings", cuerpo =>
{
    var entrada = datos["settings"].DeepClone().AsObject();
    var ahora = DateTime.Now;
    entrada["serverTime"] = ahora.ToString("hh:mm:ss tt", CultureInfo.InvariantCulture);
    entrada["date"] = ahora.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    return Results.Json(new JsonObject
    {
        ["message"] = "ok",
        ["result"] = new JsonObject { ["settings"] = new JsonArray(entrada) }
    });
});

// The program reads the error from the body, so the answer is always 200.
Ruta("/api/registerAttendance", cuerpo =>
{
    var empleado = empleados.FirstOrDefault(e => (string)e["idno"] == (string)cuerpo["idno"]);
    if (empleado == null) return Results.Json(new JsonObject { ["error"] = "Empleado no encontrado, intente de nuevo" });
    var tipo = (string)cuerpo["type"] == "timeout" ? "timeout" : "timein";
    var ahora = DateTime.Now;
    var hora = ahora.ToString("hh:mm:ss tt", CultureInfo.InvariantCulture);
    checadas.Add($"{ahora:yyyy-MM-dd} {hora} {tipo} {empleado["idno"]} {empleado["firstname"]} {empleado["lastname"]}");
    Console.WriteLine(checadas[checadas.Count - 1]);
    return Results.Json(new JsonObject
    {
        ["error"] = "",
        ["type"] = tipo,
        ["time"] = hora,
        ["firstname"] = (string)empleado["firstname"],
        ["lastname"] = (string)empleado["lastname"],
        ["employeeId"] = (int)empleado["id"],
        ["hasFingerprint"] = !string.IsNullOrEmpty((string)empleado["fingerprint"])
    });
});

// A stored print moves p_updated_at, so the program's next sync rewrites that employee's row.
Ruta("/api/registerFingerprint", cuerpo =>
{
    var empleado = empleados.FirstOrDefault(e => (int)e["id"] == (int?)cuerpo["employeeId"]);
    if (empleado == null) return Results.Json(new JsonObject { ["message"] = "Empleado no encontrado", ["error"] = true });
    empleado["fingerprint"] = (string)cuerpo["fingerprint"];
    empleado["p_updated_at"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
    Console.WriteLine($"Huella registrada: {empleado["idno"]} {empleado["firstname"]} {empleado["lastname"]}");
    return Results.Json(new JsonObject { ["message"] = "Huella registrada", ["error"] = false });
});

app.Run();
