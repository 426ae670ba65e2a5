/*
 * Device checks that return fixed values, not queries of the running hardware.
 */
using UnityEngine;

namespace Game.Scripts
{
    public static class DeviceUtil
    {
        public static bool IsiPhoneX()
        {
            return false;
        }

        public static string GetIphoneVersion()
        {
            return "andorid";
        }
    }
}
