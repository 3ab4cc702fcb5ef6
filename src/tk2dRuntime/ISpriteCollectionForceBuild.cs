namespace tk2dRuntime 
{
	/// <summary>
	/// An editor that needs to be forced to build.
	/// </summary>
	public interface ISpriteCollectionForceBuild
	{
		/// <summary>
		/// If the sprite collection is the one being used then this will return true.
		/// </summary>
		/// <param name="spriteCollection">Sprite collection</param>
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
		
		/// <summary>
		/// Forces the editor to build.
		/// </summary>
		void ForceBuild();
	}
}
