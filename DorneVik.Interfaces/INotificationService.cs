/*
 * Declares a single awaitable call that registers a device id and returns no value.
 */
using System.Threading.Tasks;
using DorneVik.Models;

namespace DorneVik.Interfaces
{
   public interface INotificationService
    {

        Task AddDeviceId(DeviceIdDto deviceId);
    }
}
