/*
 * Runs RapidSketchCOM end to end against the sketch program built under stubs/RapidSketch, which
 * the static constructor finds from the test output folder and runs once with no arguments so it
 * writes its registry path. Most tests go through Open, which wires a Host and a Done handler,
 * opens the program and waits up to a minute for the callback. ShowsMessageBox lets tests that
 * expect an error box finish without a user by closing open forms from a timer thread. Tests that
 * change registry keys restore or delete them in finally blocks.
 */
namespace RapidSketchCOMIntegration.Tests {
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Xunit;

    public class Host {
        public readonly ManualResetEvent Called = new ManualResetEvent(false);
        /// <summary>
        /// Holds the argument of the latest callback; the new-sketch test expects "TestCB".
        /// </summary>
        public string Index;

        public void RapidSketch_Done(string index) {
            Index = index;
            Called.Set();
        }
    }

    public class RapidSketchCOMTests {
        static readonly string Root;
        static readonly string SketchProgram;

        static RapidSketchCOMTests() {
            // tests/<project>/bin/<configuration>/<framework>/
            DirectoryInfo output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Five steps up from the output folder go through framework, configuration, bin,
            // project and tests, ending at the repository root.
            Root = output.Parent.Parent.Parent.Parent.Parent.FullName;
            // Reuses the test build's configuration and framework folder names, so the sketch
            // program must be built with the same ones.
            SketchProgram = Path.Combine(Root, "stubs", "RapidSketch", "bin", output.Parent.Name, output.Name, "RapidSketch.exe");
            // as installing the sketch program does
            ProcessStartInfo install = new ProcessStartInfo(SketchProgram);
            install.UseShellExecute = false;
            // UseShellExecute false starts the executable directly, and WaitForExit makes sure its
            // registry value is written before any test opens it.
            Process.Start(install).WaitForExit();
        }

        /// <summary>
        /// Wires everything except opening; the missing-program test uses this directly because it
        /// expects no callback.
        /// </summary>
        static RapidSketchCOM Create(string data, Host host, Action done) {
            RapidSketchCOM rs = new RapidSketchCOM();
            // The ampersand and angle brackets check that the name is XML-escaped in Data.
            rs.ApplicationName = "Smith & Sons <Appraisal>";
            rs.Data = data;
            rs.SetDoneCallback(host);
            rs.Done += () => done();
            return rs;
        }

        /// <summary>
        /// When this returns, the program has called back, so rs already holds the document it
        /// handed back.
        /// </summary>
        static RapidSketchCOM Open(string data, Host host, Action done) {
            RapidSketchCOM rs = Create(data, host, done);
            Assert.True(rs.OpenRapidSketch());
            Assert.True(host.Called.WaitOne(60000));
            return rs;
        }

        static RapidSketchCOM Open(string data) {
            return Open(data, new Host(), () => { });
        }

        /// <summary>
        /// The sample data is expected to hold two pages, the first with two areas.
        /// </summary>
        static string Sample() {
            return File.ReadAllText(Path.Combine(Root, "example", "data.xml"));
        }

        // Runs call while closing each message box shown, on any thread; true once one was shown.
        static bool ShowsMessageBox(Action call) {
            // Counts closes requested from the timer thread, hence Interlocked.
            int closed = 0;
            // The timer first fires after 200 ms and then every 200 ms on a thread-pool thread.
            // BeginInvoke posts Close to each form's own thread instead of closing it from the
            // timer.
            using (System.Threading.Timer timer = new System.Threading.Timer(state => {
                try {
                    foreach (Form form in Application.OpenForms) {
                        form.BeginInvoke((MethodInvoker)form.Close);
                        Interlocked.Increment(ref closed);
                    }
                } catch (InvalidOperationException) {
                    // the forms changed, or a box has no window yet: next tick
                }
            }, null, 200, 200)) {
                call();
                // Returns false if nothing was closed within 10 s after call returns, so a call
                // that shows no form costs the full wait. Disposing the timer stops further ticks.
                return SpinWait.SpinUntil(() => closed > 0, 10000);
            }
        }

        static void AssertFailsWithMessageBox(Func<bool> call) {
            // Starts true so Assert.False only passes once call has run and returned false.
            bool result = true;
            Assert.True(ShowsMessageBox(() => result = call()));
            Assert.False(result);
        }

