/*
 * Reaches the installer's strings in Properties/Resources.resx through one ResourceManager.
 */
using System.Resources;

namespace TalleVio.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// This field is null until the property is first read.
        /// </summary>
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // The ResourceManager is created on first use and reused afterwards. Its base name
                // has to match the embedded resource's name.
                return resourceManager
                    ?? (resourceManager = new ResourceManager("TalleVio.Properties.Resources", typeof(Resources).Assembly));
            }
        }
    }
}
