/*
 * Maps a track table to objects with XmlSerializer. A root element holds a tracks list of track
 * elements, each with id, name, scene and an assetbundles list. TrackInfoMgr keeps the whole
 * result to answer lookups by id.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

[XmlRoot("track")]
public class TrackInfo
{
    public TrackInfo()
    {
        AssetBundles = new List<string>();
    }

    [XmlElement("id")]
    public int Id { get; set; }

    [XmlElement("name")]
    public string Name { get; set; }

    [XmlElement("scene")]
    public string Scene { get; set; }

    [XmlArray("assetbundles"), XmlArrayItem("assetbundle", typeof(string))]
    public List<string> AssetBundles { get; set; }
}

[XmlRoot("root")]
public class TrackInfoList
{
    public TrackInfoList()
    {
        Tracks = new List<TrackInfo>();
    }

    [XmlArray("tracks"), XmlArrayItem("track", typeof(TrackInfo))]
    public List<TrackInfo> Tracks { get; set; } 

    public TrackInfo this[int i]
    {
        // Searches by Id, not by list position. Returns null when no track matches, and the first
        // match when ids repeat.
        get { return Tracks.FirstOrDefault(x => x.Id == i); }
    }
}

/// <summary>
/// The track table, read whole as a TrackInfoList.
/// </summary>
public class TrackInfoMgr : InfoMgrBase<TrackInfoMgr>
{
    TrackInfoList _list = new TrackInfoList();

    public override void Rest() { _list.Tracks.Clear(); }

    /// <summary>
    /// Swaps in a new list object rather than filling the old one, so Rest and parseXML each leave
    /// one complete table.
    /// </summary>
    public override void parseXML(string text) { _list = (TrackInfoList)new XmlSerializer(typeof(TrackInfoList)).Deserialize(new System.IO.StringReader(text)); }

    public TrackInfo GetTrackById(int id) { return _list[id]; }
}
