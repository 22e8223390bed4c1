/*
 * A plain mutable holder for IP, country, upload and download speeds as text, and a numeric speed.
 * It is a smaller set than ApiNetWorkInfo, with no line or error fields.
 */
using System.Web;

namespace SuperBrowserShared.Model.EnvironmentCheck
{
    public class ManagerWorkInfo
    {
        private string _ip;
        private string _country;
        private string _upSpeed;
        private string _downSpeed;
        private double _speed;

        public string Ip { get => _ip; set => _ip = value; }
        public string Country { get => _country; set => _country = value; }
        public string UpSpeed { get => _upSpeed; set => _upSpeed = value; }
        public string DownSpeed { get => _downSpeed; set => _downSpeed = value; }
        public double Speed { get => _speed; set => _speed = value; }
    }
}
