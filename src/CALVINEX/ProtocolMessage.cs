/*
 * Pairs a command name with its content string and a NetCode. The two-argument constructor leaves
 * Code at the enum's default value.
 */
using UnityEngine;
using CALVINEX;

namespace CALVINEX
{
    /// <summary>
    /// 消息通信数据对象
    /// </summary>
    public class ProtocolMessage
    {
        public string Content;
        public string Cmd;
        public NetCode Code;

        public ProtocolMessage(string cmd, string content)
        {
            Cmd = cmd;
            Content = content;
        }

        public ProtocolMessage(string cmd, string content, NetCode code)
        {
            Cmd = cmd;
            Content = content;
            Code = code;
        }
    }
}
