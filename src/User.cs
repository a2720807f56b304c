/*
 * Holds one registered client for XML storage. When the IFS home path contains a space, the setter
 * wraps it in double quotes.
 */
using System;
using System.Xml.Serialization;

namespace i4ClientCore
{
    public class User
    {
        private string ipAddress;
        private string username;
        private string password;
        private string ifsHome;

        /// <summary>
        /// The path is assigned through IFSHome so that it gets quoted, while the other fields are
        /// stored as given.
        /// </summary>
        public User(string ipAddress, string userName, string password, string ifsHome)
        {
            this.ipAddress = ipAddress;
            this.username = userName;
            this.password = password;
            this.IFSHome = ifsHome;
        }

        /// <summary>
        /// XmlSerializer needs this constructor. During reading, the property setters run, so paths
        /// loaded from the file are quoted as well.
        /// </summary>
        public User()
        {
            this.ipAddress = string.Empty;
            this.username = string.Empty;
            this.password = string.Empty;
            this.ifsHome = string.Empty;
        }

        public string IPAddress
        {
            get
            {
                return this.ipAddress;
            }
            set
            {
                this.ipAddress = value;
            }
        }

        public string Username
        {
            get
            {
                return this.username;
            }
            set
            {
                this.username = value;
            }
        }

        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                this.password = value;
            }
        }

        public string IFSHome
        {
            get
            {
                return this.ifsHome;
            }
            set
            {
                this.ifsHome = value;
                // A null or empty path, or one without spaces, is stored unchanged. For example,
                // C:\My Home becomes "C:\My Home", and "C:\My Home gets only the closing quote.
                if (!string.IsNullOrEmpty(this.ifsHome) && this.ifsHome.Contains(" "))
                {
                    if (this.ifsHome[0] != '"')
                        this.ifsHome = "\"" + this.ifsHome;
                    if (this.ifsHome[this.ifsHome.Length - 1] != '"')
                        this.ifsHome += "\"";
                }
            }
        }
    }
}
