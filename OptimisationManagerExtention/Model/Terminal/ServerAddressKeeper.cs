/*
 * Holds a server endpoint written as "ip:port", splitting it into an IPv4 address and a port and
 * rebuilding that text through Address. The IP part is parsed by IPv4Adress, which needs exactly
 * four dot-separated numbers and keeps each one as a char.
 */
using System;

namespace OptimisationManagerExtention.Model.Terminal
{
    internal class ServerAddressKeeper
    {
        public ServerAddressKeeper(IPv4Adress ip, uint port)
        {
            IP = ip;
            Port = port;
        }

        public ServerAddressKeeper(string adress)
        {
            // Null, empty and whitespace-only input is rejected before any splitting is tried.
            if (string.IsNullOrEmpty(adress) || string.IsNullOrWhiteSpace(adress))
                throw new ArgumentException("adress is incorrect");
            string[] parts = adress.Split(':');
            if (parts.Length != 2)
                throw new ArgumentException("adress is incorrect");
            IP = new IPv4Adress(parts[0]);
            Port = Convert.ToUInt32(parts[1]);
        }

        public IPv4Adress IP { get; }
        public uint Port { get; }

        public string Address { get { return string.Format("{0}:{1}", IP.ToString(), Port); } }
    }

    internal struct IPv4Adress
    {
        public char part_1;
        public char part_2;
        public char part_3;
        public char part_4;

        public IPv4Adress(string adress)
        {
            string[] octets = adress.Split('.');
            if (octets.Length != 4)
                throw new ArgumentException("ip is incorrect");
            part_1 = (char)Convert.ToInt32(octets[0]);
            part_2 = (char)Convert.ToInt32(octets[1]);
            part_3 = (char)Convert.ToInt32(octets[2]);
            part_4 = (char)Convert.ToInt32(octets[3]);
        }

        /// <summary>
        /// Declared with new, so it hides object.ToString rather than overriding it; only calls
        /// made on the IPv4Adress type reach it.
        /// </summary>
        public new string ToString()
        {
            return string.Format("{0}.{1}.{2}.{3}", (int)part_1, (int)part_2, (int)part_3, (int)part_4);
        }
    }

}
