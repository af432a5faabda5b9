/*
 * Holds one shared IGpuObjectsFactory in a static field: SetInstance stores or replaces it, and
 * Instance returns it, which is null until the first SetInstance call.
 */
namespace GenDrawing.GpuInterfaces
{
    public static class GpuObjectsFactoryInstance
    {
        static IGpuObjectsFactory _ObjectFactory;

        public static void SetInstance(IGpuObjectsFactory objectFactory)
        {
            _ObjectFactory = objectFactory;
        }

        public static IGpuObjectsFactory Instance
        {
            get
            {
                return _ObjectFactory;
            }
        }
    }
}
