/*
 * Gets the major iOS version number from SystemInfo.operatingSystem.
 */
using System;
using UnityEngine;

namespace Utils
{
    public class IosSpecific : MonoBehaviour
    {
        public IosSpecific()
        {
        }

        public static int GetIosVersion()
        {
            int iosVersion = -1;
            // For example, "iPhone OS 9.3.2" becomes "9.3.2", then "9", and returns 9.
            string sVer = SystemInfo.operatingSystem.Replace("iPhone OS ", String.Empty);

            if (sVer != null)
            {
                int dot = sVer.IndexOf('.');
                sVer = dot > 0 ? sVer.Substring(0, dot) : sVer;
                // TryParse sets its output to 0 on failure, so a text like "Windows 10" has no
                // dot, fails to parse and returns 0, not -1.
                if (sVer.Length > 0)
                    Int32.TryParse(sVer, out iosVersion);
            }
            return iosVersion;
        }
    }
}
