/// <summary>
/// Holds a JSON-RPC reply whose result is a string; JavaScriptSerializer fills it by matching these
/// lower-case property names to the reply's keys.
/// </summary>
public class IPS_Request_Response
//Response as object
{
    private string resultValue;
    private string idValue;
    private string jsonrpcValue;

    public string result
    {
        get { return resultValue; }
        set { resultValue = value; }
    }

    public string id
    {
        get { return idValue; }
        set { idValue = value; }
    }

    public string jsonrpc
    {
        get { return jsonrpcValue; }
        set { jsonrpcValue = value; }
    }
}
