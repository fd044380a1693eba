/*
 * Hosts Service1 as a web service at the baseAddress app setting. It then blocks the main thread
 * forever, which keeps the process and its listener alive.
 */
using System;
using System.Configuration;
using System.ServiceModel.Web;
using System.Threading;

namespace DownloadOmni
{
    public static class Program
    {
        public static void Main()
        {
            Uri baseAddress = new Uri(ConfigurationManager.AppSettings["baseAddress"]);
            WebServiceHost host = new WebServiceHost(typeof(Service1), baseAddress);
            host.Open();
            Console.WriteLine("DownloadOmni listens on " + baseAddress);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
