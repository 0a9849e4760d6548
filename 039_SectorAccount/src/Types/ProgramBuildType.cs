namespace Sector.Account.Types
{
	/// <summary>
	/// The build type the program manager records for an installed program ([Updater].[Programs].[BuildType]).
	/// 0 is the developers' own build, the one value the launcher (025) reads as not production.
	/// </summary>
	public enum ProgramBuildType
	{
		Debug = 0,
	}
}