        [Fact]
        public void NewSketchReturnsTheProgramsDocumentAndCallsBack() {
            Host host = new Host();
            bool done = false;
            RapidSketchCOM rs = Open(null, host, () => done = true);

            Assert.True(done);
            Assert.Equal("TestCB", host.Index);
            Assert.Equal(1, rs.GetPageCount());
            Assert.Equal(0, rs.GetPage(0).GetAreaCount());
            // "&" becomes "&amp;" and "<", ">" become "&lt;", "&gt;".
            Assert.Contains("<APPLICATIONNAME>Smith &amp; Sons &lt;Appraisal&gt;</APPLICATIONNAME>", rs.Data);
        }

        [Fact]
        public void ReopenedDataGivesBackPagesAndAreas() {
            RapidSketchCOM rs = Open(Sample());

            Assert.Equal(2, rs.GetPageCount());
            // Pages must agree with GetPageCount.
            Assert.Equal(2, rs.Pages.Length);
            IRapidSketchCOMSketch first = rs.GetPage(0);
            Assert.Equal(1850.5f, first.TotalSize);
            Assert.Equal("sq ft", first.TotalSizeUOM);
            Assert.Equal("c2tldGNoIG9mIHRoZSBmaXJzdCBmbG9vcg==", first.Base64SketchData);
            Assert.Equal("cG5nIGltYWdlIG9mIHBhZ2UgMQ==", first.Base64ImageData);
            Assert.Equal(2, first.GetAreaCount());
            IRapidSketchCOMArea floor = first.GetArea(0);
            Assert.Equal("First Floor", floor.Name);
            Assert.Equal(1400f, floor.Size);
            Assert.Equal(150f, floor.Perimeter);
            Assert.Equal("ft", floor.PerimeterUOM);
            Assert.True(floor.IsLivingArea);
            // Areas gives the concrete RapidSketchCOMArea, while GetArea returns the interface.
            RapidSketchCOMArea porch = first.Areas[1];
            Assert.Equal("sq ft", porch.SizeUOM);
            Assert.False(porch.IsLivingArea);
            Assert.Equal(0.5f, porch.Multiplier);
            Assert.Equal("Garage", rs.Pages[1].Areas[0].Name);
        }

        [Fact]
        public void SavesAPageAsImagesAndAsASketchFile() {
            IRapidSketchCOMSketch page = Open(Sample()).GetPage(1);
            // A fresh GUID folder keeps runs from colliding.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);

            Assert.True(page.SaveImage(Path.Combine(dir, "page.png")));
            Assert.True(page.SaveImageEx(Path.Combine(dir, "small.jpg"), 400, 300));
            Assert.True(page.SaveRapidSketchFile(Path.Combine(dir, "page.rsk")));
            using (Image image = Image.FromFile(Path.Combine(dir, "page.png"))) {
                // SaveImage without a size is expected to give 1000 by 1000.
                Assert.Equal(new Size(1000, 1000), image.Size);
            }
            using (Image image = Image.FromFile(Path.Combine(dir, "small.jpg"))) {
                Assert.Equal(new Size(400, 300), image.Size);
            }
            // The .rsk file must hold exactly the decoded sketch bytes.
            Assert.Equal(Convert.FromBase64String(page.Base64SketchData), File.ReadAllBytes(Path.Combine(dir, "page.rsk")));
            // The folder is only removed when every assert before it passed.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SavingBadNamesOrSketchesShowsAnErrorAndFails() {
            // Three pages: valid base64 data, empty data, and text that is not base64.
            RapidSketchCOM rs = Open("<DATA><PAGES><SKETCH><SKETCHDATA>c2tldGNo</SKETCHDATA></SKETCH><SKETCH><SKETCHDATA></SKETCHDATA></SKETCH>"
                + "<SKETCH><SKETCHDATA>not base64!</SKETCHDATA></SKETCH></PAGES></DATA>");
            IRapidSketchCOMSketch good = rs.GetPage(0);
            IRapidSketchCOMSketch empty = rs.GetPage(1);
            IRapidSketchCOMSketch bad = rs.GetPage(2);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            // The cases are an empty name, a name with no extension, an empty sketch, and bad data
            // through both SaveImageEx and SaveRapidSketchFile. Each must show a box and return
            // false.
            AssertFailsWithMessageBox(() => good.SaveImage(""));
            AssertFailsWithMessageBox(() => good.SaveImage(file));
            AssertFailsWithMessageBox(() => empty.SaveImage(file + ".png"));
            AssertFailsWithMessageBox(() => bad.SaveImageEx(file + ".png", 10, 10));
            AssertFailsWithMessageBox(() => bad.SaveRapidSketchFile(file + ".rsk"));
            // No failed save may leave a file behind.
            Assert.False(File.Exists(file));
            Assert.False(File.Exists(file + ".png"));
            Assert.False(File.Exists(file + ".rsk"));
        }

