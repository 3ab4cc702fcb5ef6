/*
 * Keeps at most one live component per concrete manager type. GetInstance reuses the cached
 * instance, then searches the loaded scene, and only then creates a named GameObject carrying the
 * requested subclass. Awake registers the first component and rejects any later one. Start
 * forwards only for the registered component, and OnDestroy clears the cache so the next call
 * builds a fresh one.
 */
using UnityEngine;

namespace ralnoBex
{
    /// <summary>
    /// Обертка над нативными вызовами синглетона
    /// </summary>
    public abstract class uxUnityBridgeBehaviourSingleton<T>
        : uxUnityBridgeBehaviour where T : uxUnityBridgeBehaviourSingleton<T>
    {
        /// <summary>
        /// Static fields of a generic class are separate for each closed type, so uxIapManager and
        /// uxGameCenterManager each keep their own instance.
        /// </summary>
        protected static T       _instance;

        // Защита от создания экземпляров
        protected uxUnityBridgeBehaviourSingleton()
            : base()
        { }

        #region Methods
        protected static T FindInstance()     
        {
            if ( _instance == null )
            {
                _instance = (T)( object )FindObjectOfType( typeof( T ) );
            }

            return _instance;
        }

        protected static T GetInstance<Y>( string name ) where Y : T
        {
            if ( _instance == null )
            {
                _instance = FindInstance();
                if ( _instance == null )
                {
                    var go = new GameObject( name );
                    // AddComponent runs Awake before it returns, so Awake has already stored this
                    // component and this assignment stores the same object.
                    _instance = go.AddComponent<Y>();
                }
            }

            return _instance;
        }

        /// <summary>
        /// Проверить, создан ли уже экземпляр синглетона
        /// </summary>
        protected static bool InstanceExists
        {
            get
            {
                // Side effect: a component found in the scene is cached in _instance.
                return ( FindInstance() != null );
            }
        }

        protected override void Awake()
        {
            if ( _instance == null || _instance == (T)(object)this )
            {
                _instance = (T)(object)this;
                base.Awake();
            }
            else 
            {
                Destroy( this );
                // The duplicate is destroyed before the exception is thrown, so the first
                // registered instance stays in place.
                throw new UnityException( "You've tryed to make a new instance of singleton object. Use Instance method instead" );
            }
        }

        protected override void Start()
        {
            if ( _instance == (T)(object)this )
            {
                base.Start();
            }
        }

        protected override void OnDestroy()
        {
            if ( _instance == (T)( object )this )
            {
                base.OnDestroy();
                _instance = null;
            }
        }
        #endregion
    }
}
