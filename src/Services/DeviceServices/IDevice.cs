/*
 * Exposes a device-level query answering whether notifications are used.
 */
namespace SustainableRestaurants.Services.DeviceServices
{
    public interface IDevice
    {
        bool GetUseNotifications();
    }
}
