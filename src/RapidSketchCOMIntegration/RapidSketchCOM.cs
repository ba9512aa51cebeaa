/*
 * Exposes a COM and scripting surface that launches the sketch executable and reads back the
 * sketches it produces. A caller sets ApplicationName and, optionally, Data, then calls
 * OpenRapidSketch. That method writes an XML file to a temp path and starts the executable from a
 * one-shot thread-pool timer callback. The executable's standard output is read as XML,
 * deserialized into the XmlFiles classes, and copied into RapidSketchCOMSketch and
 * RapidSketchCOMArea objects held in the pages list. Afterwards the Done event and any script
 * object passed to SetDoneCallback are notified, so page data is only filled once that
 * notification has fired.
 */
namespace RapidSketchCOMIntegration {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Microsoft.Win32;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Forms;
    using System.Reflection;
    using RapidSketch;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Dispatch-only interface that RapidSketchCOM names as its COM event source through
    /// ComSourceInterfaces; a script sink is called by these DispIds.
    /// </summary>
    [GuidAttribute("675922D6-699C-40FE-BD82-AEAE67CE5A2B")]
    [ComVisibleAttribute(true)]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface IRapidSketchCOMEvents {
        [DispId(800)]
        void TestRapidSketchCallBack(string index);
        [DispId(801)]
        void Done();
    }

    /// <summary>
    /// Default interface of RapidSketchCOM; the fixed DispIds are what late-bound callers bind to,
    /// so changing one breaks existing scripts.
    /// </summary>
    [GuidAttribute("09C50895-CCC0-45C3-98CF-0932B2610F37")]
    [ComVisibleAttribute(true)]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IRapidSketchCOMApp {
        [DispId(1)]
        bool OpenRapidSketch();

        [DispId(2)]
        string ApplicationName { get; set; }

        [DispId(3)]
        string Data { get; set; }

        [DispId(4)]
        IRapidSketchCOMSketch[] Pages {
            get;
        }

        /// <summary>
        /// The getter hands back the stored value's ToString() rather than the object itself, so a
        /// caller only ever reads a string or null.
        /// </summary>
        [DispId(5)]
        object DoneObject { get; set; }

        [DispId(6)]
        event OnDoneCallBack Done;

        [DispId(7)]
        void SetDoneCallback(object cb);

        [DispId(9)]
        void TestDummy();

        [DispId(10)]
        IRapidSketchCOMSketch GetPage(int i);

        [DispId(11)]
        int GetPageCount();

        [DispId(12)]
        string Version {
            get;
        }

        [DispId(13)]
        string IntegrationLocation {
            get;
        }
    }

    /// <summary>
    /// Per-page result. Areas exposes an array, while GetArea and GetAreaCount give index access to
    /// the same list for callers that cannot use arrays.
    /// </summary>
    [GuidAttribute("0D4EB5F7-8418-4D9E-93E5-36783BACF4C5")]
    [ComVisibleAttribute(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRapidSketchCOMSketch {
        [DispId(0)]
        string Base64SketchData {
            get;
        }

        [DispId(1)]
        string Base64ImageData {
            get;
        }

        [DispId(2)]
        float TotalSize {
            get;
        }

        [DispId(3)]
        string TotalSizeUOM {
            get;
        }

        [DispId(4)]
        bool SaveImage(string fileName);

        [DispId(5)]
        bool SaveRapidSketchFile(string fileName);

        [DispId(6)]
        RapidSketchCOMArea[] Areas {
            get;
        }

        [DispId(7)]
        IRapidSketchCOMArea GetArea(int i);

        [DispId(8)]
        int GetAreaCount();

        [DispId(9)]
        bool SaveImageEx(string fileName, int width, int height);
    }

    [ComVisibleAttribute(true)]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IRapidSketchCOMArea {
        [DispId(0)]
        float Size {
            get;
        }

        [DispId(1)]
        string SizeUOM {
            get;
        }

        [DispId(2)]
        float Perimeter {
            get;
        }

        [DispId(3)]
        string PerimeterUOM {
            get;
        }

        [DispId(4)]
        string Name {
            get;
        }

        [DispId(5)]
        bool IsLivingArea {
            get;
        }

        [DispId(6)]
        float Multiplier {
            get;
        }
    }

    /// <summary>
    /// Signature of the Done event; it carries no arguments, so handlers read results from Pages.
    /// </summary>
    [ComVisibleAttribute(true)]
    public delegate void OnDoneCallBack();

    /// <summary>
    /// The standard IObjectSafety interface with its well-known IID; PreserveSig makes both methods
    /// return the HRESULT as an int instead of throwing.
    /// </summary>
    [ComImport, InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown), GuidAttribute("CB5BDC81-93C1-11CF-8F20-00805F2CD064")]
    internal interface IObjectSafety {
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int GetInterfaceSafetyOptions(ref Guid riid, out int pdwSupportedOptions, out int pdwEnabledOptions);

        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions);
    }

