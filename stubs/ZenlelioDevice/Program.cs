// Stand-in for the measuring device: serves its patient-data web service until it is ended.
using System;
using System.Configuration;
using System.IO;
using System.Threading;

namespace ZenlelioDevice
{
    static class Program
    {
        static void Main()
        {
            var address = ConfigurationManager.AppSettings["Address"];
            using (Device.Host(address, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.xml")))
            {
                Console.WriteLine("Device serving at " + address);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
