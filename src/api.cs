/*
 * Plain data shapes. attendanceData, fingerprintData and getEmployees each bundle an api_token
 * with a payload. Employees, attendanceResponse and fingerprintResponse hold a message or error
 * next to their data. None of these classes has logic beyond storing values.
 */
using System;

namespace SharkClock32
{
    /// <summary>
    /// Pairs a message with a Result whose employees list holds Employee records. The empty public
    /// constructor lets a serializer create the object before filling its properties.
    /// </summary>
    internal class Employees {
        
        public Employees()
        {}
        
        public string message {get;set;}
        public Result result {get;set;}
    }

    /// <summary>
    /// Every string property is backed by a field initialised to an empty string, so a fresh
    /// instance reads "" rather than null unless null is assigned explicitly. hasFingerprint starts
    /// false and employeeId starts 0.
    /// </summary>
    public class attendanceResponse {
        private string Error = "";
        private string Employee = "";
        private string Idno = "";
        private string Reference = "";
        private string Date = "";
        private string Timein = "";
        private string Status_timein = "";
        private string Comment = "";
        private string Type = "";
        private string Time = "";
        private string Lastname = "";
        private string Firstname = "";
        private string Mi = "";
        private string Timeout = "";
        private string Totalhours = "";
        private string Status_timeout = "";
        private bool HasFingerprint;
        private int EmployeeId;

        /// <summary>
        /// Here error is a string, while fingerprintResponse.error is a bool, so the two cannot be
        /// checked the same way.
        /// </summary>
        public string error { get { return Error; } set { Error = value; } }
        public string employee { get { return Employee; } set { Employee = value; } }
        public string idno { get { return Idno; } set { Idno = value; } }
        public string reference { get { return Reference; } set { Reference = value; } }
        public string date { get { return Date; } set { Date = value; } }
        public string timein { get { return Timein; } set { Timein = value; } }
        public string status_timein { get { return Status_timein; } set { Status_timein = value; } }
        public string comment { get { return Comment; } set { Comment = value; } }
        public string type { get { return Type; } set { Type = value; } }
        public string time { get { return Time; } set { Time = value; } }
        public string lastname { get { return Lastname; } set { Lastname = value; } }
        public string firstname { get { return Firstname; } set { Firstname = value; } }
        public string mi { get { return Mi; } set { Mi = value; } }
        public string timeout { get { return Timeout; } set { Timeout = value; } }
        public string totalhours { get { return Totalhours; } set { Totalhours = value; } }
        public string status_timeout { get { return Status_timeout; } set { Status_timeout = value; } }
        public bool hasFingerprint { get { return HasFingerprint; } set { HasFingerprint = value; } }
        public int employeeId { get { return EmployeeId; } set { EmployeeId = value; } }
    }

    /// <summary>
    /// One attendance event: idno names the employee by the string identifier rather than the
    /// numeric id, and type holds the kind of event. It also carries an optional comment and the ip
    /// text.
    /// </summary>
    public class attendanceData {
        public string idno { get; set; }
        public string type { get; set; }
        public string clockin_comment { get; set; }
        public string ip { get; set; }
        public string api_token { get; set; }
    }

    /// <summary>
    /// Links a fingerprint string to employeeId, the integer id, not the string idno that
    /// attendanceData uses.
    /// </summary>
    public class fingerprintData {
        public int employeeId { get; set; }
        public string fingerprint { get; set; }
        public string api_token { get; set; }
    }

    internal class getEmployees {
        public string api_token { get; set; }
    }

    /// <summary>
    /// error is a bool that defaults to false, so a response that omits it reads as no error.
    /// </summary>
    internal class fingerprintResponse {
        public string message { get; set; }
        public bool error { get; set; }
    }
}
