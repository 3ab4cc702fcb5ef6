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

        AppConfig _config;

        bool _downloading;

        public abstract string Url { get; }

        /// <summary>
        /// The config now in use (null before Load).
        /// </summary>
        public AppConfig Config
        {
            get { return _config; }
        }

        public IList<AppConfiguratorService> Services
        {
            get { return _services.AsReadOnly(); }
        }

        /// <summary>
        /// True while the download started by Load is under way.
        /// </summary>
        public bool IsDownloading
        {
            get { return _downloading; }
        }

        public void Load()
        {
            _services.Clear();
            this.RegisterServices();

            _config = this.LoadSavedConfig();
            if ( _config == null )
            {
                _config = this.LoadDefaultConfig();
            }
            this.Apply( _config );

            if ( !_downloading )
            {
                _downloading = true;
                this.StartCoroutine( this.Download() );
            }
        }

        protected void AddService( AppConfiguratorService service )
        {
            if ( service != null && !_services.Contains( service ) )
            {
                _services.Add( service );
            }
        }

        protected abstract void RegisterServices();

        protected abstract AppConfig LoadDefaultConfig();

        /// <summary>
        /// The saved config, or null when none was saved.
        /// </summary>
        protected abstract AppConfig LoadConfig();

        protected abstract void SaveConfig( AppConfig config );

        AppConfig LoadSavedConfig()
        {
            try
            {
                return this.LoadConfig();
            }
            catch ( Exception e )
            {
                // A damaged saved copy falls back to the bundled one.
                Debug.LogWarning( "AppConfigurator: the saved config is unreadable: " + e.Message );
                return null;
            }
        }

        void Apply( AppConfig config )
        {
            foreach ( var service in _services )
            {
                service.TakeSection( config != null ? config.GetSection( service.SectionName ) : null );
            }
        }

        WWW StartDownload()
        {
            try
            {
                return new WWW( this.Url );
            }
            catch ( Exception e )
            {
                Debug.LogWarning( "AppConfigurator: cannot download the config: " + e.Message );
                return null;
            }
        }

        IEnumerator Download()
        {
            var www = this.StartDownload();
            if ( www == null )
            {
                _downloading = false;
                yield break;
            }

            using ( www )
            {
                yield return www;
                _downloading = false;

                if ( !string.IsNullOrEmpty( www.error ) )
                {
                    Debug.LogWarning( "AppConfigurator: config download failed (" + www.error + "), keeping the loaded config" );
                    yield break;
                }

                AppConfig config;
                try
                {
                    config = new AppConfig( www.text );
                }
                catch ( Exception e )
                {
                    Debug.LogWarning( "AppConfigurator: the downloaded config is not JSON (" + e.Message + "), keeping the loaded config" );
                    yield break;
                }

                _config = config;
                this.SaveConfig( config );
                this.Apply( config );
                Debug.Log( "AppConfigurator: config downloaded" );
            }
        }
    }
}
