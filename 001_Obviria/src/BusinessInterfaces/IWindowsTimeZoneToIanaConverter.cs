/*
 * Declares mapping one Windows time zone name to a list of IANA names.
 */
using System.Collections.Generic;

namespace Obviria.BusinessInterfaces
{
    public interface IWindowsTimeZoneToIanaConverter
    {
        List<string> ToIana(string windowsTimeZoneName);
    }
}
