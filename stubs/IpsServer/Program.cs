// Stand-in for the IP-Symcon server's JSON-RPC API (port 3777, path /api/), not the real server:
// it keeps variables in memory and records their changes. Start: mono IpsServer.exe USER PASSWORD
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using Map = System.Collections.Generic.Dictionary<string, object>;

namespace IpsServer
{
    /// <summary>
    /// Answers JSON-RPC requests on a background thread, sharing one in-memory variable table and
    /// one change list between calls; requests without the exact Basic header get 401. SetValue
    /// stores the value and appends a change whose TimeStamp is a running count from 1, and
    /// IPS_GetSnapshotChanges returns the changes with a TimeStamp above its first parameter, so 0
    /// yields all of them.
    /// </summary>
    public static class Program
    {
        static void Main(string[] args)
        {
            Start(args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        //Startet den Listener für Benutzer und Passwort; Close() hält ihn an
        public static HttpListener Start(string user, string password)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:3777/api/");
            listener.Start();
            string authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            Dictionary<int, object> values = new Dictionary<int, object>();
            List<Map> changes = new List<Map>();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return; //Close() beendet den Listener
                    }
                    if (context.Request.Headers["Authorization"] != authorization)
                    {
                        context.Response.StatusCode = 401;
                    }
                    else
                    {
                        byte[] reply = Encoding.UTF8.GetBytes(Answer(new StreamReader(context.Request.InputStream).ReadToEnd(), values, changes));
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                    }
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static string Answer(string body, Dictionary<int, object> values, List<Map> changes)
        {
            JavaScriptSerializer jss = new JavaScriptSerializer();
            Map call = (Map)jss.DeserializeObject(body);
            IList parameters = (IList)call["params"];
            int number = parameters.Count > 0 ? Convert.ToInt32(parameters[0]) : 0;
            Map reply = new Map { { "jsonrpc", "2.0" }, { "id", call["id"] } };
            object old;
            switch ((string)call["method"])
            {
                case "SetValue":
                    values.TryGetValue(number, out old);
                    values[number] = parameters[1];
                    changes.Add(new Map { { "TimeStamp", changes.Count + 1 }, { "SenderID", number }, { "Message", 10603 }, { "Data", new object[] { parameters[1], !Equals(old, parameters[1]), old } } });
                    reply["result"] = true;
                    break;
                case "GetValue":
                    if (values.TryGetValue(number, out old))
                    {
                        reply["result"] = old;
                    }
                    else
                    {
                        reply["error"] = new Map { { "code", -32603 }, { "message", "Variable #" + number + " existiert nicht" } };
                    }
                    break;
                case "IPS_GetSnapshotChanges":
                    reply["result"] = changes.FindAll(change => (int)change["TimeStamp"] > number);
                    break;
                default:
                    reply["error"] = new Map { { "code", -32601 }, { "message", "Method not found" } };
                    break;
            }
            return jss.Serialize(reply);
        }
    }
}
