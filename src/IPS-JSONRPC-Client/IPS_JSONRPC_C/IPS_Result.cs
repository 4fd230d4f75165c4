/// <summary>
/// One change entry of a snapshot-changes reply; IPS_MessageSink reads the last entry's TimeStamp
/// to set where the next poll starts.
/// </summary>
public class IPS_Result
{
    private int message;
    private int senderId;
    private int timeStamp;
    private object[] data;

    public int Message
    {
        get { return message; }
        set { message = value; }
    }

    public int SenderID
    {
        get { return senderId; }
        set { senderId = value; }
    }

    public int TimeStamp
    {
        get { return timeStamp; }
        set { timeStamp = value; }
    }

    /// <summary>
    /// Holds the entry's values untyped, as the serializer produced them.
    /// </summary>
    public object[] Data
    {
        get { return data; }
        set { data = value; }
    }
}
