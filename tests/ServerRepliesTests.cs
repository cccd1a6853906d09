/*
 * Parses literal JSON replies with Newtonsoft.Json into the program's reply classes and checks
 * what comes back, so no server runs; the cases cover ids and update dates, defaults for omitted
 * settings keys, a missing attendance error key, and a boolean fingerprint error.
 */
using System;
using Newtonsoft.Json;
using SharkClock32;
using Xunit;

namespace SharkClock32.Tests
{
    /// <summary>
    /// The attendance server's replies, read the way MainWindow reads them.
    /// </summary>
    public class ServerRepliesTests
    {
        [Fact]
        public void GetEmployeesGivesIdsAndTheDatesTheSyncCompares()
        {
            Employees respuesta = JsonConvert.DeserializeObject<Employees>(
                "{\"message\":\"ok\",\"result\":{\"employees\":[" +
                "{\"id\":1,\"idno\":\"1001\",\"firstname\":\"Ana\",\"fingerprint\":\"\",\"cd_updated_at\":\"2026-01-05T08:00:00\",\"p_updated_at\":\"2026-03-01T10:15:30\"}," +
                "{\"id\":2,\"idno\":\"1002\",\"firstname\":\"Luis\",\"cd_updated_at\":\"2026-02-10T09:30:00\",\"p_updated_at\":\"2026-02-10T09:30:00\"}]}}");

            Assert.Equal(new[] { 1, 2 }, new[] { respuesta.result.employees[0].id, respuesta.result.employees[1].id });
            Assert.Equal("1001", respuesta.result.employees[0].idno);
            // The ISO strings carry no offset, so they parse to those exact clock values; DateTime
            // equality ignores Kind, so the comparison holds whatever Kind the parse sets.
            Assert.Equal(new DateTime(2026, 3, 1, 10, 15, 30), respuesta.result.employees[0].p_updated_at);
            Assert.Equal(new DateTime(2026, 2, 10, 9, 30, 0), respuesta.result.employees[1].cd_updated_at);
        }

        [Fact]
        public void GetSettingsTakesTheServerFlagsAndKeepsSpanishDefaults()
        {
            // label_Salida and defaultDaysName are absent from this reply, so the last two asserts
            // pass only through defaults set in ResultSettingsAPI, while label_Entrada is taken as
            // sent.
            SettingsAPI respuesta = JsonConvert.DeserializeObject<SettingsAPI>(
                "{\"message\":\"ok\",\"result\":{\"settings\":[{\"api_connected\":true,\"api\":true,\"api_rfid\":false,\"api_fingerprint\":true," +
                "\"serverTime\":\"03:04:05 PM\",\"date\":\"2026-12-13\",\"label_Entrada\":\"In\"}]}}");
            ResultSettingsAPI configuracion = respuesta.result.settings[0];

            Assert.True(configuracion.api_connected);
            Assert.True(configuracion.api);
            Assert.False(configuracion.api_rfid);
            Assert.True(configuracion.api_fingerprint);
            Assert.Equal("03:04:05 PM", configuracion.serverTime);
            Assert.Equal("2026-12-13", configuracion.date);
            Assert.Equal("In", configuracion.label_Entrada);
            Assert.Equal("Salida", configuracion.label_Salida);
            Assert.Equal("Domingo", configuracion.defaultDaysName[0]);
        }

        [Fact]
        public void RegisterAttendanceWithoutErrorKeyReadsAsSuccess()
        {
            // The success reply has no error key, so the empty-string assert relies on
            // attendanceResponse giving error an empty default rather than null.
            attendanceResponse exito = JsonConvert.DeserializeObject<attendanceResponse>(
                "{\"type\":\"timein\",\"time\":\"08:00:00 AM\",\"firstname\":\"Ana\",\"lastname\":\"López\",\"employeeId\":1,\"hasFingerprint\":false}");
            attendanceResponse fallo = JsonConvert.DeserializeObject<attendanceResponse>("{\"error\":\"Empleado no encontrado\"}");

            Assert.Equal("", exito.error);
            Assert.Equal("timein", exito.type);
            Assert.Equal(1, exito.employeeId);
            Assert.False(exito.hasFingerprint);
            Assert.Equal("Empleado no encontrado", fallo.error);
        }

        [Fact]
        public void RegisterFingerprintReadsErrorAsBool()
        {
            // Here error is a JSON boolean, unlike the string error of the attendance reply, so
            // the two replies need different types for that field.
            Assert.False(JsonConvert.DeserializeObject<fingerprintResponse>("{\"message\":\"ok\",\"error\":false}").error);
            Assert.True(JsonConvert.DeserializeObject<fingerprintResponse>("{\"message\":\"no\",\"error\":true}").error);
        }
    }
}
