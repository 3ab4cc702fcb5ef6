namespace TouchScript.InputSources {
	/// <summary>
	/// Input source type marker interface.
	/// </summary>
	public interface IInputSource {
		/// <summary>
		/// The coordinate remapper.
		/// </summary>
		ICoordinatesRemapper CoordinatesRemapper { get; set; }
	}
}
