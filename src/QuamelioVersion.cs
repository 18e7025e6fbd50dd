namespace Quamelio
{
	public static class QuamelioVersion
	{
		public const bool UseFacade = false;// when true, loads generated version, else load from player settings
		/// <summary>
		/// Read from the player settings; UseFacade is not consulted here.
		/// </summary>
		public static string version { get => UnityEngine.Application.version;}
	}
}
