/*
 * Checks for hardware protection keys through the hasplms Windows service and TestKey.GetList.
 * Each key query first confirms that the service is running. GetKeyState and AnyKeyPresent read
 * the key list under one shared lock, so their list reads never overlap.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using Sector.Account.Advanced;

namespace STS.Info
{
    public static class HaspKeyPresence
    {
        public const string HaspServiceName = "hasplms";

        private static readonly object Gate = new object();

        public static HaspKeyState GetKeyState(uint keyId)
        {
            try
            {
                lock (Gate)
                {
                    // A stopped service and a missing service both give ServiceDown, because
                    // IsHaspServiceRunning returns false in both cases.
                    if (!IsHaspServiceRunning()) return HaspKeyState.ServiceDown;

                    List<uint> ids = TestKey.GetList();
                    return ids != null && ids.Contains(keyId) ? HaspKeyState.Present : HaspKeyState.Absent;
                }
            }
            catch
            {
                // Any exception maps to Unknown, and IsKeyPresent still counts Unknown as present.
                return HaspKeyState.Unknown;
            }
        }

        public static bool IsHaspServiceRunning()
        {
            try
            {
                // ServiceController throws when no service of this name is installed; the catch
                // turns that into false, the same as a stopped service.
                using (ServiceController sc = new ServiceController(HaspServiceName))
                    return sc.Status == ServiceControllerStatus.Running;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsKeyPresent(uint keyId)
        {
            HaspKeyState state = GetKeyState(keyId);
            return state == HaspKeyState.Present || state == HaspKeyState.Unknown;
        }

        public static bool AnyKeyPresent()
        {
            try
            {
                lock (Gate)
                {
                    if (!IsHaspServiceRunning()) return false;
                    List<uint> ids = TestKey.GetList();
                    return ids != null && ids.Count > 0;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
