/*
 * Starts 20 threads that each send 100 form POSTs to a local web service, then waits until every
 * thread has finished. Each thread keeps one random device id for all of its requests, while the
 * product id is new on each request. The thread name is sent in the query string, so each request
 * can be matched to the thread that sent it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Threading;

namespace WebLoadTester
{
    class Program
    {
        static void Main(string[] args)
        {
            List<Thread> ThreadList = new List<Thread>();
            for (int i = 0; i < 20; i++) 
            {
                Thread test = new Thread(new ThreadStart(DoRequest));
                test.Name = "Thread " + i;
                test.Start();
                ThreadList.Add(test);
                Console.WriteLine(test.Name);
            }



            // Checks every 200 ms and prints each thread that is still alive; the loop ends only
            // after a full pass finds no live thread.
            bool done = false;
            while (!done)
            {
                done = true;
                foreach (Thread t in ThreadList)
                {
                    if (t.IsAlive)
                    {
                        Console.WriteLine(t.Name + " alive");
                        done = false;
                    }                      
                }
                Thread.Sleep(200);
            }
        }

        public static void DoRequest()
        {
            // Created once per thread, so all 100 of that thread's requests share this id.
            string DEVICEID = System.Guid.NewGuid().ToString();
            for (int i = 0; i < 100; i++)
            {
                
                
            string DEVICEPRODUCTID = System.Guid.NewGuid().ToString();
            // The version field reuses this request's product id.
            string PRODUCTVERSION = DEVICEPRODUCTID;
 

using (WebClient wb = new WebClient()) 
    { 
        var data  = new NameValueCollection();      
        data["DEVICEPRODUCTID"] =DEVICEPRODUCTID;  
        data["DEVICEID"]  = DEVICEID;
        data["PRODUCTVERSION"]  = PRODUCTVERSION;

        var url = "http://localhost/psroot/webservice.ps1?m=SAVEDEVICEPRODUCT&tn=" + Thread.CurrentThread.Name;        
        // UploadValues sends the collection as form-encoded fields and blocks until the reply
        // arrives.
        var response = wb.UploadValues(url, "POST", data);
        string responseInString = wb.Encoding.GetString(response); 
        Console.WriteLine(responseInString); 
    } 

            }
        }
    }
}
