// Stand-in for the real web service psroot/webservice.ps1, which is not in this repository:
// it serves m=SAVEDEVICEPRODUCT alone, saving each posted product under its DEVICEID in memory.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace WebLoadTester.Stubs
{
    public class WebService
    {
        static Dictionary<string, Dictionary<string, string>> Devices = new Dictionary<string, Dictionary<string, string>>();

        static void Main(string[] args)
        {
            Start();
            Thread.Sleep(Timeout.Infinite);
        }

        // Returns once listening; answers one request at a time on a background thread.
        public static void Start()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:80/psroot/");
            listener.Start();
            new Thread(() => { while (true) Answer(listener.GetContext()); }) { IsBackground = true }.Start();
        }

        static void Answer(HttpListenerContext context)
        {
            string reply = "";
            context.Response.StatusCode = 404;
            if (context.Request.QueryString["m"] == "SAVEDEVICEPRODUCT")
            {
                var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
                string DEVICEID = form["DEVICEID"], DEVICEPRODUCTID = form["DEVICEPRODUCTID"];
                Devices.TryAdd(DEVICEID, new Dictionary<string, string>());
                Dictionary<string, string> products = Devices[DEVICEID];
                products[DEVICEPRODUCTID] = form["PRODUCTVERSION"];
                reply = "tn=" + context.Request.QueryString["tn"] + "&DEVICEPRODUCTID=" + DEVICEPRODUCTID + "&PRODUCTVERSION="
                    + products[DEVICEPRODUCTID] + "&DEVICEID=" + DEVICEID + "&PRODUCTS=" + products.Count;
                context.Response.StatusCode = 200;
            }
            context.Response.Close(Encoding.UTF8.GetBytes(reply), false);
        }
    }
}
