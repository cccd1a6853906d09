/*
 * Holds wrapper classes and one settings object. ResultSettings wraps a list of ResultSettingsAPI,
 * and ResultSettingsAPI groups feature flags, server date and time text, day and month name lists,
 * two time offsets, and many UI captions and message texts. Every value has a built-in default, so
 * a fresh instance already supplies Spanish text and the current local time. The window code reads
 * the same property names, such as label_Cancel, through the main window's configuracion.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SharkClock32
{
    /// <summary>
    /// The employees list is never initialised here, so it stays null until something assigns it;
    /// callers must check before iterating.
    /// </summary>
    internal class Result {
        
        public Result()
        {}
        
        public System.Collections.Generic.IList<Employee> employees {get;set;}
    }
    
    /// <summary>
    /// Like Result, the settings list starts null, and only assignment fills it.
    /// </summary>
    internal class ResultSettings {
        
        public ResultSettings()
        {}
        
        public System.Collections.Generic.IList<ResultSettingsAPI> settings {get;set;}
    }

    public class ResultSettingsAPI{
        /// <summary>
        /// Field initialisers run before this body, so the default lists it appends to already
        /// exist. Only the two default lists are filled: daysName and monthsName start empty. Day
        /// index 0 is Sunday, which matches the DayOfWeek order where Sunday is 0. Month index 0 is
        /// January, so a lookup by DateTime.Month must subtract one: for example, Month 3 gives
        /// index 2, "Marzo".
        /// </summary>
        public ResultSettingsAPI()
        {
            defaultDaysName.Add("Domingo");
            defaultDaysName.Add("Lunes");
            defaultDaysName.Add("Martes");
            defaultDaysName.Add("Miércoles");
            defaultDaysName.Add("Jueves");
            defaultDaysName.Add("Viernes");
            defaultDaysName.Add("Sábado");

            defaultMonthsName.Add("Enero");
            defaultMonthsName.Add("Febrero");
            defaultMonthsName.Add("Marzo");
            defaultMonthsName.Add("Abril");
            defaultMonthsName.Add("Mayo");
            defaultMonthsName.Add("Junio");
            defaultMonthsName.Add("Julio");
            defaultMonthsName.Add("Agosto");
            defaultMonthsName.Add("Septiembre");
            defaultMonthsName.Add("Octubre");
            defaultMonthsName.Add("Noviembre");
            defaultMonthsName.Add("Diciembre");
        }
        
        /// <summary>
        /// The four feature flags are plain bools with no initialiser, so they read false until
        /// set.
        /// </summary>
        private bool Api_connected;
        private bool Api;
        private bool Api_rfid;
        private bool Api_fingerprint;
        /// <summary>
        /// Captured from the local clock when the object is built. The 12-hour "hh" format has no
        /// AM or PM marker, so 14:05:09 becomes "02:05:09". The invariant culture fixes the digits
        /// and separators.
        /// </summary>
        private string ServerTime = DateTime.Now.ToString("hh:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        /// <summary>
        /// Each list is created empty and owned by the instance. The public setters replace the
        /// reference, not the contents.
        /// </summary>
        private System.Collections.Generic.IList<string> DaysName = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.IList<string> DefaultDaysName = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.IList<string> MonthsName = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.IList<string> DefaultMonthsName = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Day comes first: the 7th of March gives "07/03" followed by the four-digit year.
        /// </summary>
        private string Date = DateTime.Now.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
        /// <summary>
        /// Both offsets start at zero. The four-argument TimeSpan counts days, hours, minutes and
        /// seconds, and the three-argument form counts hours, minutes and seconds.
        /// </summary>
        private TimeSpan DiferenciaDias = new TimeSpan(0, 0, 0, 0);
        private TimeSpan Diferencia = new TimeSpan(0, 0, 0);
        /// <summary>
        /// From here on, each caption and message field starts with a Spanish literal, which the
        /// matching public property can overwrite.
        /// </summary>
        private string Label_Welcome = "!Bienvenidos!";
        private string Label_Success = "Éxito";
        private string Label_ClockIn = "Hora de Entrada a las";
        private string Label_ClockOut = "Hora de Salida a las";
        private string Label_PCAppDisabled = "Aplicación de PC no habilitada";
        private string Label_ServerConnected = "Conectado al servidor, última actualización";
        /// <summary>
        /// No culture is passed, so the day name follows the machine's current culture and is then
        /// upper-cased under that culture. For example, an English culture on a Monday gives
        /// "MONDAY", not a name from defaultDaysName.
        /// </summary>
        private string Label_ServerDayOfWeek = DateTime.Now.ToString("dddd").ToUpper();
        /// <summary>
        /// The invariant culture makes the marker AM or PM: 14:05:09 becomes "02:05:09 PM".
        /// </summary>
        private string Label_ServerHour = DateTime.Now.ToString("hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture);
        /// <summary>
        /// The invariant culture yields English month names such as "March 07, " plus the year,
        /// independent of the Spanish month list above.
        /// </summary>
        private string Label_MonthDayYear = DateTime.Now.ToString("MMMM dd, yyyy", System.Globalization.CultureInfo.InvariantCulture);
        private string Label_Entrada = "Entrada";
        private string Label_Salida = "Salida";
        private string Label_ConfigureConnection = "Configurar conexión";
        private string Label_SettingsConfigureServerConnection = "Editar conexión al servidor";
        private string Label_ServerUrl = "Url del servidor";
        private string Label_ServerToken = "Token de conexión";
        private string Label_Save = "Guardar";
        private string Label_Cancel = "Cancelar";
        private string Label_PutYourFinger = "Coloque su dedo en el lector y espere a la confirmación de captura";
        private string Label_MainWindowPCApp = "Shark Clock PC App";
        private string Label_SettingsWindow = "Configuración de conexión";
        private string Label_FingerprintWindow = "Registrar Huella digital";
        /// <summary>
        /// Messages come in description and title pairs that the windows pass to MessageBox.Show,
        /// description first. Several titles share the same text but are kept separate, so each can
        /// be replaced on its own.
        /// </summary>
        private string MessageDescription_NoConnection = "No existe conexión al servidor, configura la conexión al servidor para continuar";
        private string MessageTitle_NoConnection = "Error de conexión";
        private string MessageTitle_NoServerConnection = "Sin conexión al servidor";
        private string MessageDescription_ClosingApp = "La aplicación se cerrará, no se puede continuar sin conexión al servidor";
        private string MessageTitle_ClosingApp = "Cerrando aplicación";
        private string MessageDescription_PINDisabled = "No está habilitada la autenticación con PIN";
        private string MessageTitle_PINDisabled = "Error";
        private string MessageDescription_FingerprintDisabled = "No está habilitada la autenticación con huella digital";
        private string MessageTitle_FingerprintDisabled = "Error";
        private string MessageDescription_FingerprintCapturedSuccess = "La huella digital se ha capturado correctamente!";
        private string MessageTitle_FingerprintCapturedSuccess = "Éxito";
        private string MessageDescription_FingerprintCapturedError = "Ha ocurrido un error, intente de nuevo";
        private string MessageTitle_FingerprintCapturedError = "Error";
        private string MessageDescription_NoFingerprintRegistered = "No tiene registrada su huella digital, ¿Desea registrarla ahora?";
        private string MessageTitle_NoFingerprintRegistered = "Sin huella registrada";
        private string MessageDescription_SettingsSavedSuccess = "Los datos se han guardado correctamente!";
        private string MessageTitle_SettingsSavedSuccess = "Éxito";
        private string MessageDescription_SettingsSavedError = "Ocurrió un error al guardar los datos";
        private string MessageTitle_SettingsSavedError = "Error";
        private string MessageDescription_NoSettingsExit = "Si no configura su conexión no podrá utilizar la aplicación y se cerrará inmediatamente, ¿Desea Salir?";
        private string MessageTitle_NoSettingsExit = "Confirmar";
        /// <summary>
        /// The camel-case properties only read and write the capitalised backing fields. There is
        /// no validation, so any value, including null, is stored as given and returned later.
        /// </summary>
        public bool api_connected {get{return Api_connected;} set{ Api_connected = value;}}
        public bool api {get{return Api;} set{ Api = value;}}
        public bool api_rfid {get{return Api_rfid;} set{ Api_rfid = value;}}
        public bool api_fingerprint {get{return Api_fingerprint;} set{ Api_fingerprint = value;}}
        public string serverTime {get{return ServerTime;} set{ ServerTime = value;}}
        /// <summary>
        /// Assigning daysName or monthsName swaps in the caller's list. Later changes to that list
        /// show up here, because no copy is made.
        /// </summary>
        public System.Collections.Generic.IList<string> daysName {get{return DaysName;} set{ DaysName = value;}}
        public System.Collections.Generic.IList<string> defaultDaysName {get{return DefaultDaysName;} set{ DefaultDaysName = value;}}
        public System.Collections.Generic.IList<string> monthsName {get{return MonthsName;} set{ MonthsName = value;}}
        public System.Collections.Generic.IList<string> defaultMonthsName {get{return DefaultMonthsName;} set{ DefaultMonthsName = value;}}
        public string date {get{return Date;} set{ Date = value;}}
        /// <summary>
        /// diferenciaDias and diferencia are independent values; setting one does not change the
        /// other.
        /// </summary>
        public TimeSpan diferenciaDias {get{return DiferenciaDias;}set{ DiferenciaDias = value;}}
        public TimeSpan diferencia {get{return Diferencia;}set{ Diferencia = value;}}
        public string label_Welcome {get{ return Label_Welcome; } set{ Label_Welcome = value;}}
        public string label_Success {get{ return Label_Success; } set{ Label_Success = value;}}
        public string label_ClockIn {get{ return Label_ClockIn; } set{ Label_ClockIn = value;}}
        public string label_ClockOut {get{ return Label_ClockOut; } set{ Label_ClockOut = value;}}
        public string label_PCAppDisabled {get{ return Label_PCAppDisabled; } set{ Label_PCAppDisabled = value;}}
        public string label_ServerConnected {get{ return Label_ServerConnected; } set{ Label_ServerConnected = value;}}
        public string label_ServerDayOfWeek {get{ return Label_ServerDayOfWeek; } set{ Label_ServerDayOfWeek = value;}}
        public string label_ServerHour {get{ return Label_ServerHour; } set{ Label_ServerHour = value;}}
        public string label_MonthDayYear {get{ return Label_MonthDayYear; } set{ Label_MonthDayYear = value;}}
        public string label_Entrada {get{ return Label_Entrada; } set{ Label_Entrada = value;}}
        public string label_Salida {get{ return Label_Salida; } set{ Label_Salida = value;}}
        public string label_ConfigureConnection {get{ return Label_ConfigureConnection; } set{ Label_ConfigureConnection = value;}}
        public string label_SettingsConfigureServerConnection {get{ return Label_SettingsConfigureServerConnection; } set{ Label_SettingsConfigureServerConnection = value;}}
        public string label_ServerUrl {get{ return Label_ServerUrl; } set{ Label_ServerUrl = value;}}
        public string label_ServerToken {get{ return Label_ServerToken; } set{ Label_ServerToken = value;}}
        public string label_Save {get{ return Label_Save; } set{ Label_Save = value;}}
        public string label_Cancel {get{ return Label_Cancel; } set{ Label_Cancel = value;}}
        public string label_PutYourFinger {get{ return Label_PutYourFinger; } set{ Label_PutYourFinger = value;}}
        public string label_MainWindowPCApp {get{ return Label_MainWindowPCApp; } set{ Label_MainWindowPCApp = value;}}
        public string label_SettingsWindow {get{ return Label_SettingsWindow; } set{ Label_SettingsWindow = value;}}
        public string label_FingerprintWindow {get{ return Label_FingerprintWindow; } set{ Label_FingerprintWindow = value;}}
        public string messageDescription_NoConnection {get{ return MessageDescription_NoConnection; } set{ MessageDescription_NoConnection = value;}}
        public string messageTitle_NoConnection {get{ return MessageTitle_NoConnection; } set{ MessageTitle_NoConnection = value;}}
        public string messageTitle_NoServerConnection {get{ return MessageTitle_NoServerConnection; } set{ MessageTitle_NoServerConnection = value;}}
        public string messageDescription_ClosingApp {get{ return MessageDescription_ClosingApp; } set{ MessageDescription_ClosingApp = value;}}
        public string messageTitle_ClosingApp {get{ return MessageTitle_ClosingApp; } set{ MessageTitle_ClosingApp = value;}}
        public string messageDescription_PINDisabled {get{ return MessageDescription_PINDisabled; } set{ MessageDescription_PINDisabled = value;}}
        public string messageTitle_PINDisabled {get{ return MessageTitle_PINDisabled; } set{ MessageTitle_PINDisabled = value;}}
        public string messageDescription_FingerprintDisabled {get{ return MessageDescription_FingerprintDisabled; } set{ MessageDescription_FingerprintDisabled = value;}}
        public string messageTitle_FingerprintDisabled {get{ return MessageTitle_FingerprintDisabled; } set{ MessageTitle_FingerprintDisabled = value;}}
        public string messageDescription_FingerprintCapturedSuccess {get{ return MessageDescription_FingerprintCapturedSuccess; } set{ MessageDescription_FingerprintCapturedSuccess = value;}}
        public string messageTitle_FingerprintCapturedSuccess {get{ return MessageTitle_FingerprintCapturedSuccess; } set{ MessageTitle_FingerprintCapturedSuccess = value;}}
        public string messageDescription_FingerprintCapturedError {get{ return MessageDescription_FingerprintCapturedError; } set{ MessageDescription_FingerprintCapturedError = value;}}
        public string messageTitle_FingerprintCapturedError {get{ return MessageTitle_FingerprintCapturedError; } set{ MessageTitle_FingerprintCapturedError = value;}}
        public string messageDescription_NoFingerprintRegistered {get{ return MessageDescription_NoFingerprintRegistered; } set{ MessageDescription_NoFingerprintRegistered = value;}}
        public string messageTitle_NoFingerprintRegistered {get{ return MessageTitle_NoFingerprintRegistered; } set{ MessageTitle_NoFingerprintRegistered = value;}}
        public string messageDescription_SettingsSavedSuccess {get{ return MessageDescription_SettingsSavedSuccess; } set{ MessageDescription_SettingsSavedSuccess = value;}}
        public string messageTitle_SettingsSavedSuccess {get{ return MessageTitle_SettingsSavedSuccess; } set{ MessageTitle_SettingsSavedSuccess = value;}}
        public string messageDescription_SettingsSavedError {get{ return MessageDescription_SettingsSavedError; } set{ MessageDescription_SettingsSavedError = value;}}
        public string messageTitle_SettingsSavedError {get{ return MessageTitle_SettingsSavedError; } set{ MessageTitle_SettingsSavedError = value;}}
        public string messageDescription_NoSettingsExit {get{ return MessageDescription_NoSettingsExit; } set{ MessageDescription_NoSettingsExit = value;}}
        public string messageTitle_NoSettingsExit {get{ return MessageTitle_NoSettingsExit; } set{ MessageTitle_NoSettingsExit = value;}}
    }
}
