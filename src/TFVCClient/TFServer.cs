/*
 * Connects to a Team Foundation server with explicit network credentials, and is the point from
 * which COM callers reach a TFVersionControlServer. Authenticate must run first because it sets
 * the connection that HasAuthenticated and GetVersionControlServer read. Before that, both of them
 * throw on the null field.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using System.Net;

namespace Interop.TFSVCClient
{
    /// <summary>
    /// A callback contract that a COM client can supply through OnAuth.
    /// </summary>
    [Guid("D1CE7E74-E654-4A83-B0E4-37FF23072A3B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

    public interface EventClass
    {
        void Call();
    };

        [Guid("A29D8C1E-C79A-4908-9E49-32A678493FA5")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class TFServer:MarshalByRefObject
    {
        private TeamFoundationServer tfs;
        public EventClass OnAuth;

        /// <summary>
        /// Each call replaces any earlier connection. OnAuth is called after tfs.Authenticate
        /// returns and before the result is reported.
        /// </summary>
        public bool Authenticate( string server, string user, string password )
        {
            tfs = new TeamFoundationServer( server, new NetworkCredential( user, password ) );
            tfs.Authenticate();
            if (OnAuth != null)
                OnAuth.Call();
            return tfs.HasAuthenticated;
        }

        public bool HasAuthenticated()
        {
            return tfs.HasAuthenticated;
        }

        public TFVersionControlServer GetVersionControlServer()
        {
            return new TFVersionControlServer(tfs.GetService(typeof(VersionControlServer)) as VersionControlServer);
        }
    }
}
