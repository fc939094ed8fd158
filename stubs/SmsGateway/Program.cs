// SmsGateway: a stand-in for the SMS gateway, which can't be had here. It sends no SMS.
// It listens on 127.0.0.1 for the calls that OtherDAL.SendSMS makes (GET /sms?to=NUMBER&text=TEXT),
// records each SMS (printed, and kept), and answers any other GET with the SMS kept so far, one "NUMBER: TEXT" a line.
// Usage: mono SmsGateway.exe PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace CalmeRex.PathLab.Stubs
{
    public class Program
    {
        public static void Main(string[] args)
        {
            List<string> sent = new List<string>();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("SmsGateway stand-in listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string to = context.Request.QueryString["to"];
                string text = context.Request.QueryString["text"];
                string answer;
                lock (sent)
                {
                    if (to != null && text != null)
                    {
                        sent.Add(to + ": " + text);
                        Console.WriteLine("SMS to " + to + ": " + text);
                        answer = "OK";
                    }
                    else
                    {
                        answer = string.Join("\n", sent);
                    }
                }
                using (StreamWriter writer = new StreamWriter(context.Response.OutputStream))
                {
                    writer.Write(answer);
                }
            }
        }
    }
}
