/*
 * Holds compile-time build flags, revision and version constants, plus a fixed build timestamp
 * read through BUILD_DATE.
 */
using System;

public class RR_BUILD_CONST
{
	public const bool CHEAT = false;
    public const bool DEBUG = false;
	
	public const int BUILD_REVISION = -1;
	public const string GAME_VERSION="1.6.1";
	
	private static System.DateTime sBuildDate = new DateTime(2014,7,17,9,44,27);
	
	public static DateTime BUILD_DATE { get { return sBuildDate; } }
}
