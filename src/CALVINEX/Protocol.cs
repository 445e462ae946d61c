/*
 * Nested enums number commands: Cmd picks Gate or Connector, and each has its own actions starting
 * at NULL_PARA.
 */
namespace CALVINEX
{
    public class Protocol
    {
        public enum Cmd
        {
            Gate = 0,
            Connector = 1
        }

        public enum Gate
        {
            NULL_PARA = 0,
            QueryEntry = 1,
        }

        public enum Connector
        {
            NULL_PARA = 0,
            Enter = 1
        }
    }
}
