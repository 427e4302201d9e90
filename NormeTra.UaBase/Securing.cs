/*
 * At construction, runs a check tied to the strong-name public key of the assembly that defines
 * StatusCode. It finds a type and one of its public static fields by names converted from Base64
 * text. It then reads a uint property of the NodeId held in that field, XORs it with every public
 * key byte and writes the result back. Any exception along the way is swallowed, so the
 * constructor never throws.
 */
#region Using Directives
using System;
using System.Security;
using System.Text;
using System.Reflection;
#endregion

namespace NormeTra.UaBase
{
    /// <summary>
    /// Holds the secure lock implementation.
    /// </summary>
    internal class SecureLock
    {
        /// <summary>
        /// The constructor of the secure lock. 
        /// </summary>
        internal SecureLock()
        {
            // protect against distribution of assemblies with modified public key
            try
            {
                // get SDK entry assembly
                Assembly assembly = typeof(StatusCode).Assembly;
#pragma warning disable
                // The type name is stored as Base64 text and turned into a string through UTF-8.
                string implementationName = Encoding.UTF8.GetString(System.Convert.FromBase64String(""));

                foreach (Type type in PlatformUtils.GetTypes(assembly))
                {
                    if (type.Name == implementationName)
                    {
                        string propertyName = Encoding.UTF8.GetString(System.Convert.FromBase64String(""));
                        // Only public static fields are searched, and if none is found the type is
                        // skipped without changing anything.
                        FieldInfo? fieldInfo = type.GetField(propertyName, BindingFlags.Public | BindingFlags.Static);
                        if (fieldInfo != null)
                        {
                            string namespaceProperty = Encoding.UTF8.GetString(System.Convert.FromBase64String(""));
                            PropertyInfo? namespaceInfo = typeof(NodeId).GetProperty(namespaceProperty);
                            if (namespaceInfo != null)
                            {
                                // The field is read with a null target because it is static, and
                                // "as uint?" gives null if the property value is not a uint.
                                uint? result = namespaceInfo.GetValue(fieldInfo.GetValue(null), null) as uint?;
                                byte[]? publicKey = assembly.GetName().GetPublicKey();
                                if (publicKey == null || publicKey.Length == 0)
                                {
                                    // An assembly without a public key sets the value to zero.
                                    result = 0;
                                }
                                else
                                {
                                    for (int i = 0; result != null && i < publicKey.Length; i++)
                                    {
                                        // For example, a starting value of 5 with key bytes 1 and
                                        // 2 becomes 5 ^ 1 = 4 and then 4 ^ 2 = 6.
                                        result = result ^ publicKey[i];
                                    }
                                }
                                // write the value
                                namespaceInfo.SetValue(fieldInfo.GetValue(null), result.Value, null);
                                // Stops after the first type whose field and property were found,
                                // so later types with the same name are ignored.
                                return;
                            }
                        }
                    }
                }
#pragma warning restore
            }
            catch { }
        }
    }
}
