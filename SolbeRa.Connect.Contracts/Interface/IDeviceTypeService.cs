/*
 * Contract that returns DeviceType records as a List.
 */
using SolbeRa.Connect.Data.Contracts.Model;

namespace SolbeRa.Connect.Contracts.Interface
{
    public interface IDeviceTypeService
    {
        System.Collections.Generic.List<DeviceType> GetAll();
    }
}
