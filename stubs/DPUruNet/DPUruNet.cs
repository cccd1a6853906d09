// Stand-in for the vendor's DPUruNet.dll (the fingerprint reader SDK) and its USB reader.
// It holds only the members that SharkClock32 calls. The reader is a folder named by the
// environment variable DPURUNET_READER_DIR: each file put into it after CaptureAsync is one
// finger on the reader, and its bytes are the captured image.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Xml.Linq;

namespace DPUruNet
{
    /// <summary>
    /// Imitates the reader SDK over a folder: a polling thread turns each file into a Fid, and
    /// matching compares hashes of whole images, unlike the real SDK, which extracts and compares
    /// fingerprint features.
    /// </summary>
    public static class Constants
    {
        public enum ResultCode { DP_SUCCESS, DP_DEVICE_FAILURE }
        public enum CaptureQuality { DP_QUALITY_GOOD, DP_QUALITY_CANCELED }
        public enum CapturePriority { DP_PRIORITY_COOPERATIVE }
        public enum CaptureProcessing { DP_IMG_PROC_DEFAULT }
        public enum ReaderStatuses { DP_STATUS_READY, DP_STATUS_BUSY, DP_STATUS_NEED_CALIBRATION }

        public static class Formats
        {
            public enum Fid { ANSI }
            public enum Fmd { ANSI }
        }
    }

    public class ReaderCollection
    {
        private readonly Reader[] lectores;

        private ReaderCollection(Reader[] lectores)
        {
            this.lectores = lectores;
        }

        public static ReaderCollection GetReaders()
        {
            string carpeta = Environment.GetEnvironmentVariable("DPURUNET_READER_DIR");
            return new ReaderCollection(string.IsNullOrEmpty(carpeta) ? new Reader[0] : new[] { new Reader(carpeta) });
        }

        public int Count { get { return this.lectores.Length; } }

        public Reader this[int indice] { get { return this.lectores[indice]; } }
    }

    public class Reader
    {
        public delegate void CaptureCallback(CaptureResult captureResult);

        public event CaptureCallback On_Captured;

        private readonly string carpeta;
        private Thread captura;

        internal Reader(string carpeta)
        {
            this.carpeta = carpeta;
            this.Capabilities = new ReaderCapabilities();
            this.Status = new ReaderStatus();
        }

        public ReaderCapabilities Capabilities { get; private set; }

        public ReaderStatus Status { get; private set; }

        public Constants.ResultCode Open(Constants.CapturePriority prioridad)
        {
            return this.GetStatus();
        }

        /// <summary>
        /// Only checks that the folder exists and leaves Status untouched, so Status.Status stays
        /// DP_STATUS_READY; the real GetStatus refreshes Status from the device.
        /// </summary>
        public Constants.ResultCode GetStatus()
        {
            return Directory.Exists(this.carpeta) ? Constants.ResultCode.DP_SUCCESS : Constants.ResultCode.DP_DEVICE_FAILURE;
        }

        /// <summary>
        /// Sets the status to ready without calibrating anything, where the real call calibrates
        /// the reader.
        /// </summary>
        public Constants.ResultCode Calibrate()
        {
            this.Status.Status = Constants.ReaderStatuses.DP_STATUS_READY;
            return Constants.ResultCode.DP_SUCCESS;
        }

        /// <summary>
        /// Starts watching the folder once; every later file raises On_Captured from this
        /// background thread.
        /// </summary>
        public Constants.ResultCode CaptureAsync(Constants.Formats.Fid formato, Constants.CaptureProcessing procesamiento, int resolucion)
        {
            if (this.captura == null)
            {
                this.captura = new Thread(this.Leer) { IsBackground = true };
                this.captura.Start();
            }
            return Constants.ResultCode.DP_SUCCESS;
        }

        private void Leer()
        {
            while (true)
            {
                foreach (string archivo in Directory.GetFiles(this.carpeta).OrderBy(f => File.GetLastWriteTimeUtc(f)))
                {
                    byte[] imagen;
                    try
                    {
                        imagen = File.ReadAllBytes(archivo);
                        File.Delete(archivo);
                    }
                    catch (IOException)
                    {
                        continue;
                    }
                    CaptureCallback manejador = this.On_Captured;
                    if (manejador != null)
                    {
                        manejador(new CaptureResult(new Fid(imagen)));
                    }
                }
                Thread.Sleep(200);
            }
        }
    }

    public class ReaderCapabilities
    {
        public int[] Resolutions { get { return new[] { 500 }; } }
    }

    public class ReaderStatus
    {
        public Constants.ReaderStatuses Status { get; set; }
    }

    public class CaptureResult
    {
        /// <summary>
        /// Every capture is reported as DP_SUCCESS with DP_QUALITY_GOOD, whereas the real SDK
        /// reports what the reader measured.
        /// </summary>
        internal CaptureResult(Fid data)
        {
            this.Data = data;
            this.ResultCode = Constants.ResultCode.DP_SUCCESS;
            this.Quality = Constants.CaptureQuality.DP_QUALITY_GOOD;
        }

        public Fid Data { get; private set; }

        public Constants.ResultCode ResultCode { get; private set; }

        public Constants.CaptureQuality Quality { get; private set; }
    }

    public class Fid
    {
        internal readonly byte[] imagen;

        internal Fid(byte[] imagen)
        {
            this.imagen = imagen;
        }

        public static string SerializeXml(Fid fid)
        {
            return new XElement("Fid", Convert.ToBase64String(fid.imagen)).ToString(SaveOptions.DisableFormatting);
        }

        public static Fid DeserializeXml(string xml)
        {
            return new Fid(Convert.FromBase64String(XElement.Parse(xml).Value));
        }
    }

    public class Fmd
    {
        internal readonly string huella;

        internal Fmd(string huella)
        {
            this.huella = huella;
        }
    }

    public class DataResult<T>
    {
        internal DataResult(Constants.ResultCode resultCode, T data)
        {
            this.ResultCode = resultCode;
            this.Data = data;
        }

        public Constants.ResultCode ResultCode { get; private set; }

        public T Data { get; private set; }
    }

    public static class FeatureExtraction
    {
        /// <summary>
        /// The features of an image are its SHA-256 hash, so only the same image matches.
        /// </summary>
        public static DataResult<Fmd> CreateFmdFromFid(Fid fid, Constants.Formats.Fmd formato)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return new DataResult<Fmd>(Constants.ResultCode.DP_SUCCESS, new Fmd(Convert.ToBase64String(sha.ComputeHash(fid.imagen))));
            }
        }
    }

    public class CompareResult
    {
        internal CompareResult(int score)
        {
            this.ResultCode = Constants.ResultCode.DP_SUCCESS;
            this.Score = score;
        }

        public Constants.ResultCode ResultCode { get; private set; }

        public int Score { get; private set; }
    }

    public static class Comparison
    {
        /// <summary>
        /// Scores measure dissimilarity: 0 for the same finger, int.MaxValue for another.
        /// </summary>
        public static CompareResult Compare(Fmd primera, int vistaPrimera, Fmd segunda, int vistaSegunda)
        {
            // Both view indices are ignored here; the real SDK uses them to pick a view within
            // each Fmd.
            return new CompareResult(primera.huella == segunda.huella ? 0 : int.MaxValue);
        }
    }
}
