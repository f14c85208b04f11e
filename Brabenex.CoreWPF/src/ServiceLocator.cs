using System;

namespace Brabenex
{
    /// <summary>
    /// Gives code that the composition root cannot reach (such as views made by XAML) the
    /// program's services. The program assigns its container at start.
    /// </summary>
    public static class ServiceLocator
    {
        private static IServiceProvider serviceProvider;

        public static IServiceProvider ServiceProvider
        {
            set { serviceProvider = value; }
        }

        public static T Get<T>()
        {
            return (T)serviceProvider.GetService(typeof(T));
        }
    }
}
