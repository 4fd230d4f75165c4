/// <summary>
/// Holds the IPS_GetSnapshotChanges reply; result is the array of IPS_Result entries, and
/// IPS_MessageSink treats an empty array as no new data.
/// </summary>
public class IPS_SnapShot
//Response as object
{
    private IPS_Result[] resultValue;
    private string idValue;
    private string jsonrpcValue;

    public IPS_Result[] result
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
