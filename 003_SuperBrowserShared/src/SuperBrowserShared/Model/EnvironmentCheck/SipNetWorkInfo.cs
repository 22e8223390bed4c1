/*
 * Carries one network or speed-test entry: addresses, up and down speeds, countries, a numeric
 * speed, an error text and an id, all as plain settable values. Built with a service name, it also
 * gives that service's address from ServerApiConfig, looked up again on each read, and a Ready
 * flag that only NotifyReady sets inside the class.
 */
namespace SuperBrowserShared.Model.EnvironmentCheck
{
    public class SipNetWorkInfo
    {
        private string key;
        private string ip;
        private string remoteIp;
        /// <summary>
        /// Up and down speeds are kept as text exactly as assigned, unlike the numeric speed field.
        /// </summary>
        private string upSpeed;
        private string downSpeed;
        private string country;
        private string lineCountry;
        /// <summary>
        /// The only speed kept as a number.
        /// </summary>
        private double speed;
        private string error;
        private string id;

        /// <summary>
        /// Leaves Service null, so Url then passes null to GetServerAPIUrl; this form suits entries
        /// filled only through the setters.
        /// </summary>
        public SipNetWorkInfo()
        {
        }

        /// <summary>
        /// Speed-test entry of one service (ServerApiConfig.SERVICE_*).
        /// </summary>
        public SipNetWorkInfo(string service)
        {
            Service = service;
        }

        /// <summary>
        /// Get-only, so it is fixed at construction.
        /// </summary>
        public string Service { get; }

        /// <summary>
        /// The service's address in the running config.
        /// </summary>
        public string Url => SuperBrowserShared.Config.ServerApiConfig.GetServerAPIUrl(Service);

        /// <summary>
        /// Set by NotifyReady once the service's speed test has run.
        /// </summary>
        public bool Ready { get; private set; }

        /// <summary>
        /// Nothing sets Ready back to false, so once this is called it stays true for the object's
        /// life.
        /// </summary>
        public void NotifyReady()
        {
            Ready = true;
        }


        public string Key
        {
            get
            {
                return this.key;
            }
            set
            {
                this.key = value;
            }
        }


        public string Ip
        {
            get
            {
                return this.ip;
            }
            set
            {
                this.ip = value;
            }
        }


        public string RemoteIp
        {
            get
            {
                return this.remoteIp;
            }
            set
            {
                this.remoteIp = value;
            }
        }


        public string UpSpeed
        {
            get
            {
                return this.upSpeed;
            }
            set
            {
                this.upSpeed = value;
            }
        }


        public string DownSpeed
        {
            get
            {
                return this.downSpeed;
            }
            set
            {
                this.downSpeed = value;
            }
        }


        public string Country
        {
            get
            {
                return this.country;
            }
            set
            {
                this.country = value;
            }
        }

 
        public string LineCountry
        {
            get
            {
                return this.lineCountry;
            }
            set
            {
                this.lineCountry = value;
            }
        }


        public double Speed
        {
            get
            {
                return this.speed;
            }
            set
            {
                this.speed = value;
            }
        }


        public string Error
        {
            get
            {
                return this.error;
            }
            set
            {
                this.error = value;
            }
        }


        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }
    }
}
