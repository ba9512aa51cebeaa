// Does a script host's part: creates RapidSketchCOM, opens the sketch program,
// waits for RapidSketch_Done, then prints the pages and areas and saves each page.
// Usage: Example.exe [data.xml] [outdir]
namespace Example {
    using System;
    using System.IO;
    using System.Threading;
    using RapidSketchCOMIntegration;

    /// <summary>
    /// Host receives the sketch program's done callback; RapidSketch_Done ignores its index and
    /// only sets Called, which is what Main waits on.
    /// </summary>
    public class Host {
        public readonly ManualResetEvent Called = new ManualResetEvent(false);

        public void RapidSketch_Done(string index) {
            Called.Set();
        }
    }

    static class Program {
        static int Main(string[] args) {
            RapidSketchCOM rs = new RapidSketchCOM();
            // ApplicationName is set before OpenRapidSketch, so it is in place when the program
            // opens.
            rs.ApplicationName = "Example";
            if (args.Length > 0) {
                rs.Data = File.ReadAllText(args[0]);
            }
            string outDir = args.Length > 1 ? args[1] : ".";
            Directory.CreateDirectory(outDir);

            Host host = new Host();
            rs.SetDoneCallback(host);
            // If OpenRapidSketch returns false, the || skips the wait. Otherwise WaitOne blocks
            // for at most 60000 ms, one minute, and returns false if RapidSketch_Done never ran.
            // Either way the exit code is 1. A sketch program that cannot be started may still
            // make OpenRapidSketch return true, so this path can cost the full minute.
            if (!rs.OpenRapidSketch() || !host.Called.WaitOne(60000)) {
                Console.Error.WriteLine("The sketch program did not call back.");
                return 1;
            }

            Console.WriteLine("Version: " + rs.Version);
            Console.WriteLine("IntegrationLocation: " + rs.IntegrationLocation);
            // GetPageCount is asked again on every pass, as GetAreaCount is in the inner loop.
            for (int i = 0; i < rs.GetPageCount(); i++) {
                IRapidSketchCOMSketch page = rs.GetPage(i);
                Console.WriteLine("Page " + (i + 1) + ": " + page.TotalSize + " " + page.TotalSizeUOM + ", " + page.GetAreaCount() + " areas");
                for (int j = 0; j < page.GetAreaCount(); j++) {
                    IRapidSketchCOMArea area = page.GetArea(j);
                    Console.WriteLine("  " + area.Name + ": " + area.Size + " " + area.SizeUOM + ", perimeter " + area.Perimeter + " " + area.PerimeterUOM
                        + ", living area " + area.IsLivingArea + ", multiplier " + area.Multiplier);
                }

                // The name has no extension yet. With outDir "." and i = 1 it is page2 inside the
                // current folder, and ".png", "-small.jpg" and ".rsk" are appended below.
                string name = Path.Combine(outDir, "page" + (i + 1));
                // a blank page has no picture: SaveImage would only show its error box
                if (!string.IsNullOrEmpty(page.Base64SketchData)) {
                    Console.WriteLine("  SaveImage " + name + ".png: " + page.SaveImage(name + ".png"));
                    Console.WriteLine("  SaveImageEx " + name + "-small.jpg: " + page.SaveImageEx(name + "-small.jpg", 400, 300));
                }
                // The sketch file is saved even for a blank page; each save's true or false result
                // is printed as it returns.
                Console.WriteLine("  SaveRapidSketchFile " + name + ".rsk: " + page.SaveRapidSketchFile(name + ".rsk"));
            }
            return 0;
        }
    }
}
