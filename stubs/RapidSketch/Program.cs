// Stand-in for the outside sketch program. Run with no arguments it registers
// itself as an install would; run as "RSINTEGRATION <file>" it hands back the
// pages it was given, as when a user closes the program without drawing.
namespace RapidSketch {
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Xml;
    using Microsoft.Win32;

    static class Program {
        static int Main(string[] args) {
            if (args.Length == 0) {
                RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Jalsalin, LLC\\RapidSketch\\");
                key.SetValue("Path", Assembly.GetExecutingAssembly().Location);
                key.Close();
                return 0;
            }
            if (args.Length != 2 || args[0] != "RSINTEGRATION") {
                Console.Error.WriteLine("usage: RapidSketch.exe [RSINTEGRATION <file>]");
                return 1;
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(File.ReadAllText(args[1], Encoding.Unicode));
            foreach (XmlElement sketch in doc.SelectNodes("/DATA/PAGES/SKETCH")) {
                if (sketch["AREAS"] == null) {
                    sketch.AppendChild(doc.CreateElement("AREAS"));
                }
            }
            Console.Out.Write(doc.DocumentElement.OuterXml);
            return 0;
        }
    }
}
