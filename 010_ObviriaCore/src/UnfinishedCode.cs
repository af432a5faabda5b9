/*
 * Four static methods that each return the reason string they are given, unchanged.
 */
namespace Obviria.Core
{
    public static class UnfinishedCode
    {
        public static string DatesUtcLocal(string reason) { return reason; }
        public static string BientotObsolette(string reason) { return reason; }
        public static string Test(string reason) { return reason; }
        public static string Danger(string reason) { return reason; }
    }
}
