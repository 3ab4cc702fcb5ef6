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
        readonly string _sectionName;

        protected AppConfiguratorService( string sectionName )
        {
            _sectionName = sectionName;
        }

        public string SectionName
        {
            get { return _sectionName; }
        }

        /// <summary>
        /// The section last handed to this service.
        /// </summary>
        public JsonNode Section { get; private set; }

        protected internal virtual void TakeSection( JsonNode section )
        {
            this.Section = section;
        }
    }
}
