using System;

namespace SolriRel.Tools
{
    /// <summary>
    /// The device's own settings, read from the local settings file (Parameters.GetLocalParameters).
    /// url is the head-office server as "host:port", without the scheme.
    /// </summary>
    public class ParameterData : IDisposable
    {
        public string url = "";
        public int themeid;

        public void Dispose()
        {
        }
    }
}
