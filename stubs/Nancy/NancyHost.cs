// Stand-in for Nancy's hosting (Nancy is not served): finds the NancyModule classes in the program's assemblies
// and maps each Post route into the ASP.NET Core endpoints; each request gets a new module instance, as in Nancy.
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Nancy.Hosting
{
    public static class NancyHost
    {
        public static void MapNancyModules(this IEndpointRouteBuilder endpoints)
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                }
                catch (Exception)
                {
                    continue;
                }
                if (!assembly.GetReferencedAssemblies().Any(a => a.Name == "Nancy"))
                {
                    continue;
                }
                foreach (var type in assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(NancyModule)) && !t.IsAbstract))
                {
                    var module = (NancyModule)Activator.CreateInstance(type);
                    foreach (var path in module.PostRoutes.Keys)
                    {
                        endpoints.MapPost(module.ModulePath.TrimEnd('/') + "/" + path.TrimStart('/'), async context =>
                        {
                            var requestModule = (NancyModule)Activator.CreateInstance(type);
                            requestModule.RequestBody = await new StreamReader(context.Request.Body).ReadToEndAsync();
                            // In this stub the route receives null as its parameters; Nancy passes
                            // the captured route values. A returned object other than a status
                            // code is not written as the response body, which Nancy would send.
                            var result = requestModule.PostRoutes[path](null);
                            context.Response.StatusCode = result is HttpStatusCode code ? (int)code : StatusCodes.Status200OK;
                        });
                    }
                }
            }
        }
    }
}
