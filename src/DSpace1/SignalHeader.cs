/*
 * Holds a process-wide closeNow flag, which the tray icon constructor clears at startup.
 */
namespace DSpace1
{
    public static class SignalHeader
    {
        public static bool closeNow = false;
    }
}
