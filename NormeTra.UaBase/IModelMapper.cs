namespace NormeTra.UaBase
{
    /// <summary>
    /// Maps the values of .NET objects onto the attributes of nodes (read off ModelMapper).
    /// </summary>
    public interface IModelMapper
    {
        /// <summary>
        /// The handle is resolved against the namespace table passed in, so the same instance may
        /// give different handles under different tables.
        /// </summary>
        ModelHandle GetModelHandle(StringTable namespaceUris, object instance);
        DataValue GetValue(IMapperContext context, ModelMapping mapping);
        /// <summary>
        /// The bool result is the only outcome this signature reports for a write.
        /// </summary>
        bool SetValue(IMapperContext context, ModelMapping mapping, DataValue value);
    }

    /// <summary>
    /// The context (a session) a mapped value is read or written in.
    /// </summary>
    public interface IMapperContext
    {
    }

    /// <summary>
    /// Reads a mapped value.
    /// </summary>
    public delegate DataValue ModelMappingGetValueHandler(IMapperContext context);

    /// <summary>
    /// Writes a mapped value.
    /// </summary>
    public delegate void ModelMappingSetValueHandler(IMapperContext context, DataValue value);
}
