/*
 * Calls the portal's REST API to activate a customer's plant and to check a device against it,
 * turning each HTTP outcome into a bool or an exception. Both methods share one client rooted at
 * the base address plus "/api/", send credentials as request parameters and execute synchronously.
 * A 200 means success, a 404 means a known negative, and status 0 means no response arrived.
 */
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using RestSharp;
using System.Net;
using System.Text.Json;

namespace SolbeRa.Connect.Gateway;

public class PortalGateway : IPortalGateway
{
    private readonly RestClient client;

    public PortalGateway(string baseAddress)
    {
        client = new RestClient(baseAddress + "/api/");
    }


    public bool ActivateCustomer(Activate activate, string portalAppId, string portalAppSecret)
    {
        var request = new RestRequest("customer/activate/" + activate.CustomerCode + "/" + activate.PlantCode);

        request.AddParameter("appId", activate.AppId, true);
        request.AddParameter("appSecret", activate.AppSecret, true);
        request.AddParameter("portalAppId", portalAppId, true);
        request.AddParameter("portalAppSecret", portalAppSecret, true);

        var response = client.Execute(request);

        if (response.StatusCode == HttpStatusCode.OK)
            return true;
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            // Only these two exact JSON-quoted bodies count as a plain false; any other 404 body
            // falls through to the exception below.
            if (response.Content == "\"Customer Not Found\"")
                return false;
            if (response.Content == "\"Plant Not Found\"")
                return false;
        }
        //Not Found:Customer Not Found
        //Not Found:Plant Not Found
        else if (response.StatusCode == 0)
            throw new Exception("SolbeRa Portal is not running");
        
        // Reached for an unrecognised 404 body or any other non-zero status; the message is the
        // enum name, such as "InternalServerError".
        throw new Exception(response.StatusCode.ToString());
    }

    public bool VerifyDevice(Activate activate, string deviceSerialNumber, string portalAppId, string portalAppSecret)
    {
        var request = new RestRequest("device/verify/");

        request.AddParameter("customerCode", activate.CustomerCode, true);
        request.AddParameter("plantCode", activate.PlantCode, true);
        request.AddParameter("deviceSerialNumber", deviceSerialNumber, true);
        request.AddParameter("appId", portalAppId, true);
        request.AddParameter("appSecret", portalAppSecret, true);

        var response = client.Execute(request);

        if (response.StatusCode == HttpStatusCode.OK)
        {
            // The body must parse as a boolean such as "true" or "False", otherwise parsing
            // throws.
            return bool.Parse(response.Content.ToString());
        }
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            // Unlike activation, any 404 means not verified, whatever the body says.
            return false;
        }
        else if (response.StatusCode == 0)
            throw new Exception("SolbeRa Portal is not running");
        
        throw new Exception(response.StatusCode.ToString());
    }

}
