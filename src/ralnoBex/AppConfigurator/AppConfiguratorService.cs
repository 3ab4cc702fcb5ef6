/*
 * Base of the services that the app configurator configures. Each service names the config
 * section it reads and is handed that section (null when the config has none) each time a config
 * is loaded or downloaded.
 */
using NiceJson;

namespace ralnoBex.AppConfigurator
{
    public abstract class AppConfiguratorService
    {
        protected AppConfiguratorService( string sectionName )
        {
            this.SectionName = sectionName;
        }

        public string SectionName { get; private set; }

        public JsonNode Section { get; internal set; }
    }
}
