// Stand-in for Nancy's NancyModule and HttpStatusCode (Nancy is not served): a module with a base path whose Post routes
// the host below maps into ASP.NET Core; the request body is kept for this.Bind<T>().
namespace Nancy
{
    public abstract class NancyModule
    {
        public string ModulePath { get; }
        public Dictionary<string, Func<dynamic, object>> PostRoutes { get; } = new Dictionary<string, Func<dynamic, object>>();
        public string RequestBody { get; set; }

        protected NancyModule(string modulePath)
        {
            ModulePath = modulePath;
        }

        public void Post(string path, Func<dynamic, object> action)
        {
            PostRoutes[path] = action;
        }
    }

    // The status codes the modules return; the host answers with the code a route returns.
    public enum HttpStatusCode
    {
        OK = 200,
        InternalServerError = 500
    }
}

namespace Nancy.ModelBinding
{
    public static class ModuleExtensions
    {
        // Binds the JSON body of the request to T.
        public static T Bind<T>(this NancyModule module)
        {
            // Reads only the JSON body; Nancy's Bind also reads query values.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(module.RequestBody);
        }
    }
}
