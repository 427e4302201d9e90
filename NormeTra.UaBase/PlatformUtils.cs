using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
#if !WINRT
using System.Security.Cryptography.X509Certificates;
#endif

namespace NormeTra.UaBase
{
    /// <summary>
    /// Provides platform independent access to non portable methods.
    /// </summary>
    public static class PlatformUtils
    {
        /// <summary>
        /// Returns the system assembly for a type
        /// </summary>
        /// <param name="type">Serialized type.</param>
        /// <returns><see cref="Assembly">Assembly</see> instance.</returns>
        [Obsolete("Use System.Type.Assembly instead.")]
        public static Assembly GetAssembly(Type type)
        {
            return type.Assembly;
        }

        /// <summary>
        /// Gets the name of the executable file.
        /// </summary>
        public static string GetExecutableFileName()
        {
#if NETFRAMEWORK || NETCOREAPP
            return Environment.ProcessPath;
#elif WINRT
            return System.Windows.Application.ResourceAssembly.CodeBase;
#elif UWP
            return Environment.CommandLine;
#else
            return string.Empty;
#endif
        }

        /// <summary>
        /// Gets the name of the entry assembly.
        /// </summary>
        public static string GetExecutableName()
        {
#if NETFRAMEWORK || NETCOREAPP
            return Assembly.GetEntryAssembly().GetName().Name;
#elif WINRT
            return System.Windows.Application.ResourceAssembly.GetName().Name;
#elif UWP
            return Windows.ApplicationModel.Package.Current.DisplayName;
#else
            return string.Empty;
#endif
        }

        /// <summary>
        /// Returns all types in the assembly.
        /// </summary>
        public static IEnumerable<Type> GetTypes(Assembly assembly)
        {
#if !WINRT
            return assembly.ExportedTypes;
#else
            return assembly.DefinedTypes.Cast<Type>();
#endif
        }

        /// <summary>
        /// Returns the size of the certificate in bits.
        /// </summary>
        public static int GetPublicKeySize(ICertificate certificate)
        {
            return certificate.InternalCertificate.GetRSAPublicKey().KeySize;
        }

        /// <summary>
        /// Get the RSA public key from a certificate.
        /// </summary>
        public static System.Security.Cryptography.RSA GetPublicKey(ICertificate certificate)
        {
            return certificate.InternalCertificate.GetRSAPublicKey();
        }

        /// <summary>
        /// Get the RSA private key from a certificate.
        /// </summary>
        public static System.Security.Cryptography.RSA GetPrivateKey(ICertificate certificate)
        {
            return certificate.InternalCertificate.GetRSAPrivateKey();
        }
        /// <summary>
        /// Get the RSA private key from a certificate.
        /// </summary>
        internal static System.Security.Cryptography.RSA GetPrivateKey(X509Certificate2 certificate)
        {
            return certificate.GetRSAPrivateKey();
        }
        /// <summary>
        /// Test whether an enumeration has the specified flag.
        /// </summary>
        public static bool HasFlag(Enum enumeration, Enum enumFlag)
        {
            if (enumeration.GetType() != enumFlag.GetType())
            {
                throw new ArgumentException("The checked flag is not from the same type as the checked variable.");
            }
            return enumeration.HasFlag(enumFlag);
        }

        /// <summary>
        /// Returns all of the custom attributes with the specified type.
        /// </summary>
        public static IEnumerable<T> GetCustomAttributes<T>(MemberInfo element, bool inherit) where T : Attribute
        {
            return element.GetCustomAttributes<T>(inherit);
        }

        /// <summary>
        /// Maps a special folder to an actual path on the platform.
        /// </summary>
        public static string MapSpecialFolderPath(string folder)
        {
            return Environment.GetFolderPath((Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), folder, true), Environment.SpecialFolderOption.DoNotVerify);
        }

        /// <summary>
        /// Combines two strings into a path.
        /// </summary>
        public static string CombinePath(string path1, string path2)
        {
            return System.IO.Path.Combine(path1, path2);
        }

        /// <summary>
        /// Combines an array of strings into a path.
        /// </summary>
        public static string CombinePath(params string[] paths)
        {
            return System.IO.Path.Combine(paths);
        }

        /// <summary>
        /// Test if the underlying operating is windows.
        /// </summary>
        public static bool IsWindows()
        {
#if !WINRT
            return System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows);
#else
            return true;
#endif
        }

    }
}
