/*
 * Holds what a model mapper builds for one object instance: the mappings from browse paths to its
 * members, the mapper itself, a list of result codes and free user data. Both lists start empty;
 * ModelMapper.GetModelHandle fills Mappings.
 */
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    public class ModelHandle
    {
        /// <summary>
        /// Leaves Mapper null; ModelMapper.GetModelHandle uses this constructor.
        /// </summary>
        public ModelHandle(object instance)
        {
            Mapper           = null;
            Instance         = instance;
            Mappings         = new List<ModelMapping>();
            LastResults      = new List<StatusCode>();
        }

        public ModelHandle(object instance, IModelMapper mapper)
        {
            Mapper           = mapper;
            Instance         = instance;
            Mappings         = new List<ModelMapping>();
            LastResults      = new List<StatusCode>();
        }

        public IModelMapper Mapper {get; private set;}
        
        public object Instance {get; private set;}

        public List<ModelMapping> Mappings {get; private set;}       

        public List<StatusCode> LastResults {get; private set;}    

        public object UserData {get; set;}      
    }
}