    /// <summary>
    /// The RapidSketch COM interface.
    /// </summary>
    [ComVisibleAttribute(true), GuidAttribute("FFE8DA1F-C629-486A-A4F8-DF2B25BA28D4"),
    ProgId("RapidSketchCOMIntegration.RapidSketchCOM")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IRapidSketchCOMEvents))]
    [ComDefaultInterface(typeof(IRapidSketchCOMApp))]
    public class RapidSketchCOM : IRapidSketchCOMApp, IObjectSafety {
        /// <summary>
        /// Option bits OR-ed together, giving 3, in GetInterfaceSafetyOptions.
        /// </summary>
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        private const int S_OK = 0x00000000;

        /// <summary>
        /// Temp file written by OpenRapidSketch, passed to the executable, and deleted by
        /// StartRSThread once the process exits.
        /// </summary>
        private string integrationFileName;
        /// <summary>
        /// Executable path from the registry; StartRSThread uses it as the process file name.
        /// </summary>
        private string rapidSketchLocation;

        /// <summary>
        /// Static, so the AssemblyResolve handler is attached once per AppDomain however many
        /// instances are created.
        /// </summary>
        static bool isResolved = false;
        //
        // Version of this integration
        //
        public string Version {
            get {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public string IntegrationLocation {
            get {
                // Two code-base URIs separated by a newline: this assembly's, then the one that
                // defines Sketch. Loading the latter may go through CurrentDomain_AssemblyResolve.
                return Assembly.GetExecutingAssembly().CodeBase + System.Environment.NewLine + Assembly.GetAssembly(typeof(RapidSketch.Sketch)).CodeBase;
            }
        }

        //
        // App name to tag the sketch page.
        //
        public string ApplicationName { get; set; }

        /// <summary>
        /// Before launch this holds the XML sent to the executable; after a run
        /// SetDataFromIntegration replaces it with the XML the executable returned.
        /// </summary>
        public string Data { get; set; }

        //
        // Pages collection that gets populated after calling OpenRapidSketch()
        //
        public IRapidSketchCOMSketch[] Pages {
            get {
                // ToArray copies the list, so changes to the returned array never reach pages.
                return pages.ToArray();
            }
        }

        /// <summary>
        /// Not on IRapidSketchCOMApp, and with ClassInterfaceType.None it is reachable only from
        /// managed callers.
        /// </summary>
        public IRapidSketchCOMSketch[] GetPages() {
            return pages.ToArray();
        }

        /// <summary>
        /// Reads the "Path" value under the current user's key and returns an empty string if that
        /// value is absent.
        /// </summary>
        public static string GetRapidSketchLocation() {
            // main location
            string KeyName = "Software\\Jalsalin, LLC\\RapidSketch\\";
            // CreateSubKey opens the key or creates an empty one, so key is non-null in normal
            // runs.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName);
            string exeLoc = null;
            if (key != null) {
                exeLoc = key.GetValue("Path", string.Empty).ToString();
                key.Close();
            }

            return exeLoc;
        }

        /// <summary>
        /// Filled by SetDataFromIntegration on the timer thread, and empty until a run has
        /// finished.
        /// </summary>
        List<IRapidSketchCOMSketch> pages = new List<IRapidSketchCOMSketch>();

        /// <summary>
        /// ctor
        /// </summary>
        public RapidSketchCOM() {
            if (!isResolved) {
                isResolved = true;
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            }
        }

        /// <summary>
        /// open RapidSketch.
        /// </summary>
        /// <returns></returns>
        public bool OpenRapidSketch() {
            // Returns true as soon as the launch is scheduled, not when sketching ends. Any
            // exception here is shown in a message box and reported as false.
            try {
                rapidSketchLocation = GetRapidSketchLocation();

                //write the data we were given or a blank integration file
                if (string.IsNullOrEmpty(Data)) {
                    integrationFileName = WriteRSIntegrationXmlFile(ApplicationName);
                } else {
                    integrationFileName = WriteTempFile(Data);
                }

                LaunchRapidSketch(rapidSketchLocation, integrationFileName);

                return true;
            } catch (Exception ex) {
                MessageBox.Show("Error launching RapidSketch from COM integration. "  + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Handles only names starting with "RapidSketch.Components, Version=" and loads that DLL
        /// from the registered executable's folder. Returning null leaves every other name to
        /// normal probing.
        /// </summary>
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
            if (args.Name.StartsWith("RapidSketch.Components, Version=")) {
                string rapidSketchLocation = Path.GetDirectoryName(RapidSketchCOM.GetRapidSketchLocation());
                rapidSketchLocation = Path.Combine(rapidSketchLocation, "RapidSketch.Components.dll");
                if (!File.Exists(rapidSketchLocation)) {
                    // An exception thrown here surfaces to the code that triggered the load, as a
                    // load failure.
                    throw new Exception("File is missing '" + rapidSketchLocation + "'");
                }
                return Assembly.LoadFile(rapidSketchLocation);
            }
            return null;
        }

        /// <summary>
        /// Runs on a thread-pool thread. Standard output is read to the end before WaitForExit, so
        /// the child cannot block on a full output pipe while this thread waits for it.
        /// </summary>
        void StartRSThread(object state) {
            try {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.FileName = rapidSketchLocation;
                // Produces, for example, RSINTEGRATION "C:\Temp\tmp12.tmp"; the quotes keep a path
                // that contains spaces as one argument.
                psi.Arguments = "RSINTEGRATION \"" + integrationFileName + "\"";
                string xml;
                using (Process p = System.Diagnostics.Process.Start(psi)) {
                    xml = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                }
                // The file is deleted before parsing, so it is removed even when the returned XML
                // fails to deserialize.
                File.Delete(integrationFileName);
                SetDataFromIntegration(xml);
                // Raised on this timer thread, not on the thread that called OpenRapidSketch.
                OnDone();
            } catch (Exception ex) {
                // On any failure the error is shown and Done is not raised.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Keeps the Timer referenced so it is not collected before its callback runs; each launch
        /// replaces it.
        /// </summary>
        System.Threading.Timer timer = null;

        private void LaunchRapidSketch(string rapidSketchLocation, string integrationFileName) {
            // Created dormant, then Change(0, Infinite) fires the callback once, immediately and
            // with no period. StartRSThread reads the path and file name from the fields set in
            // OpenRapidSketch.
            timer = new System.Threading.Timer(StartRSThread, null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(0, Timeout.Infinite);
        }

        /// <summary>
        /// Escape protects the name inside the markup; "A&amp;B" becomes "A&amp;amp;B". The element
        /// layout matches what XmlFiles.DATA deserializes.
        /// </summary>
        static string WriteRSIntegrationXmlFile(string ApplicationName) {
            StringBuilder sb = new StringBuilder();
            sb.Append("<DATA>");
            sb.Append("<APPLICATIONNAME>" + System.Security.SecurityElement.Escape(ApplicationName) + "</APPLICATIONNAME>");
            sb.Append("<PAGES>");
            sb.Append("<SKETCH>");
            sb.Append("<SKETCHDATA></SKETCHDATA>");
            sb.Append("</SKETCH>");
            sb.Append("</PAGES>");
            sb.Append("</DATA>");
            return WriteTempFile(sb.ToString());
        }

        /// <summary>
        /// GetTempFileName creates a unique zero-byte file, which is then overwritten with UTF-16
        /// text.
        /// </summary>
        static string WriteTempFile(string fileData) {
            string fileName = Path.GetTempFileName();
            File.WriteAllText(fileName, fileData, Encoding.Unicode);
            return fileName;

        }

        /// <summary>
        /// Called during COM registration with a key such as "HKEY_CLASSES_ROOT\CLSID\{...}"; the
        /// prefix is stripped so the rest opens under ClassesRoot. It adds a Control subkey and a
        /// CodeBase value under InprocServer32 pointing at this assembly's location.
        /// </summary>
        [ComRegisterFunctionAttribute]
        public static void RegisterClass(String key) {
            StringBuilder sb = new StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");
            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);
            // Create and register subkeys here.
            RegistryKey ctrl = regKey.CreateSubKey("Control");
            ctrl.Close();

            RegistryKey inprocServer32 =
                regKey.OpenSubKey("InprocServer32", true);
            inprocServer32.SetValue("CodeBase", Assembly.GetExecutingAssembly().CodeBase);
            inprocServer32.Close();
            //
            // NOTE: do not register a default value, Office will create a persisting instance
            //       of the addin when a dialog is displayed!
            //
            regKey.Close();
        }

        /// <summary>
        /// Reverses RegisterClass; passing false lets an absent Control key or CodeBase value be
        /// skipped without an exception.
        /// </summary>
        [ComUnregisterFunctionAttribute]
        public static void UnregisterClass(String key) {
            StringBuilder sb = new StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");
            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);
            if (regKey != null) {
                regKey.DeleteSubKey("Control", false);

                RegistryKey inprocServer32 = regKey.OpenSubKey("InprocServer32", true);
                inprocServer32.DeleteValue("CodeBase", false);
                inprocServer32.Close();
                regKey.Close();
            }
        }

        #region IObjectSafety Members
        /// <summary>
        /// For any riid, reports both option bits as supported and enabled and returns S_OK.
        /// </summary>
        public int GetInterfaceSafetyOptions(ref Guid riid, out int pdwSupportedOptions, out int pdwEnabledOptions) {
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            return S_OK;
        }

        /// <summary>
        /// Accepts any requested options with S_OK and stores nothing.
        /// </summary>
        public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions) {
            return S_OK;
        }
        #endregion


        //
        // Events
        //
        public event OnDoneCallBack Done;

        /// <summary>
        /// True when at least one handler is attached to Done.
        /// </summary>
        public bool IsDoneEvent() {
            return (Done != null);
        }

        /// <summary>
        /// Event fired when RapidSketch is done.
        /// </summary>
        public void OnDone() {
            // Event subscribers run first, then the script object, if one is set.
            if (Done != null)
                Done();

            // raise the event to VBScript or javascript user code
            if (javascriptObjectForBindingEvents != null) {
                // Late-bound call by name; it passes one argument, the string "TestCB". If the
                // object has no RapidSketch_Done member the call throws, and StartRSThread's catch
                // shows the error.
                Type t = javascriptObjectForBindingEvents.GetType();
                t.InvokeMember("RapidSketch_Done", System.Reflection.BindingFlags.InvokeMethod, null, javascriptObjectForBindingEvents, new object[] { "TestCB" });
            }
        }

        object _doneObject;
        public object DoneObject {
            get {
                return _doneObject == null ? null : _doneObject.ToString();
            }
            set {
                _doneObject = value;
            }
        }

        object javascriptObjectForBindingEvents;
        /// <summary>
        /// Stores a script object, for example a JavaScript object with a RapidSketch_Done method,
        /// for OnDone to call.
        /// </summary>
        public void SetDoneCallback(object cb) {
            javascriptObjectForBindingEvents = cb;
        }

        /// <summary>
        /// Rebuilds pages from scratch on each call, copying each SKETCH and its AREA entries into
        /// COM objects.
        /// </summary>
        void SetDataFromIntegration(string xmlData) {
            object data = null;
            // The string is encoded with the system default code page (useUtf8 is false) before
            // deserialization.
            LoadXMLIntoObject(xmlData, ref data, typeof(XmlFiles.DATA), false);
            XmlFiles.DATA myData = data as XmlFiles.DATA;

            pages.Clear();
            foreach (XmlFiles.DATASKETCH s in myData.PAGES) {

                RapidSketchCOMSketch page = new RapidSketchCOMSketch();
                page.Base64SketchData = s.SKETCHDATA;
                // decimal to float; 1234.5 stays 1234.5, but long decimals lose digits beyond
                // float precision.
                page.TotalSize = Convert.ToSingle(s.TOTALSIZE);
                page.TotalSizeUOM = s.TOTALSIZEUOM;
                page.Base64ImageData = s.IMAGEDATA;
                page.areas = new List<RapidSketchCOMArea>();

                foreach (XmlFiles.DATASKETCHAREA a in s.AREAS) {
                    RapidSketchCOMArea area = new RapidSketchCOMArea();
                    // Convert.ToBoolean reads "true" or "false" in any case and turns null into
                    // false; any other text throws FormatException.
                    area.IsLivingArea = Convert.ToBoolean(a.ISLIVINGAREA);
                    area.Multiplier = Convert.ToSingle(a.MULTIPLIER);
                    area.Name = a.NAME;
                    area.Perimeter = Convert.ToSingle(a.PERIMETER);
                    area.PerimeterUOM = a.PERIMETERUOM;
                    area.Size = Convert.ToSingle(a.SIZE);
                    area.SizeUOM = a.SIZEUOM;
                    page.areas.Add(area);
                }
                pages.Add(page);
            }

            // Set last, so a later OpenRapidSketch sends this returned XML back to the executable
            // and reopens the same pages.
            Data = xmlData; 
    }

    /// <summary>
    /// Deserialize XML
    /// </summary>
    /// <param name="xml"></param>
    /// <param name="obj"></param>
    /// <param name="type"></param>
    /// <param name="useUtf8"></param>
    internal void LoadXMLIntoObject(string xml, ref object obj, Type type, bool useUtf8) {
            XmlTextReader xmlreader = null;
            try {
                byte[] byteArrayData;
                // Chooses UTF-8 or the system ANSI code page to turn the string into bytes for the
                // stream.
                if (useUtf8) {
                    byteArrayData = Encoding.UTF8.GetBytes(xml);
                } else {
                    byteArrayData = Encoding.Default.GetBytes(xml);
                }
                
                using (MemoryStream deserializationStream = new MemoryStream(byteArrayData)) {
                    // The document root must match the type, for example <DATA> for XmlFiles.DATA;
                    // otherwise Deserialize throws and the exception propagates to the caller.
                    XmlSerializer xSer = new XmlSerializer(type);
                    obj = xSer.Deserialize(deserializationStream);
                }
            } finally {
                if (xmlreader != null)
                    xmlreader.Close();
            }
        }

    /// <summary>
    /// Shows a "Dummy" message box and does nothing else.
    /// </summary>
    public void TestDummy() {
            MessageBox.Show("Dummy");
    }

    /// <summary>
    /// Zero-based; an index outside 0..GetPageCount()-1 throws ArgumentOutOfRangeException.
    /// </summary>
    public IRapidSketchCOMSketch GetPage(int i) {
        return pages[i];
    }

    /// <summary>
    /// important for VBScript because arrays are not supported. The call will fail if we use the Pages property
    /// </summary>
    /// <returns></returns>
    public int GetPageCount() {
        return pages.Count;
    }
}

/// <summary>
/// Marshalable class for RapidSketch.Sketch. 
/// </summary>
[ComVisibleAttribute(true), GuidAttribute("BFF362E9-7300-4707-B651-9CB07535D1DD"),
ProgId("RapidSketchCOMIntegration.RapidSketchCOMSketch"),
ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IRapidSketchCOMSketch))]
public class RapidSketchCOMSketch : IRapidSketchCOMSketch {
    /// <summary>
    /// Base64 string that Sketch.FromBase64String turns back into a sketch in both save methods.
    /// </summary>
    public string Base64SketchData {
        get;
        set;
    }

    public string Base64ImageData {
        get;
        set;
    }

    public float TotalSize {
        get;
        set;
    }

    public string TotalSizeUOM {
        get;
        set;
    }

    /// <summary>
    /// Saves with a fixed size of 1000 by 1000.
    /// </summary>
    public bool SaveImage(string fileName) {
        return SaveImageEx(fileName, 1000, 1000);
    }

    /// <summary>
    /// A blank name or a name with no extension is rejected with a message box and false; "plan"
    /// fails while "plan.png" passes. An empty sketch is sent to the catch block, so it also
    /// returns false.
    /// </summary>
    public bool SaveImageEx(string fileName, int width, int height) {
        if (String.IsNullOrEmpty(fileName)) {
            MessageBox.Show(null, "Error saving RapidSketch image to '" + fileName + "' from integration. The filename cannot be blank.", "RapidSketch Integration Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            return false;
        }

        // GetExtension returns an empty string when the name has no dot-suffix.
        if (System.IO.Path.GetExtension(fileName) == string.Empty) {
            MessageBox.Show(null, "Error saving RapidSketch image to '" + fileName + "' from integration. No extension was specified.", "RapidSketch Integration Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            return false;
        }

        try {
            Sketch sk = Sketch.FromBase64String(this.Base64SketchData);
            if (sk.IsEmpty) {
                throw new Exception("Empty sketch cannot be saved as an image.");
            }

            sk.SaveImage(fileName, width, height);
            return true;
        } catch (Exception ex) {
            MessageBox.Show(null, "Error saving RapidSketch image to '" + fileName + "' from integration. " + ex.ToString(), "RapidSketch Integration Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            return false;
        }
    }

    /// <summary>
    /// Unlike SaveImageEx, there is no name check here; any failure, including a blank name, ends
    /// in the catch block and returns false.
    /// </summary>
    public bool SaveRapidSketchFile(string fileName) {
        try {
            Sketch sk = Sketch.FromBase64String(this.Base64SketchData);
            sk.Save(fileName);
            return true;
        } catch (Exception ex) {
            MessageBox.Show(null, "Error saving RapidSketch file to '" + fileName + "' from integration. " + ex.ToString(), "RapidSketch Integration Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            return false;
        }
        
    }

    /// <summary>
    /// Set only by SetDataFromIntegration. On an instance created elsewhere it stays null, and
    /// Areas, GetArea and GetAreaCount then throw NullReferenceException.
    /// </summary>
    internal List<RapidSketchCOMArea> areas {
        get;
        set;
    }

    /// <summary>
    /// Returns the concrete class array as a copy, while GetArea returns the interface type.
    /// </summary>
    public RapidSketchCOMArea[] Areas {
        get {
            return areas.ToArray();
        }
    }

    public IRapidSketchCOMArea GetArea(int i) {
        return areas[i];
    }

    public int GetAreaCount() {
        return areas.Count;
    }
}

/// <summary>
/// Per-area values copied from DATASKETCHAREA. The internal setters leave every property read-only
/// outside this assembly.
/// </summary>
[ComVisibleAttribute(true), GuidAttribute("D9573921-62D0-42F4-8F3A-36BEA65DEB4D"),
ProgId("RapidSketchCOMIntegration.RapidSketchCOMArea"),
ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IRapidSketchCOMArea))]
public class RapidSketchCOMArea : IRapidSketchCOMArea {
    public float Size {
        get;
        internal set;
    }
    
    public string SizeUOM {
        get;
        internal set;
    }

    public float Perimeter {
        get;
        internal set;
    }

    public string PerimeterUOM {
        get;
        internal set;
    }

    public string Name {
        get;
        internal set;
    }

    public bool IsLivingArea {
        get;
        internal set;
    }

    /// <summary>
    /// Copied as-is from MULTIPLIER; nothing here applies it to Size.
    /// </summary>
    public float Multiplier {
        get;
        internal set;
    }
}
}
