/*
 * Tells whether a host is the server by looking for a fixed marker inside its application name.
 */
using System;

namespace PluginSdk.Common
{
    public static class HostNames
    {
        public const string ServerHostAppNamePart = "ServerHost";
        public static bool HostIsServer(string hostName)
        {
            // This is a case-sensitive ordinal substring test, and a null name throws.
            return hostName.Contains(ServerHostAppNamePart);
        }
    }
}
