/*
 * Runs an attendance clock window that posts clock-in and clock-out events to an HTTP API, mirrors
 * the employee list into the SQLite file test.db, and identifies employees by fingerprint through
 * DPUruNet or by a typed ID. Once the stored token and URL pass a check, a half-second timer
 * drives the display and a one-minute timer pulls settings, then employees, and diffs the
 * employees into SQLite. A fingerprint match or a typed ID goes through registrarEntradaSalida,
 * whose reply is staged in shared fields that the display timer shows and later hides. While the
 * enrollment window in the fingerprint field is open, captures are registered instead of matched.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DPUruNet;
using Newtonsoft.Json;


namespace SharkClock32
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// True selects clock-in ("timein") and false selects clock-out ("timeout") for both the
        /// fingerprint path and the typed ID path; the two mode buttons set it.
        /// </summary>
        public bool entrada;
        /// <summary>
        /// Half-second timer that repaints the date and time and counts how long an attendance
        /// message stays on screen.
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// One-minute timer that resyncs settings and employees from the API.
        /// </summary>
        private DispatcherTimer timerBDD = new DispatcherTimer();
        /// <summary>
        /// Readers found at startup; only the first one is opened and captured from.
        /// </summary>
        private ReaderCollection listaLectores;
        private Reader lectorSeleccionado;
        private int count = 0;
        /// <summary>
        /// Template rebuilt from a stored fingerprint row during matching; it is compared against
        /// secondFinger, the template of the live capture.
        /// </summary>
        Fmd firstFinger;
        Fmd secondFinger;
        /// <summary>
        /// The top of the comparison score range.
        /// </summary>
        const int PROBABILITY_ONE = int.MaxValue;
        /// <summary>
        /// Set when a stored fingerprint matches the live capture; cleared at the start of each
        /// capture so every search starts unmatched.
        /// </summary>
        private bool encontrado = false;
        /// <summary>
        /// Rows loaded from SQLite by cargarBaseDatos; checkCambiosBDDLocal compares them with
        /// listaEmpleadosAPI to decide which rows to delete and insert.
        /// </summary>
        private IList<Employee> listaEmpleadosLocal = null;
        private Employees listaEmpleadosAPI = null;
        /// <summary>
        /// mensajeAbierto, contador and mensajeMostrado together time the attendance message:
        /// registrarEntradaSalida opens it, and the display timer shows it once and then hides it
        /// when contador reaches five.
        /// </summary>
        private bool mensajeAbierto = false;
        private int contador = 0;
        /// <summary>
        /// Latest attendance reply, waiting for the display timer to show it.
        /// </summary>
        private attendanceResponse respuesta;
        /// <summary>
        /// Enrollment window; while it is non-null, OnCaptured sends captures to guardarFingerprint
        /// instead of matching them, and cerrarFingerprintWindow sets it back to null.
        /// </summary>
        private fingerprint fingerprint;
        private settings settings;
        private bool mensajeMostrado = false;
        /// <summary>
        /// Token and base URL taken from the newest settings row; both stay empty when the table
        /// has no rows.
        /// </summary>
        private string api_token = "";
        private string url = "";
        /// <summary>
        /// Flags copied from the server settings on every sync: api gates the employee download,
        /// api_rfid the typed ID, api_fingerprint the reader path, and api_connected picks which
        /// error text is shown when a feature is off.
        /// </summary>
        private bool api_connected;
        private bool api;
        private bool api_rfid;
        private bool api_fingerprint;
        /// <summary>
        /// Server-provided labels, messages and clock offsets; it is replaced as a whole on each
        /// settings sync and holds a default instance until the first one.
        /// </summary>
        public ResultSettingsAPI configuracion = new ResultSettingsAPI();

        /// <summary>
        /// The token check runs before any timer starts, so with no reachable server the window can
        /// only open the settings dialog or close.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            this.entrada = true;
            // Focus goes to the ID box so typed IDs land there without a click.
            this.clockTxtID.Focus();
            if (checarApiToken())
            {
                this.inicializar();  
            }
            else
            {
                if (MessageBox.Show(configuracion.messageDescription_NoConnection, configuracion.messageTitle_NoConnection, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
                {
                    // settings must be assigned before getSettingsApiUrl, which fills the dialog's
                    // boxes with the current token and URL.
                    this.settings = new settings(this);
                    this.getSettingsApiUrl();
                    this.settings.ShowDialog();
                }
                else
                {
                    MessageBox.Show(configuracion.messageDescription_ClosingApp, configuracion.messageTitle_ClosingApp, MessageBoxButton.OK, MessageBoxImage.Error);
                    Close();
                }
            }
        }

        /// <summary>
        /// Each call attaches the tick handlers again, so a second call would make every tick do
        /// its work twice.
        /// </summary>
        public void inicializar()
        {
            this.dispatcherTimer.Tick += new EventHandler(this.dispatcherTimer_Tick);
            this.dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            this.dispatcherTimer.Start();

            this.timerBDD.Tick += new EventHandler(this.timerBDD_Tick);
            this.timerBDD.Interval = new TimeSpan(0, 1, 0);
            this.timerBDD.Start();

            // Runs one sync right away so labels, offsets and the employee table are ready without
            // waiting a full minute for the first tick.
            this.timerBDD_Tick(this, EventArgs.Empty);
            // The reader is set up after the first sync has set api_fingerprint, which OnCaptured
            // checks on every capture.
            this.inicializarLector();
        }

        /// <summary>
        /// Repeats the token check after new settings were saved. On success it starts the timers
        /// and closes the settings window, so this.settings must already hold that dialog. On
        /// failure it refills the dialog's boxes and leaves it open, or it closes the app.
        /// </summary>
        public void reinicializar()
        {
            if (this.checarApiToken())
            {
                this.inicializar();
                this.settings.Close();
            }
            else
            {
                if (MessageBox.Show(configuracion.messageDescription_NoConnection, configuracion.messageTitle_NoConnection, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
                {
                    this.getSettingsApiUrl();
                }
                else
                {
                    MessageBox.Show(configuracion.messageDescription_ClosingApp, configuracion.messageTitle_ClosingApp, MessageBoxButton.OK, MessageBoxImage.Error);
                    Close();
                }
            }
        }

        /// <summary>
        /// Date fields come from the local date shifted by the whole days of diferenciaDias, and
        /// the time comes from the local time of day shifted by diferencia. The display follows the
        /// server without changing the system clock.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            String[] parts = configuracion.date.Split('/');
            DateTime dateTime;
            var dateActual = DateTime.Now;
            // Only whole days are added; for example, a server date one day ahead of today gives
            // diferenciaDias.Days of 1, so the next day's name and date are shown.
            dateActual=dateActual.AddDays(configuracion.diferenciaDias.Days);
            // DayOfWeek counts Sunday as 0, so daysName and defaultDaysName are indexed
            // Sunday-first.
            var indexDay = (int)dateActual.DayOfWeek;
            var day = dateActual.Day;
            var month = dateActual.Month;
            var year = dateActual.Year;
            
            // Uses the server's day names when it sent any, otherwise the defaults, and
            // upper-cases only the first letter.
            this.clockNombreDiaHoy.Text = configuracion.daysName.Count > 0 ? (configuracion.daysName[indexDay][0].ToString().ToUpper() + configuracion.daysName[indexDay].Substring(1)) : (configuracion.defaultDaysName[indexDay][0].ToString().ToUpper() + configuracion.defaultDaysName[indexDay].Substring(1));
            dateActual = DateTime.Now;
            // Formatting and parsing back keeps only the time of day, on today's date, and drops
            // milliseconds; for example, 10:00:00 AM with a diferencia of five minutes displays as
            // 10:05:00 AM.
            dateTime = Convert.ToDateTime(dateActual.ToString("hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture));
            this.clockHoraHoy.Text = dateTime.Add(configuracion.diferencia).ToString("hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture);
            // month runs from 1 to 12, so month-1 indexes a January-first list of twelve names.
            this.clockMesDiaAnio.Text = configuracion.monthsName.Count > 0 ? (configuracion.monthsName[month-1] + " " + day.ToString() + ", " + year.ToString()) : (configuracion.defaultMonthsName[month - 1] + " " + day.ToString() + ", " + year.ToString());

            // On the first tick after registrarEntradaSalida opens a message, contador is 0, so
            // the message is shown once. Ticks two to five only count. On the sixth tick contador
            // is 5, so both panels are hidden and the flags reset, which keeps the message up for
            // about 2.5 seconds at 500 ms per tick.
            if (this.mensajeAbierto)
            {
                if (this.contador == 5)
                {
                    this.clockErrorMsg.Visibility = Visibility.Hidden;
                    this.clockSuccessMsg.Visibility = Visibility.Hidden;
                    this.contador = 0;
                    this.mensajeAbierto = false;
                    this.mensajeMostrado = false;
                }
                else
                {
                    // mensajeMostrado keeps ShowMensaje from rebuilding the panel on every tick
                    // while the message stays open.
                    if (!this.mensajeMostrado)
                    {
                        this.mensajeMostrado = true;
                        this.ShowMensaje(this.respuesta);
                    }
                }
                // This also runs right after a reset, leaving contador at 1;
                // registrarEntradaSalida sets it back to 0 before the next message.
                this.contador++;
            }
        }

        private void timerBDD_Tick(object sender, System.EventArgs e)
        {
            // A server that is down or answers with an error leaves the last synced data in place
            // until the next tick.
            try
            {
                // Settings go first because they set the api and api_connected flags that
                // refreshTimerBDD branches on.
                this.refreshSettingsBDD();
                this.refreshTimerBDD();
            }
            catch (Exception)
            {
                this.clockLabelActualizado.Text = configuracion.messageTitle_NoServerConnection;
            }
        }

        /// <summary>
        /// Reloads the SQLite copy, downloads the full employee list with the stored token and
        /// hands both to checkCambiosBDDLocal. Any network, parse or database error propagates to
        /// timerBDD_Tick.
        /// </summary>
        public void refreshTimerBDD()
        {
            if (this.api == true)
            {
                // The local list must be fresh before the diff, since checkCambiosBDDLocal
                // compares against it.
                this.cargarBaseDatos();

                var cadena = string.Format("" + this.url + "/api/getEmployees");
                getEmployees param = new getEmployees();
                param.api_token = this.api_token;
                var json = JsonConvert.SerializeObject(param);
                WebRequest request = WebRequest.Create(cadena);
                request.Method = "POST";
                request.ContentType = "application/json";
                using (StreamWriter stream = new StreamWriter(request.GetRequestStream()))
                {
                    stream.Write(json);
                }
                StreamReader reader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream());
                String responseString = reader.ReadToEnd();
                reader.Close();
                Employees dataRequest = JsonConvert.DeserializeObject<Employees>(responseString);
                this.listaEmpleadosAPI = dataRequest;
                this.checkCambiosBDDLocal();
            }
            else
            {
                // With the download turned off, the status label shows the lost-connection text
                // when the server reports api_connected and the app-disabled text otherwise.
                if(this.api_connected == true)
                {
                    this.clockLabelActualizado.Text = configuracion.messageTitle_NoServerConnection;
                }
                else
                {
                    this.clockLabelActualizado.Text = configuracion.label_PCAppDisabled;
                }
                
            }
        }

        /// <summary>
        /// Posts the token to getSettings and takes the first settings entry, or a default instance
        /// when the server sends none. The request body reuses getEmployees with only its token
        /// set. Errors propagate to timerBDD_Tick.
        /// </summary>
        public void refreshSettingsBDD()
        {
            var cadena = string.Format("" + this.url + "/api/getSettings");
            getEmployees param = new getEmployees();
            param.api_token = this.api_token;
            var json = JsonConvert.SerializeObject(param);
            WebRequest request = WebRequest.Create(cadena);
            request.Method = "POST";
            request.ContentType = "application/json";
            using (StreamWriter stream = new StreamWriter(request.GetRequestStream()))
            {
                stream.Write(json);
            }
            StreamReader reader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream());
            String responseString = reader.ReadToEnd();
            reader.Close();
            SettingsAPI dataRequest = JsonConvert.DeserializeObject<SettingsAPI>(responseString);
            // A reply without result throws here and ends in the caller's catch.
            if (dataRequest.result.settings != null) 
            {
                this.configuracion = dataRequest.result.settings[0];
            }
            else
            {
                this.configuracion = new ResultSettingsAPI();
            }
            this.api_connected=configuracion.api_connected;
            this.api=configuracion.api;
            this.api_rfid=configuracion.api_rfid;
            this.api_fingerprint=configuracion.api_fingerprint;

            // Replacing configuracion discards the object that held the earlier offsets, so they
            // are recomputed here together with the button labels.
            this.actualizarIdiomaControles();
        }

        /// <summary>
        /// Sets the translated labels and derives the two clock offsets from the server's reported
        /// time and date.
        /// </summary>
        public void actualizarIdiomaControles()
        {
            this.clockBtnEntrada.Content = this.configuracion.label_Entrada;

            // Both sides parse to today's date, so diferencia is a time-of-day gap; for example, a
            // server time of 10:05:00 against a local 10:00:00 gives +00:05:00.
            DateTime actualClocktime = Convert.ToDateTime(DateTime.Now.ToString("hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture));
            DateTime serverTime = Convert.ToDateTime(configuracion.serverTime);
            TimeSpan result = serverTime.Subtract(actualClocktime);
            this.configuracion.diferencia = result;

            // diferenciaDias is the server date minus local midnight; a server date equal to today
            // gives zero, and dispatcherTimer_Tick uses only its Days part.
            DateTime actualDateTime = DateTime.Today;
            DateTime serverDateTime = Convert.ToDateTime(configuracion.date);
            TimeSpan resultDate = serverDateTime.Subtract(actualDateTime);
            this.configuracion.diferenciaDias = resultDate;

            this.clockBtnSalida.Content = this.configuracion.label_Salida;
            this.ConfigurarBtn.Content = this.configuracion.label_ConfigureConnection;
            this.Title = this.configuracion.label_MainWindowPCApp;

        }

        /// <summary>
        /// Opens test.db and runs the query but reads no rows, leaving listaEmpleadosLocal as a new
        /// empty list. The next refreshTimerBDD reloads it through cargarBaseDatos before diffing.
        /// </summary>
        public void cargarTablaEmpleados()
        {
            string query = "SELECT * FROM employees";
            using (SQLiteConnection sqliteCon = new SQLiteConnection("Data Source=" + "test.db" + ";Version=3;Compress=True;"))
            {
                sqliteCon.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, sqliteCon))
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    this.listaEmpleadosLocal = new List<Employee>();
                }
                sqliteCon.Close();
            }
        }

        /// <summary>
        /// Loads the newest settings row, then checks the token and URL by posting to getEmployees.
        /// Success means the request returned and the body parsed; any exception, including one
        /// from an empty or malformed URL, returns false.
        /// </summary>
        public bool checarApiToken()
        {
            bool respuesta = false;
            try
            {
                // Descending id order together with the break below keeps only the newest row, so
                // the last insert made by actualizarApiUrl wins.
                string q = "SELECT api_token,url from settings order by id desc";
                using (SQLiteConnection sqliteCon = new SQLiteConnection("Data Source=" + "test.db" + ";Version=3;Compress=True;"))
                {
                    sqliteCon.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(q, sqliteCon))
                    using (SQLiteDataReader read = cmd.ExecuteReader())
                    {
                        while (read.Read())
                        {
                            this.api_token = Convert.ToString(read[0]);
                            this.url= Convert.ToString(read[1]);
                            break;
                        }
                    }
                    sqliteCon.Close();
                }
                var cadena = string.Format(""+ this.url + "/api/getEmployees");
                getEmployees param = new getEmployees();
                param.api_token = this.api_token;
                var json = JsonConvert.SerializeObject(param);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(cadena);
                request.Method = "POST";
                request.ContentType = "application/json";

                // add post data to request 
                using (StreamWriter stream = new StreamWriter(request.GetRequestStream()))
                {
                    stream.Write(json);
                }
                StreamReader reader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream());
                String responseString = reader.ReadToEnd();
                reader.Close();
                // The parsed list is discarded; parsing only has to succeed for the check to pass.
                Employees dataRequest = JsonConvert.DeserializeObject<Employees>(responseString);
                respuesta=true;
            }
            catch (Exception)
            {
                respuesta = false;
            }
            return respuesta;
        }

        /// <summary>
        /// Requires this.settings to be assigned; copies the current token and URL into its text
        /// boxes.
        /// </summary>
        public void getSettingsApiUrl()
        {
            this.settings.clockTxtSettingsToken.Text = this.api_token;
            this.settings.clockTxtSettingsUrl.Text = this.url;
        }

        /// <summary>
        /// Columns are read by position, so this mapping must match the employees table and the
        /// insert column list in actualizarBDDLocal. Index 2 is idno, 6 is firstname and 10 is the
        /// fingerprint XML that OnCaptured also reads.
        /// </summary>
        public void cargarBaseDatos()
        {
            string query = "SELECT * FROM employees";
            using (SQLiteConnection sqliteCon = new SQLiteConnection("Data Source=" + "test.db" + ";Version=3;Compress=True;"))
            {
                sqliteCon.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, sqliteCon))
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    this.listaEmpleadosLocal = new List<Employee>();
                    while (reader.Read())
                    {
                        Employee employee = new Employee();
                        employee.id = Convert.ToInt32(reader[0]);
                        employee.reference = Convert.ToInt32(reader[1]);
                        employee.idno = Convert.ToString(reader[2]);
                        employee.leaveprivilege = Convert.ToInt32(reader[3]);
                        // A null or unparseable date throws here, which aborts the whole sync in
                        // timerBDD_Tick.
                        employee.cd_created_at = Convert.ToDateTime(reader[4]);
                        employee.cd_updated_at = Convert.ToDateTime(reader[5]);
                        employee.firstname = Convert.ToString(reader[6]);
                        employee.middlename = Convert.ToString(reader[7]);
                        employee.lastname = Convert.ToString(reader[8]);
                        employee.gender = Convert.ToString(reader[9]);
                        employee.fingerprint = Convert.ToString(reader[10]);
                        employee.employmentstatus = Convert.ToString(reader[11]);
                        employee.employmenttype = Convert.ToString(reader[12]);
                        employee.p_created_at = Convert.ToDateTime(reader[13]);
                        employee.p_updated_at = Convert.ToDateTime(reader[14]);
                        this.listaEmpleadosLocal.Add(employee);
                    }
                }
                sqliteCon.Close();
            }
        }

        /// <summary>
        /// Diffs API employees against local rows by id, and only when api_connected is set.
        /// Changed rows are deleted and reinserted, new ids are inserted and missing ids are
        /// deleted. For example, local ids 1 and 2 against API ids 1 (with a newer p_updated_at)
        /// and 3 give deletions 1 and 2 and inserts 1 and 3.
        /// </summary>
        public void checkCambiosBDDLocal()
        {
            if (this.api_connected == true)
            {
                IList<Employee> listaApi = this.listaEmpleadosAPI.result.employees;
                List<int> ListaIdAPI = new List<int>();
                List<int> ListaIdLocal = new List<int>();
                IList<Employee> ListaIdEliminar = new List<Employee>();
                IList<Employee> ListaIdActualizar = new List<Employee>();
                for (int i = 0; i < listaApi.Count; i++)
                {
                    ListaIdAPI.Add(listaApi[i].id);
                }
                if (this.listaEmpleadosLocal.Count == 0)
                {
                    // An empty local table takes the whole API list as inserts and deletes
                    // nothing.
                    ListaIdActualizar = this.listaEmpleadosAPI.result.employees;
                }
                else
                {
                    for (int i = 0; i < this.listaEmpleadosLocal.Count; i++)
                    {
                        ListaIdLocal.Add(this.listaEmpleadosLocal[i].id);
                    }
                    for (int i = 0; i < listaApi.Count; i++)
                    {
                        for (int j = 0; j < this.listaEmpleadosLocal.Count; j++)
                        {
                            if (listaApi[i].id == this.listaEmpleadosLocal[j].id)
                            {
                                // A difference in either p_updated_at or cd_updated_at marks the
                                // row as changed; it goes to both lists so the old row is removed
                                // before the new one is written.
                                if (listaApi[i].p_updated_at != this.listaEmpleadosLocal[j].p_updated_at || listaApi[i].cd_updated_at != this.listaEmpleadosLocal[j].cd_updated_at)
                                {
                                    ListaIdEliminar.Add(listaApi[i]);
                                    ListaIdActualizar.Add(listaApi[i]);
                                }
                            }
                        }
                    }
                    for (int i = 0; i < ListaIdAPI.Count; i++)
                    {
                        // ListaIdAPI was built in listaApi order, so index i points to the same
                        // employee in both lists.
                        if (!ListaIdLocal.Contains(ListaIdAPI[i]))
                        {
                            ListaIdActualizar.Add(listaApi[i]);
                        }
                    }
                    for (int i = 0; i < ListaIdLocal.Count; i++)
                    {
                        // ListaIdLocal was built in listaEmpleadosLocal order, so index i
                        // addresses the same row in both.
                        if (!ListaIdAPI.Contains(ListaIdLocal[i]))
                        {
                            ListaIdEliminar.Add(this.listaEmpleadosLocal[i]);
                        }
                    }
                }
                this.actualizarBDDLocal(ListaIdActualizar, ListaIdEliminar);
            }
        }

        /// <summary>
        /// Deletes run before inserts, so a changed employee's old row is gone before its new row
        /// is written. Afterwards the status label is stamped with the local time and
        /// cargarTablaEmpleados runs.
        /// </summary>
        public void actualizarBDDLocal(IList<Employee> nuevos, IList<Employee> eliminados)
        {
            string query = "insert into employees (id,reference,idno,leaveprivilege,cd_created_at,cd_updated_at,firstname,middlename,lastname,gender,fingerprint,employmentstatus,employmenttype,p_created_at,p_updated_at) values ";
            string query_del = "delete from employees where ";
            if (eliminados.Count > 0)
            {
                for (int i = 0; i < eliminados.Count; i++)
                {
                    // ids are integers, so only digits enter the statement text.
                    query_del += "id=" + eliminados[i].id.ToString() + " or ";
                }
                // Drops the trailing " or "; for ids 4 and 9 the statement ends as "id=4 or id=9".
                query_del = query_del.Substring(0, query_del.Length - 4);
                this.ejecutarQuery(query_del);
            }
            if (nuevos.Count > 0)
            {
                // One parameterized statement is run once per row, inside a single transaction, by
                // the two-argument ejecutarQuery.
                query += "(@id,@reference,@idno,@leaveprivilege,@cd_created_at,@cd_updated_at,@firstname,@middlename,@lastname,@gender,@fingerprint,@employmentstatus,@employmenttype,@p_created_at,@p_updated_at)";
                IList<Dictionary<string, object>> filas = new List<Dictionary<string, object>>();
                for (int i = 0; i < nuevos.Count; i++)
                {
                    Dictionary<string, object> fila = new Dictionary<string, object>();
                    fila.Add("@id", nuevos[i].id);
                    fila.Add("@reference", nuevos[i].reference);
                    // Null strings are stored as empty strings; OnCaptured skips rows whose
                    // fingerprint is empty.
                    fila.Add("@idno", nuevos[i].idno ?? "");
                    fila.Add("@leaveprivilege", nuevos[i].leaveprivilege);
                    // Dates are written as text that cargarBaseDatos parses back; seconds are the
                    // finest unit kept.
                    fila.Add("@cd_created_at", nuevos[i].cd_created_at.ToString("yyyy-MM-dd HH:mm:ss"));
                    fila.Add("@cd_updated_at", nuevos[i].cd_updated_at.ToString("yyyy-MM-dd HH:mm:ss"));
                    fila.Add("@firstname", nuevos[i].firstname ?? "");
                    fila.Add("@middlename", nuevos[i].middlename ?? "");
                    fila.Add("@lastname", nuevos[i].lastname ?? "");
                    fila.Add("@gender", nuevos[i].gender ?? "");
                    fila.Add("@fingerprint", nuevos[i].fingerprint ?? "");
                    fila.Add("@employmentstatus", nuevos[i].employmentstatus ?? "");
                    fila.Add("@employmenttype", nuevos[i].employmenttype ?? "");
                    fila.Add("@p_created_at", nuevos[i].p_created_at.ToString("yyyy-MM-dd HH:mm:ss"));
                    fila.Add("@p_updated_at", nuevos[i].p_updated_at.ToString("yyyy-MM-dd HH:mm:ss"));
                    filas.Add(fila);
                }
                this.ejecutarQuery(query, filas);
            }
            var dateActual = DateTime.Now;
            this.clockLabelActualizado.Text = configuracion.label_ServerConnected+ ": " + dateActual.ToString();
            this.cargarTablaEmpleados();
        }

        /// <summary>
        /// Appends a row rather than replacing one, so earlier rows stay and checarApiToken reads
        /// the newest. Failures are shown in a message box and return false.
        /// </summary>
        public bool actualizarApiUrl(string nuevoUrl,string nuevoToken)
        {
            string query = "insert into settings (api_token,url) values (@api_token,@url)";
            try {
                IList<Dictionary<string, object>> filas = new List<Dictionary<string, object>>();
                Dictionary<string, object> fila = new Dictionary<string, object>();
                fila.Add("@api_token", nuevoToken ?? "");
                fila.Add("@url", nuevoUrl ?? "");
                filas.Add(fila);
                this.ejecutarQuery(query, filas);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Runs an unparameterized statement on its own connection; exceptions propagate to the
        /// caller.
        /// </summary>
        public void ejecutarQuery(string query)
        {
            using (SQLiteConnection sqliteCon = new SQLiteConnection("Data Source=" + "test.db" + ";Version=3;New=True;Compress=True;"))
            {
                sqliteCon.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, sqliteCon))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Binds each dictionary's keys as parameter names and runs the statement once per row.
        /// Commit happens only after every row succeeds; a failure before that leaves the
        /// transaction uncommitted, so disposing it rolls the rows back.
        /// </summary>
        private void ejecutarQuery(string query, IList<Dictionary<string, object>> filas)
        {
            using (SQLiteConnection sqliteCon = new SQLiteConnection("Data Source=" + "test.db" + ";Version=3;New=True;Compress=True;"))
            {
                sqliteCon.Open();
                using (SQLiteTransaction transaccion = sqliteCon.BeginTransaction())
                using (SQLiteCommand command = new SQLiteCommand(query, sqliteCon, transaccion))
                {
                    foreach (Dictionary<string, object> fila in filas)
                    {
                        // Clears the previous row's bindings so each execution carries only its
                        // own values.
                        command.Parameters.Clear();
                        foreach (KeyValuePair<string, object> parametro in fila)
                        {
                            command.Parameters.AddWithValue(parametro.Key, parametro.Value);
                        }
                        command.ExecuteNonQuery();
                    }
                    transaccion.Commit();
                }
            }
        }

        /// <summary>
        /// With no reader attached nothing is opened and captures never arrive; otherwise only the
        /// first reader found is used.
        /// </summary>
        public void inicializarLector()
        {
            this.listaLectores = ReaderCollection.GetReaders();

            if (this.listaLectores.Count > 0)
            {
                this.lectorSeleccionado = this.listaLectores[0];

                this.SendMessage(Action.SendMessage, "Lector listo");
                this.SendMessage(Action.SendMessage, "Esperando lectura...");

                // The capture callback is attached only after the reader opens successfully.
                if (this.abrirLector())
                {
                    this.iniciarLecturaAsync(this.OnCaptured);
                }
            }
        }

        /// <summary>
        /// Reader callback for each capture. With no enrollment window open, it builds an ANSI
        /// template from the capture and compares it with a template rebuilt from each stored
        /// fingerprint in SQLite, stopping at the first match; otherwise it sends the capture's XML
        /// to guardarFingerprint. Any failure is reported through SendMessage and the capture is
        /// dropped.
        /// </summary>
        public void OnCaptured(CaptureResult captureResult)
        {
            if (api_fingerprint == true)
            {
                try
                {
                    // A canceled capture returns quietly; other bad results throw into the catch
                    // below.
                    if (!this.CheckCaptureResult(captureResult)) return;
                    this.encontrado = false;

                    this.SendMessage(Action.SendMessage, "Huella capturada");

                    DataResult<Fmd> resultConversion = FeatureExtraction.CreateFmdFromFid(captureResult.Data, Constants.Formats.Fmd.ANSI);
                    // Serialized before matching so that, when enrolling, the capture is sent in
                    // the same XML form that the fingerprint column stores.
                    string rawHuella = Fid.SerializeXml(captureResult.Data);

                    if (resultConversion.ResultCode != Constants.ResultCode.DP_SUCCESS)
                    {
                        throw new Exception("" + resultConversion.ResultCode);
                    }


                    if (this.fingerprint == null)
                    {
                        string query = "SELECT * FROM employees";
                        using (SQLiteConnection sqliteCon = new SQLiteConnection("Data Source=" + "test.db" + ";Version=3;Compress=True;"))
                        {
                            sqliteCon.Open();
                            using (SQLiteCommand command = new SQLiteCommand(query, sqliteCon))
                            using (SQLiteDataReader reader = command.ExecuteReader())
                            {
                                // The live template is set once and compared against every stored
                                // row.
                                this.secondFinger = resultConversion.Data;

                                while (reader.Read())
                                {
                                    string huella = Convert.ToString(reader[10]);
                                    // Rows without a stored fingerprint are skipped.
                                    if (huella != "")
                                    {
                                        Fid fid = Fid.DeserializeXml(huella);
                                        resultConversion = FeatureExtraction.CreateFmdFromFid(fid, Constants.Formats.Fmd.ANSI);
                                        this.firstFinger = resultConversion.Data;

                                        CompareResult resultCompare = Comparison.Compare(firstFinger, 0, secondFinger, 0);
                                        if (resultCompare.ResultCode != Constants.ResultCode.DP_SUCCESS)
                                        {
                                            throw new Exception("" + resultCompare.ResultCode);
                                        }
                                        // A score below int.MaxValue / 100000, which is 21474 in
                                        // integer division, counts as a match, so lower scores
                                        // mean closer prints.
                                        if (resultCompare.Score < (PROBABILITY_ONE / 100000))
                                        {
                                            this.SendMessage(Action.SendMessage, "Bienvenido " + Convert.ToString(reader[6]));
                                            // Column 2 is idno, the same key the typed ID path
                                            // sends; entrada picks timein or timeout.
                                            this.registrarEntradaSalida(Convert.ToString(reader[2]), (this.entrada == true ? "timein" : "timeout"), "", "");
                                            this.encontrado = true;
                                            // The first match ends the search, so if two rows hold
                                            // matching prints, the earlier row read wins.
                                            break;
                                        }
                                        this.count = 0;
                                    }
                                }
                            }
                            sqliteCon.Close();
                        }
                        if (this.encontrado == false)
                        {
                            this.SendMessage(Action.SendMessage, "Usuario no encontrado, intente de nuevo");
                        }
                        else
                        {
                            this.encontrado = false;
                        }
                        this.SendMessage(Action.SendMessage, "Esperando lectura...");
                    }
                    else
                    {
                        this.guardarFingerprint(rawHuella);
                    }
                }
                catch (Exception err)
                {
                    this.SendMessage(Action.SendMessage, "Ocurrió un error, intente de nuevo" + err.ToString());
                }
            }
            else
            {
                // When the reader path is turned off, the message shown depends on whether the
                // server reports a connection.
                if(this.api_connected == true)
                {
                    MessageBox.Show(configuracion.messageDescription_FingerprintDisabled, configuracion.messageTitle_FingerprintDisabled, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show(configuracion.messageDescription_NoConnection, configuracion.messageTitle_NoConnection, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Posts the enrolling employee's id and the capture XML. On success it closes the
        /// enrollment window, which clears this.fingerprint and returns OnCaptured to matching. On
        /// an error reply the window stays open so another capture can be tried. Network errors
        /// propagate to OnCaptured's catch.
        /// </summary>
        public void guardarFingerprint(string huella)
        {
            var cadena = string.Format("" + this.url + "/api/registerFingerprint");
            fingerprintData param = new fingerprintData();
            // this.fingerprint must be non-null here, which OnCaptured checks before calling.
            param.employeeId = this.fingerprint.idUsuario;
            param.fingerprint = huella;
            param.api_token = this.api_token;
            var json = JsonConvert.SerializeObject(param);

            WebRequest request = WebRequest.Create(cadena);
            request.Method = "POST";
            request.ContentType = "application/json";

            // add post data to request 
            using (StreamWriter stream = new StreamWriter(request.GetRequestStream()))
            {
                stream.Write(json);
            }
            StreamReader reader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream());
            String responseString = reader.ReadToEnd();
            reader.Close();
            fingerprintResponse dataRequest = JsonConvert.DeserializeObject<fingerprintResponse>(responseString);
            if (dataRequest.error == false)
            {
                this.cerrarFingerprintWindow();
                MessageBox.Show(configuracion.messageDescription_FingerprintCapturedSuccess, configuracion.messageTitle_FingerprintCapturedSuccess);
            }
            else
            {
                MessageBox.Show(configuracion.messageDescription_FingerprintCapturedError, configuracion.messageTitle_FingerprintCapturedError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns false only for a capture with a success code, no data and a canceled quality;
        /// any other failed code or missing data throws.
        /// </summary>
        public bool CheckCaptureResult(CaptureResult captureResult)
        {
            if (captureResult.Data == null || captureResult.ResultCode != Constants.ResultCode.DP_SUCCESS)
            {
                if (captureResult.ResultCode != Constants.ResultCode.DP_SUCCESS)
                {
                    throw new Exception("" + captureResult.ResultCode);
                }
                if (captureResult.Quality != Constants.CaptureQuality.DP_QUALITY_CANCELED)
                {
                    throw new Exception("Quality - " + captureResult.Quality);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the reader with cooperative priority; a failed open is shown and returns false, so
        /// no callback is attached.
        /// </summary>
        public bool abrirLector()
        {
            Constants.ResultCode resultadoLectura = this.lectorSeleccionado.Open(Constants.CapturePriority.DP_PRIORITY_COOPERATIVE);
            if (resultadoLectura != Constants.ResultCode.DP_SUCCESS)
            {
                MessageBox.Show("Error " + resultadoLectura);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Subscribes the handler before starting the capture, so the handler is in place before
        /// any capture can arrive; each call adds another subscription.
        /// </summary>
        public bool iniciarLecturaAsync(Reader.CaptureCallback OnCaptured)
        {
            this.lectorSeleccionado.On_Captured += new Reader.CaptureCallback(OnCaptured);
            if(!this.CaptureFingerAsync())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the reader status first, then starts a capture at the first resolution the reader
        /// reports; errors are shown and return false.
        /// </summary>
        public bool CaptureFingerAsync()
        {
            try
            {
                this.GetStatus();

                Constants.ResultCode captureResult = this.lectorSeleccionado.CaptureAsync(Constants.Formats.Fid.ANSI, Constants.CaptureProcessing.DP_IMG_PROC_DEFAULT, this.lectorSeleccionado.Capabilities.Resolutions[0]);
                if (captureResult != Constants.ResultCode.DP_SUCCESS)
                {
                    throw new Exception("" + captureResult);
                }
                return true;
            }
            catch (Exception Ex)
            {
                MessageBox.Show("Error " + Ex.Message);
                return false;
            }
        }

        /// <summary>
        /// A busy reader gets one 50 ms pause and is not checked again; a reader that needs
        /// calibration is calibrated; any state other than ready throws.
        /// </summary>
        public void GetStatus()
        {
            Constants.ResultCode result = this.lectorSeleccionado.GetStatus();

            if (Constants.ResultCode.DP_SUCCESS != result)
            {
                throw new Exception("" + result);
            }

            if ((lectorSeleccionado.Status.Status == Constants.ReaderStatuses.DP_STATUS_BUSY))
            {
                Thread.Sleep(50);
            }
            else if ((lectorSeleccionado.Status.Status == Constants.ReaderStatuses.DP_STATUS_NEED_CALIBRATION))
            {
                this.lectorSeleccionado.Calibrate();
            }
            else if (lectorSeleccionado.Status.Status != Constants.ReaderStatuses.DP_STATUS_READY)
            {
                throw new Exception("Reader Status - " + lectorSeleccionado.Status.Status);
            }
        }

        /// <summary>
        /// Posts an attendance event and stages the reply for the display timer. The network call
        /// runs on the caller's thread and its exceptions go to the caller. Both callers here pass
        /// empty comment and IP strings.
        /// </summary>
        public void registrarEntradaSalida(string idUsuario, string type ,string clockin_comment, string ip)
        {
            var cadena = string.Format("" + this.url+"/api/registerAttendance");
            attendanceData param = new attendanceData();
            param.idno = idUsuario;
            param.type = type;
            param.clockin_comment = clockin_comment;
            param.ip = ip;
            param.api_token = this.api_token;
            var json = JsonConvert.SerializeObject(param);

            WebRequest request = WebRequest.Create(cadena);
            request.Method = "POST";
            request.ContentType = "application/json";

            // add post data to request 
            using (StreamWriter stream = new StreamWriter(request.GetRequestStream()))
            {
                stream.Write(json);
            }

            StreamReader reader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream());
            String responseString = reader.ReadToEnd();
            reader.Close();
            attendanceResponse dataRequest = JsonConvert.DeserializeObject<attendanceResponse>(responseString);
            // A new result restarts the message even while an earlier one is shown. The fields are
            // set on the UI thread, where the timer reads them.
            Dispatcher.Invoke(() =>
            {
                this.respuesta = dataRequest;
                this.contador = 0;
                this.mensajeMostrado = false;
                this.mensajeAbierto = true;
            });
        }

        /// <summary>
        /// Called by the display timer with the staged reply; a null reply does nothing.
        /// </summary>
        public void ShowMensaje(attendanceResponse response)
        {
            if (response != null)
            {
                // Any error value other than the empty string, null included, selects the error
                // panel with the server's text.
                if (response.error != "")
                {
                    this.clockSuccessMsg.Visibility = Visibility.Hidden;
                    this.clockErrorMsg.Visibility = Visibility.Visible;
                    this.clockLabelMsgErrorTop.Text = this.configuracion.label_Welcome;
                    this.clockLabelMsgErrorBottom.Text = response.error;
                }
                else
                {
                    this.clockErrorMsg.Visibility = Visibility.Hidden;
                    this.clockSuccessMsg.Visibility = Visibility.Visible;
                    // Setting Text replaces the block's inlines, so the bold name added next never
                    // piles up across messages.
                    this.clockLabelMsgSuccessTop.Text = this.configuracion.label_Welcome;
                    this.clockLabelMsgSuccessTop.Inlines.Add(new Bold(new Run(response.firstname + " " + response.lastname)));
                    this.clockLabelMsgSuccessBottomRun1.Text = (response.type == "timein" ? this.configuracion.label_ClockIn : this.configuracion.label_ClockOut) + " ";
                    this.clockLabelMsgSuccessBottomRun2.Text = response.time;
                    this.clockLabelMsgSuccessBottomRun3.Text = ". "+this.configuracion.label_Success;
                    // An employee without a fingerprint who clocks in while the reader path is on
                    // is offered enrollment. fingerprint is set before ShowDialog so captures made
                    // during the dialog go to guardarFingerprint.
                    if (response.hasFingerprint == false)
                    {
                        if (response.type == "timein")
                        {
                            if (this.api_fingerprint == true)
                            {
                                if (MessageBox.Show(this.configuracion.messageDescription_NoFingerprintRegistered, this.configuracion.messageTitle_NoFingerprintRegistered, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                                {
                                    this.fingerprint = new fingerprint(response.firstname + " " + response.lastname, response.employeeId, this);
                                    this.fingerprint.ShowDialog();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dispatcher.Invoke closes the window on the UI thread whichever thread calls this;
        /// clearing the field switches OnCaptured back to matching.
        /// </summary>
        public void cerrarFingerprintWindow()
        {
            Dispatcher.Invoke(() =>
            {
                this.fingerprint.Close();
                this.fingerprint = null;
            });
        }

        private enum Action
        {
            SendMessage
        }

        private delegate void SendMessageCallback(Action action, string payload);
        /// <summary>
        /// Exceptions from the dispatch are swallowed, so a status message can never interrupt a
        /// capture.
        /// </summary>
        private void SendMessage(Action action, string payload)
        {
            try
            {
                switch (action)
                { 
                    case Action.SendMessage:
                        Dispatcher.Invoke(() => {
                        });
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects clock-in and gives each button the colors the other had, so the active mode
        /// stands out. Focus returns to the ID box for the next entry.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.entrada = true;
            this.clockBtnSalida.Background = new SolidColorBrush(Color.FromRgb(0, 123, 255));
            this.clockBtnSalida.Foreground = Brushes.White;
            this.clockBtnSalida.BorderBrush = new SolidColorBrush(Color.FromRgb(0, 123, 255));
            this.clockBtnEntrada.Background = new SolidColorBrush(Color.FromRgb(33, 136, 56));
            this.clockBtnEntrada.Foreground = Brushes.White;
            this.clockBtnEntrada.BorderBrush = new SolidColorBrush(Color.FromRgb(33, 136, 56));
            this.clockTxtID.Focus();
        }

        /// <summary>
        /// Counterpart of Button_Click_1 for clock-out, with the colors swapped the other way.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.entrada = false;
            this.clockBtnSalida.Background = new SolidColorBrush(Color.FromRgb(33, 136, 56));
            this.clockBtnSalida.Foreground = Brushes.White;
            this.clockBtnSalida.BorderBrush = new SolidColorBrush(Color.FromRgb(33, 136, 56));
            this.clockBtnEntrada.Background = new SolidColorBrush(Color.FromRgb(0, 123, 255));
            this.clockBtnEntrada.Foreground = Brushes.White;
            this.clockBtnEntrada.BorderBrush = new SolidColorBrush(Color.FromRgb(0, 123, 255));
            this.clockTxtID.Focus();
        }

        /// <summary>
        /// Creates a fresh settings window each time and fills it with the current token and URL
        /// before it opens modally.
        /// </summary>
        private void ConfigurarBtn_onClick(object sender, RoutedEventArgs e)
        {
            this.settings = new settings(this);
            this.getSettingsApiUrl();
            this.settings.ShowDialog();
        }

        /// <summary>
        /// Enter sends the box's text as idno when the server reports a connection and api_rfid is
        /// on. The box is cleared whatever the outcome, so the next ID starts empty.
        /// </summary>
        private void clockTxtID_KeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (this.api_connected == true)
                {
                    if (this.api_rfid == true)
                    {
                        try
                        {
                            this.registrarEntradaSalida(this.clockTxtID.Text, (this.entrada == true ? "timein" : "timeout"), "", "");
                        }
                        catch (Exception)
                        {
                            // A network or parse failure in registrarEntradaSalida ends up here.
                            MessageBox.Show(configuracion.messageDescription_NoConnection, configuracion.messageTitle_NoConnection, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        MessageBox.Show(configuracion.messageDescription_PINDisabled, configuracion.messageTitle_PINDisabled, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    MessageBox.Show(configuracion.messageDescription_NoConnection, configuracion.messageTitle_NoConnection, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                this.clockTxtID.Text = "";

            }
        }
    }
}
