/// <summary>
/// Serializable records for lane data: a lane with point indexes, an XML-mapped reference to
/// another connector's point, and a connector paired with one reserved point.
/// </summary>
[System.Serializable]
public class PackLanesData
{
    public int laneIndex;
    public int[] pointIndexes;
}

[System.Serializable]
public class TSConnectorOtherPoints
{
    [System.Xml.Serialization.XmlElement("a1")]
    public int lane = -1;
    [System.Xml.Serialization.XmlElement("a2")]
    public int connector = -1;
    [System.Xml.Serialization.XmlElement("a3")]
    public int pointIndex = -1;
}

public struct TSReservedPoints
{
    public TSLaneConnector connector;
    public TSPoints point;

    public TSReservedPoints(TSLaneConnector _connector, TSPoints _point)
    {
        connector = _connector;
        point = _point;
    }

}
