/*
 * Portal contract with two boolean calls: activating a customer and verifying a device serial
 * number. Each call also passes an app id and secret.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System.Runtime.CompilerServices;

namespace SolbeRa.Connect.Contracts.Interface
{
    public interface IPortalGateway
    {
        bool ActivateCustomer(Activate activate, string portalAppId, string portalAppSecret);

        bool VerifyDevice(Activate activate, string deviceSerialNumber, string portalAppId, string portalAppSecret);
    }
}
