/// <summary>
/// Callback that receives the selected KGUI element from a list.
/// </summary>
public delegate void ListHandler( KGUI Selected );
