/*
 * Compile-time network defaults and the two player colours, given as RGB components between 0 and
 * 1.
 */
using UnityEngine;

public static class Constants
{
	// general settings
	internal const bool DEFAULT_USE_PROXY = true;
	internal const bool DEFAULT_USE_NAT = false;
	internal const string GAME_TYPE_NAME = "talvevan_4inarow";
	
	// networking
	internal const string SERVER_IP = "203.0.113.10";
	internal const int MASTERSERVER_PORT = 23466;
	internal const int NAT_PORT = 50005;
	internal const int PROXY_PORT = 10746;
	
	// player settings
	internal static Color PLAYER1_COLOR = new Color(1.0f, 0.313f, 0.0f);
	/// <summary>
	/// Color is a struct, so these can only be static fields, not const.
	/// </summary>
	internal static Color PLAYER2_COLOR = new Color(0.0f, 0.784f, 1.0f);
}
