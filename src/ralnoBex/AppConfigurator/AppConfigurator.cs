/*
 * Base of the app's remote configurator. Load registers the services, takes the saved config (or,
 * when there is none, the bundled default), hands each service its section, then downloads Url.
 * A good answer (no error, valid JSON) is saved and handed on to the services; a failed one leaves
 * the loaded config in place. Subclasses say where the config lives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ralnoBex.AppConfigurator
{
    public abstract class AppConfigurator : MonoBehaviour
    {
        readonly List<AppConfiguratorService> _services = new List<AppConfiguratorService>();

        public abstract string Url { get; }

        /// <summary>
        /// The config now in use (null before Load).
        /// </summary>
        public AppConfig Config { get; private set; }

        public void Load()
        {
            this.RegisterServices();
            this.Apply( this.LoadConfig() ?? this.LoadDefaultConfig() );
            this.StartCoroutine( this.Download() );
        }

        protected void AddService( AppConfiguratorService service )
        {
            _services.Add( service );
        }

        protected abstract void RegisterServices();

        protected abstract AppConfig LoadDefaultConfig();

        /// <summary>
        /// The saved config, or null when none was saved.
        /// </summary>
        protected abstract AppConfig LoadConfig();

        protected abstract void SaveConfig( AppConfig config );

        void Apply( AppConfig config )
        {
            this.Config = config;
            foreach ( var service in _services )
            {
                service.Section = config.GetSection( service.SectionName );
            }
        }

        IEnumerator Download()
        {
            var www = new WWW( this.Url );
            yield return www;

            if ( !string.IsNullOrEmpty( www.error ) )
            {
                Debug.Log( "AppConfigurator: config download failed (" + www.error + "), keeping the loaded config" );
                yield break;
            }

            AppConfig config;
            try
            {
                config = new AppConfig( www.text );
            }
            catch ( Exception e )
            {
                Debug.Log( "AppConfigurator: the downloaded config is not JSON (" + e.Message + "), keeping the loaded config" );
                yield break;
            }

            this.SaveConfig( config );
            this.Apply( config );
        }
    }
}
