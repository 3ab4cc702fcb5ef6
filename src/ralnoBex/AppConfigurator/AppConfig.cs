/*
 * The app's configuration document: a JSON object whose top-level keys are sections, one per
 * configured service. Made from JSON text; ToJson gives the parsed document back.
 */
using System;
using NiceJson;

public class AppConfig
{
    readonly JsonNode _root;

    /// <summary>
    /// Parses the text; throws when it is not JSON.
    /// </summary>
    public AppConfig( string json )
    {
        if ( json == null )
        {
            throw new ArgumentNullException( "json" );
        }
        _root = JsonNode.ParseJsonString( json );
        if ( _root == null )
        {
            throw new FormatException( "The app config is not JSON" );
        }
    }

    public JsonNode ToJson()
    {
        return _root;
    }

    /// <summary>
    /// The named top-level section, or null when the config has none.
    /// </summary>
    public JsonNode GetSection( string name )
    {
        try
        {
            return _root[ name ];
        }
        catch ( Exception )
        {
            // No such key, or the document is not an object.
            return null;
        }
    }
}