        [Fact]
        public void IntegrationLocationNamesTheComponentLibraryBesideTheSketchProgram() {
            RapidSketchCOM rs = new RapidSketchCOM();
            // The first line must be the control's own assembly CodeBase, and the second a file
            // URI that LocalPath turns into the path of RapidSketch.Components.dll beside the
            // sketch program.
            string[] locations = rs.IntegrationLocation.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            Assert.Equal(typeof(RapidSketchCOM).Assembly.GetName().Version.ToString(), rs.Version);
            Assert.Equal(typeof(RapidSketchCOM).Assembly.CodeBase, locations[0]);
            Assert.Equal(Path.Combine(Path.GetDirectoryName(SketchProgram), "RapidSketch.Components.dll"), new Uri(locations[1]).LocalPath);
        }

        [Fact]
        public void RegistersAndUnregistersTheControlAsRegasmDoes() {
            string clsid = "CLSID\\{FFE8DA1F-C629-486A-A4F8-DF2B25BA28D4}";
            // InprocServer32 is created first, since RegisterClass gets the full key name and
            // writes CodeBase under that existing subkey.
            Registry.ClassesRoot.CreateSubKey(clsid + "\\InprocServer32").Close();
            try {
                RapidSketchCOM.RegisterClass("HKEY_CLASSES_ROOT\\" + clsid);
                Assert.NotNull(Registry.ClassesRoot.OpenSubKey(clsid + "\\Control"));
                Assert.Equal(typeof(RapidSketchCOM).Assembly.CodeBase, Registry.ClassesRoot.OpenSubKey(clsid + "\\InprocServer32").GetValue("CodeBase"));

                RapidSketchCOM.UnregisterClass("HKEY_CLASSES_ROOT\\" + clsid);
                Assert.Null(Registry.ClassesRoot.OpenSubKey(clsid + "\\Control"));
            } finally {
                // With false, DeleteSubKeyTree does not throw if the key is already gone.
                Registry.ClassesRoot.DeleteSubKeyTree(clsid, false);
            }

            Guid iid = Guid.Empty;
            int supported, enabled;
            // Expects a 0 return and 3 for both the supported and the enabled options.
            Assert.Equal(0, new RapidSketchCOM().GetInterfaceSafetyOptions(ref iid, out supported, out enabled));
            Assert.Equal(3, supported);
            Assert.Equal(3, enabled);
        }

        [Fact]
        public void TestDummyShowsAMessageBox() {
            Assert.True(ShowsMessageBox(new RapidSketchCOM().TestDummy));
        }

        [Fact]
        public void MissingSketchProgramShowsTheErrorAndRaisesNoDone() {
            RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Jalsalin, LLC\\RapidSketch\\");
            // Points the registry path at an executable that does not exist.
            key.SetValue("Path", Path.Combine(Root, "missing", "RapidSketch.exe"));
            key.Close();
            try {
                Host host = new Host();
                bool done = false;
                RapidSketchCOM rs = Create(null, host, () => done = true);
                bool opened = false;

                // OpenRapidSketch still returns true here; the error surfaces only as a message
                // box. WaitOne(0) checks the callback without waiting.
                Assert.True(ShowsMessageBox(() => opened = rs.OpenRapidSketch()));
                Assert.True(opened);
                Assert.False(done);
                Assert.False(host.Called.WaitOne(0));
            } finally {
                key = Registry.CurrentUser.CreateSubKey("Software\\Jalsalin, LLC\\RapidSketch\\");
                // Puts back the path the static constructor's run wrote, so later tests find the
                // program.
                key.SetValue("Path", SketchProgram);
                key.Close();
            }
        }
    }
}
