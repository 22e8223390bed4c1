/*
 * A plain mutable holder for one network check result: line address and key, upload and download
 * speeds, country, line country, IP, a numeric speed and an error message. It has no logic of its
 * own.
 */
using System.Web;

namespace SuperBrowserShared.Model.EnvironmentCheck
{
    public class ApiNetWorkInfo
    {
        private string _lineUrl;
        private string _lineKey;
        private string _upSpeed;
        private string _downSpeed;
        private string _country;
        private string _lineCountry;
        private string _ip;
        /// <summary>
        /// The only numeric member; the upload and download speeds are stored as text.
        /// </summary>
        private double _speed;
        private string _error;

        public string LineUrl { get => _lineUrl; set => _lineUrl = value; }
        public string LineKey { get => _lineKey; set => _lineKey = value; }
        public string UpSpeed { get => _upSpeed; set => _upSpeed = value; }
        public string DownSpeed { get => _downSpeed; set => _downSpeed = value; }
        public string Country { get => _country; set => _country = value; }
        public string LineCountry { get => _lineCountry; set => _lineCountry = value; }
        public string Ip { get => _ip; set => _ip = value; }
        public double Speed { get => _speed; set => _speed = value; }
        public string Error { get => _error; set => _error = value; }
    }
}
