/*
 * The app's configuration document: a JSON object whose top-level keys are sections, one per
 * configured service. Made from JSON text (throws when it is not JSON); ToJson gives the parsed
 * document back.
 */
using System;
using NiceJson;

public class AppConfig
{
    readonly JsonNode _root;

    public AppConfig( string json )
    {
        _root = JsonNode.ParseJsonString( json );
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
            return null;
        }
    }
}
