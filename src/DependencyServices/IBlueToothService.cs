/*
 * Declares the platform Bluetooth printing service: list device names, then print one text or
 * several strings to a named device.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LordaTro.DependencyServices
{

    public interface IBlueToothService
    {
        IList<string> GetDeviceList();
        Task Print(string deviceName, string text);
        Task PrintArreglo(string deviceName, List<string> text);
    }
}
