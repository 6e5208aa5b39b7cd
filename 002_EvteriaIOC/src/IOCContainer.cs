/*
 * Builds one shared Ninject kernel from the given modules and resolves requested types through it
 * for the whole program.
 */
namespace Evteria.IOC
{
    using Ninject;
    using Ninject.Modules;

    public static class IOCContainer
    {
        private static IKernel kernel;

        public static void InitIOCContainer(params INinjectModule[] pModules)
        {
            // Creating the Kernel
            kernel = new StandardKernel(pModules);
        }

        /// <summary>
        /// InitIOCContainer must run first; otherwise kernel is still null and this call throws.
        /// </summary>
        public static T Get<T>()
        {
            // Getting the desired object
            return kernel.Get<T>();
        }
    }
}
