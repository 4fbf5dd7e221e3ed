/*
 * Two event argument types: one carries an authentication outcome with user name strings, the
 * other a logout outcome; each has its own ServiceError slot.
 */
using System;

namespace LannoRio.Engine.ServiceEventArgs
{
    public class GetAuthenticatedUserEventArgs : EventArgs
    {
        public bool Result { get; set; }

        public string AuthenticatedUser { get; set; }

        public string OnlyUserID { get; set; }
        public ServiceError ServiceError { get; set; }
    }

    public class LogoutEventArgs : EventArgs
    {
        public bool Result { get; set; }

        public ServiceError ServiceError { get; set; }
    }

}
