namespace FenleLio.Loading {
	/// <summary>
	/// The game's scenes by build index (SceneManager indices); None matches no scene.
	/// </summary>
	public enum SceneName {
		None = -1,
		PreloaderScene = 0,
		LoadingScene = 1,
		GameScene = 2,
		HeroScene = 3,
		InGameScene = 4
	}
}
