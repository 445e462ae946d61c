/*
 * Holds the channelSDK attribute of one XML element, read-only through Channel and null when the
 * attribute is absent.
 */
using UnityEngine;
using System.Xml;

public class GameSettingInfo
{
    public GameSettingInfo ()
    {
    }

   
    string channel;

    public string Channel
    {
        get
        {
            return channel;
        }
    }
    
    public void parseXML(XmlReader reader)
    {
        channel = reader["channelSDK"];
    }

}
