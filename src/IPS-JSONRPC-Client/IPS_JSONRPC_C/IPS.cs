/*
 * Sends JSON-RPC 2.0 calls as HTTP POSTs with Basic authentication to the /api/ endpoint on port
 * 3777 of the given host, and reads the reply with JavaScriptSerializer. IPS_Request sends any
 * method with caller-built params and returns the result as a string or an error text.
 * IPS_MessageSink polls IPS_GetSnapshotChanges, passing the stored timeStamp so each call asks
 * only for changes after the previous batch. Only timeStamp and msValidData persist between calls,
 * so successive polls must go through the same instance.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace IPS_JSONRPC_C
{
    class IPS
    {
        /// <summary>
        /// Starts at 0, so the first poll sends [0]; only a non-empty IPS_MessageSink result
        /// advances it.
        /// </summary>
        private int timeStamp = 0;
        public int TimeStamp
        {
            get { return timeStamp; }
        }

        /// <summary>
        /// True only when the latest IPS_MessageSink call returned entries; an empty or failed poll
        /// sets it back to false.
        /// </summary>
        private bool msValidData = false;
        public bool MsValidData
        {
            get { return msValidData; }
        }

        /// <summary>
        /// ipsParams goes verbatim between square brackets, so it must already be JSON array
        /// elements, e.g. "12345" or "12345,true". Any exception yields text starting "Fehler: "
        /// instead of a result, so callers must check that prefix to tell failure from data.
        /// </summary>
        public string IPS_Request(string ipsIP, string ipsUser, string ipsPassword, string ipsMethod, string ipsParams)
        //Anfragen zu IPS senden
        {

            //Create a WebRequest to send the call
            WebRequest myWebRequest;
            WebResponse myWebResponse = null;
            JavaScriptSerializer jss = new JavaScriptSerializer();

            //IPS Verbindungsdaten
            string apiUrl = "http://" + ipsIP + ":3777/api/";
            string encodedUserCredentials = ipsUser + ":" + ipsPassword;
            // Builds the Basic credential: "user:password" turned into bytes with
            // Encoding.Default, then Base64.
            encodedUserCredentials = Convert.ToBase64String(Encoding.Default.GetBytes(encodedUserCredentials));

            try
            {
                //Create a new WebRequest Object to the desired URL.
                myWebRequest = WebRequest.Create(apiUrl);
                myWebRequest.Headers.Add("Authorization", "Basic " + encodedUserCredentials);
                myWebRequest.Method = "POST";

                // ipsMethod is placed inside quotes as given, and id is sent as the string "null".
                string json = "{\"jsonrpc\":\"2.0\",\"method\":\"" + ipsMethod + "\",\"params\":[" + ipsParams + "],\"id\":\"null\"}";

                StreamWriter streamWriter = new StreamWriter(myWebRequest.GetRequestStream());
                streamWriter.Write(json);
                // Closing the writer finishes the request body, which must happen before
                // GetResponse sends the request.
                streamWriter.Close();

                //Retrieve the response
                myWebResponse = myWebRequest.GetResponse();

                //Open the response stream
                StreamReader streamReader = new StreamReader(myWebResponse.GetResponseStream());

                //Read the whole contents as a string
                string strPageContent = streamReader.ReadToEnd();

                //Cleanup streams after reading content
                streamReader.Close();
                myWebResponse.Close();

                //Get Result from JSON- Response
                IPS_Request_Response ipsRet = (IPS_Request_Response)jss.Deserialize(strPageContent, typeof(IPS_Request_Response));
                // Only the result member is returned; id and jsonrpc are read but ignored.
                return ipsRet.result;
            }
            catch (Exception error) {
                //Antwort auch im Fehlerfall schließen
                if (myWebResponse != null)
                {
                    // Reached when the failure happens after GetResponse, e.g. while reading or
                    // deserializing, so the response is still open.
                    myWebResponse.Close();
                }
                return "Fehler: " + error;
                
            }
        }

        /// <summary>
        /// Returns null both when there are no changes and on any failure, so a null result cannot
        /// tell the two apart.
        /// </summary>
        public IPS_Result[] IPS_MessageSink(string ipsIP, string ipsUser, string ipsPassword)
        //Änderungen von IPS abfragen
        {
            //Create a WebRequest to send the call
            WebRequest myWebRequest;
            WebResponse myWebResponse = null;
            JavaScriptSerializer jss = new JavaScriptSerializer();

            //IPS Verbindungsdaten
            string apiUrl = "http://" + ipsIP + ":3777/api/";
            string encodedUserCredentials = ipsUser + ":" + ipsPassword;
            encodedUserCredentials = Convert.ToBase64String(Encoding.Default.GetBytes(encodedUserCredentials));

            try
            {
                //Create a new WebRequest Object to the desired URL.
                myWebRequest = WebRequest.Create(apiUrl);
                myWebRequest.Headers.Add("Authorization", "Basic " + encodedUserCredentials);
                myWebRequest.Method = "POST";

                // Sends the stored stamp: if the previous batch ended with TimeStamp 1500, params
                // is [1500].
                string json = "{\"jsonrpc\":\"2.0\",\"method\":\"IPS_GetSnapshotChanges\",\"params\":[" + timeStamp + "],\"id\":\"null\"}";

                StreamWriter streamWriter = new StreamWriter(myWebRequest.GetRequestStream());
                streamWriter.Write(json);
                streamWriter.Close();

                //Retrieve the response
                myWebResponse = myWebRequest.GetResponse();

                //Open the response stream
                StreamReader streamReader = new StreamReader(myWebResponse.GetResponseStream());

                //Read the whole contents as a string
                string strPageContent = streamReader.ReadToEnd();

                //Cleanup streams after reading content
                streamReader.Close();
                myWebResponse.Close();

                //Get Result from JSON- Response
                IPS_SnapShot ipsSnapShot = (IPS_SnapShot)jss.Deserialize(strPageContent, typeof(IPS_SnapShot));
                
                //Gibt es gültige Daten
                if (ipsSnapShot.result.Length > 0)
                {
                    msValidData = true;
                    // Takes the last element's TimeStamp, not the largest, so this relies on the
                    // reply's order.
                    timeStamp = ipsSnapShot.result[ipsSnapShot.result.Length - 1].TimeStamp; //letzten Zeitstempel von IPS speicher
                    return ipsSnapShot.result;

                }
                else
                {
                    // timeStamp is left unchanged, so the next poll asks from the same point
                    // again.
                    msValidData = false;
                    return null;
                }
                

            }
            catch
            {
                if (myWebResponse != null)
                {
                    myWebResponse.Close();
                }
                // On failure timeStamp also stays unchanged, so the next poll retries from the
                // same point.
                msValidData = false;
                return null;
            }

        }

    }
}
