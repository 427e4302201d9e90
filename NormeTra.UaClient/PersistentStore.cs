/*
 * Holds two namespace tables, one for the server's namespace URIs and one for the storage's. Each
 * is created in the constructor and can be replaced.
 */
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public class PersistentStore
    {
        public PersistentStore()
        {
            ServerNamespaceUris = new NamespaceTable();
            StorageNamespaceUris = new NamespaceTable();
        }

        public NamespaceTable ServerNamespaceUris { get; set; }

        public NamespaceTable StorageNamespaceUris { get; set; }
    }
}
